using com.beltelor.LORVARELLib.Android.Bindings;
using com.beltelor.LORVARELLib.Functional;

// The Android activity is reached through JNI only on an Android device. This build has no JNI
// (it runs as the editor does), so these give the values of a device without an activity: empty
// strings and none.
namespace com.beltelor.LORVARELLib.Android {
  public class AndroidActivity {
    public static readonly AndroidActivity current = new AndroidActivity();

    /// <summary>The app's versionName from its package info.</summary>
    public static string versionName => "";

    /// <summary>The Play Store install referrer query string, when the app got one.</summary>
    public static Option<string> installReferrer => F.none<string>();

    public TelephonyManager telephonyManager => new TelephonyManager();
  }

  public static class AndroidView {
    /// <summary>
    /// Hides the navigation bar (immersive sticky mode); stableLayout keeps the layout from
    /// resizing when the bar shows. Android only: elsewhere there is no navigation bar.
    /// </summary>
    public static void hideNavigationBar(bool stableLayout) { }
  }
}
