using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public enum AppTargetPlatform { Android, iOS, Standalone }

  public static class AppUtils {
    /// <summary>The platform the app runs on; the editor and desktop players are Standalone.</summary>
    public static AppTargetPlatform targetPlatform {
      get {
        switch (Application.platform) {
          case RuntimePlatform.Android: return AppTargetPlatform.Android;
          case RuntimePlatform.IPhonePlayer: return AppTargetPlatform.iOS;
          default: return AppTargetPlatform.Standalone;
        }
      }
    }
  }
}
