/*
 * Extension checks that turn an interstitial mode into separate static and video permissions.
 */
namespace com.beltelor.LORVARELGame.Configuration {
  public static class AppGradeCfgExts {
    /// <summary>
    /// Any undefined numeric value, such as a cast 3, returns false here and in allowVideo.
    /// </summary>
    public static bool allowStatic(this AppGradeCfg.InterstitialsMode mode) {
      return mode == AppGradeCfg.InterstitialsMode.OnlyStatic || mode == AppGradeCfg.InterstitialsMode.Both;
    }

    public static bool allowVideo(this AppGradeCfg.InterstitialsMode mode) {
      return mode == AppGradeCfg.InterstitialsMode.OnlyVideo || mode == AppGradeCfg.InterstitialsMode.Both;
    }
  }
}
