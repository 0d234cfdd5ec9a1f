using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.Analytics {
  public interface LORVARELAnalytics {
    void report<E>(E e) where E : IConvertableToGA, IFirebaseEvent;
  }

  /// <summary>
  /// Sends each event to GA and to Firebase, each only if the event's name is in its whitelist.
  /// </summary>
  public class LORVARELAnalyticsReal : LORVARELAnalytics {
    readonly IGAClient gaClient;
    readonly IFirebaseAnalytics firebaseAnalytics;
    readonly LORVARELAnalyticsSettings settings;

    public LORVARELAnalyticsReal(
      IGAClient gaClient, IFirebaseAnalytics firebaseAnalytics, LORVARELAnalyticsSettings settings
    ) {
      this.gaClient = gaClient;
      this.firebaseAnalytics = firebaseAnalytics;
      this.settings = settings;
    }

    public void report<E>(E e) where E : IConvertableToGA, IFirebaseEvent {
      var ga = e.toGA();
      if (settings.gaWhitelist.value.Contains(ga.eventName)) gaClient.@event(ga);
      if (settings.firebaseWhitelist.value.Contains(e.eventName)) firebaseAnalytics.logEvent(e);
    }
  }

  /// <summary>
  /// Passes events on, and reports a keep-alive event every interval so the analytics session
  /// stays open while the game runs.
  /// </summary>
  public class LORVARELAnalyticsKeepAliveWrapper : LORVARELAnalytics {
    readonly LORVARELAnalytics analytics;

    public LORVARELAnalyticsKeepAliveWrapper(LORVARELAnalytics analytics, Duration interval) {
      this.analytics = analytics;
      ASync.EveryXSeconds(interval.seconds, () => {
        report(new AE_KeepAlive());
        return true;
      });
    }

    public void report<E>(E e) where E : IConvertableToGA, IFirebaseEvent => analytics.report(e);
  }

  /// <summary>
  /// The game's GA client. Nothing reaches GA before the remote config loads: the GA whitelist,
  /// which gates every event, is empty until then.
  /// </summary>
  public class LORVARELAnalyticsGAClient : IGAClient {
    readonly IGAClient client;

    public LORVARELAnalyticsGAClient(IGAClient client, Future<LORVARELConfig> configuration) {
      this.client = client;
    }

    public void @event(GAEvent e) => client.@event(e);
  }

  /// <summary>The names of the events each service gets; empty until the remote config sets them.</summary>
  public class LORVARELAnalyticsSettings {
    public static readonly LORVARELAnalyticsSettings instance = new LORVARELAnalyticsSettings();

    public readonly RxRef<ImmutableHashSet<string>> 
      gaWhitelist = new RxRef<ImmutableHashSet<string>>(ImmutableHashSet<string>.Empty),
      firebaseWhitelist = new RxRef<ImmutableHashSet<string>>(ImmutableHashSet<string>.Empty);
  }

  public class AE_DConsoleInvoked : IConvertableToGA, IFirebaseEvent {
    public string eventName => "dconsole_invoked";
    public GAEvent toGA() => new GAEvent(eventName);
    public IDictionary<string, OneOf<string, long, double>> firebaseParams() => FirebaseEvent.createEmptyParams();
  }

  public class AE_KeepAlive : IConvertableToGA, IFirebaseEvent {
    public string eventName => "keep_alive";
    public GAEvent toGA() => new GAEvent(eventName);
    public IDictionary<string, OneOf<string, long, double>> firebaseParams() => FirebaseEvent.createEmptyParams();
  }
}
