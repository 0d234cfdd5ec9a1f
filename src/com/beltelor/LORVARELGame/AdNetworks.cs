using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

// In this file, not in AdNetworks/: that folder's files stay out of the build.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork { SupersonicVideo, UnityAds, Vungle }

  public static class AdNetworkNames {
    public static string name(AdNetwork network) => network switch {
      AdNetwork.SupersonicVideo => "Supersonic Video",
      AdNetwork.UnityAds => "Unity Ads",
      _ => network.ToString()
    };
  }

  /// <summary>The ads the game shows: interstitials and incentivized (rewarded) ones.</summary>
  public interface LORVARELAds {
    bool showInterstitial();
    /// <summary>The network that has an incentivized ad ready, if any.</summary>
    Option<AdNetwork> isIncentivizedAvailable();
    Option<Future<bool>> showIncentivized();
    /// <summary>Shuts ads down for good (after a purchase).</summary>
    void suicide();
  }

  public static class AdNetworkProvider {
    public interface IFactory {
      AdNetwork adNetwork { get; }
    }

    /// <summary>The ad network factories; the networks are not in this build, so there are none.</summary>
    public static readonly ImmutableArray<IFactory> factories = ImmutableArray<IFactory>.Empty;

    /// <summary>Networks a developer forces to initialise (debug console); kept as a comma list.</summary>
    public static readonly PrefVal<ImmutableHashSet<AdNetwork>> devForceInitAdNetworks =
      new PrefVal<ImmutableHashSet<AdNetwork>>(
        "devForceInitAdNetworks", ImmutableHashSet<AdNetwork>.Empty,
        (k, d) => PlayerPrefs.HasKey(k)
          ? PlayerPrefs.GetString(k).Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(s => Enum.Parse<AdNetwork>(s)).ToImmutableHashSet()
          : d,
        (k, v) => PlayerPrefs.SetString(k, string.Join(",", v))
      );
  }
}
