// Stand-in for UnityEngine.Screen, ScreenOrientation and SleepTimeout: a portrait phone screen (size set by EngineHost.setScreen).
namespace UnityEngine {
  /// <summary>
  /// Screen size stays 1080 by 1920 pixels until the host changes it.
  /// </summary>
  public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

  public static class SleepTimeout {
    public const int SystemSetting = -2;
  }

  public static class Screen {
    /// <summary>Pixels.</summary>
    public static int width { get; internal set; } = 1080;
    public static int height { get; internal set; } = 1920;
    public static bool autorotateToPortrait { get; set; } = true;
    public static bool autorotateToPortraitUpsideDown { get; set; } = true;
    public static bool autorotateToLandscapeLeft { get; set; } = true;
    public static bool autorotateToLandscapeRight { get; set; } = true;
    public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
  }
}
