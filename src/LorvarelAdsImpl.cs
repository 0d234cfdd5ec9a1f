/*
 * Two LORVARELAds implementations that show no ads. The no-op one reports everything unavailable
 * and itself already suicided. The logger one writes each call to the debug log and reports
 * banners, interstitials and network setup as succeeding. Neither ever returns an incentivized
 * future, and neither ever reports an interstitial showing.
 */
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

public class LorvarelAdsNoOpImpl : LORVARELAds {
  public bool showInterstitial() { return false; }
  public Option<AdNetwork> isIncentivizedAvailable() { return F.none<AdNetwork>(); }
  public Option<Future<bool>> showIncentivized() { return F.none<Future<bool>>(); }
  public Option<Future<bool>> showIncentivized(AdNetwork network) { return F.none<Future<bool>>(); }
  public bool showBanner() { return false; }
  public void hideBanner() {}

  public bool networkInitialized(AdNetwork network) { return false; }
  public void suicide() {}
  /// <summary>
  /// True from construction, so callers treat this instance as already shut down.
  /// </summary>
  public bool suicided { get { return true; } }
  public bool interstitialShowing { get { return false; } }
}

public class LorvarelAdsLoggerImpl : LORVARELAds {
  public bool showInterstitial() {
    Log.rdebug("Showing interstitial");
    // Returns true although nothing is shown, so callers carry on as if an interstitial appeared.
    return true;
  }

  public Option<AdNetwork> isIncentivizedAvailable() {
    return F.none<AdNetwork>();
  }

  public Option<Future<bool>> showIncentivized() {
    Log.rdebug("Showing Incentivized View");
    return F.none<Future<bool>>();
  }

  public Option<Future<bool>> showIncentivized(AdNetwork network) {
    // The Log.isDebug guard skips name lookup and formatting when debug logging is off.
    if (Log.isDebug) Log.rdebug(string.Format("Showing Incentivized View using : {0}", AdNetworkNames.name(network)));
    return F.none<Future<bool>>();
  }

  public bool showBanner() {
    Log.rdebug("Showing banner");
    return true;
  }

  public void hideBanner() {
    Log.rdebug("Hidding banner");
  }

  public bool networkInitialized(AdNetwork network) {
    if (Log.isDebug) Log.rdebug(string.Format("Initializing network : {0}", AdNetworkNames.name(network)));
    return true;
  }

  public void suicide() {
    if (Log.isDebug) Log.rdebug("ADS Suiciding");
    suicided = true;
  }

  /// <summary>
  /// Starts false and becomes true only through suicide().
  /// </summary>
  public bool suicided { get; private set; }
  public bool interstitialShowing { get { return false; } }
}
