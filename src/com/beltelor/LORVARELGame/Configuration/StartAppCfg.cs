/*
 * Bundles StartApp ad settings into one immutable value: nested Ids carries the app and developer
 * identifiers, alongside the return-ads flag and the banner and interstitial choices taken from
 * StartAppWrapper's enums.
 */
using StartApp;

namespace com.beltelor.LORVARELGame.Configuration {
  public struct StartAppCfg {
    /// <summary>
    /// Ids is a class, so copies of this struct share one Ids instance, and it may be null, in
    /// which case ToString prints an empty slot.
    /// </summary>
    public readonly Ids ids;
    public readonly bool enableReturnAds;
    public readonly StartAppWrapper.BannerType bannerType;
    public readonly StartAppWrapper.InterstitialMode interstitialMode;

    public StartAppCfg(Ids ids, bool enableReturnAds, StartAppWrapper.BannerType bannerType,
      StartAppWrapper.InterstitialMode interstitialMode
    ) {
      this.ids = ids;
      this.enableReturnAds = enableReturnAds;
      this.bannerType = bannerType;
      this.interstitialMode = interstitialMode;
    }

    public override string ToString() {
      return $"StartApp[{ids}, enableReturnAds: {enableReturnAds}, bannerType: {bannerType}, interstitialMode: {interstitialMode}]";
    }

    public class Ids {
      public readonly string appId;
      public readonly string developerId;

      public Ids(string appId, string developerId) {
        this.appId = appId;
        this.developerId = developerId;
      }

      public override string ToString() {
        return $"StartApp.Ids[appId: {appId}, developerId: {developerId}]";
      }
    }
  }
}
