/*
 * Immutable value pairing an app identifier with the kinds of interstitial ad that are enabled.
 * The enum's numeric values are fixed explicitly, and ToString renders both fields as one
 * bracketed text.
 */
namespace com.beltelor.LORVARELGame.Configuration {
  public struct AppGradeCfg {
    public readonly string appId;
    public readonly InterstitialsMode interstitialsMode;

    public AppGradeCfg(string appId, InterstitialsMode interstitialsMode) {
      this.appId = appId;
      this.interstitialsMode = interstitialsMode;
    }

    public override string ToString() {
      return $"{nameof(AppGradeCfg)}[" +
        $"{nameof(appId)}: {appId}, " +
        $"{nameof(interstitialsMode)}: {interstitialsMode}" +
        "]";
    }

    /// <summary>
    /// Both is the only value that passes both the static and the video checks in AppGradeCfgExts.
    /// </summary>
    public enum InterstitialsMode {
      OnlyStatic = 0,
      OnlyVideo = 1,
      Both = 2
    }
  }
}
