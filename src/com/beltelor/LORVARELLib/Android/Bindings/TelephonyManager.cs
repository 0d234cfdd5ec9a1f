namespace com.beltelor.LORVARELLib.Android.Bindings {
  /// <summary>
  /// Android's TelephonyManager. Without a device (no JNI here) there is no SIM or network:
  /// empty country codes and PHONE_TYPE_NONE (0).
  /// </summary>
  public class TelephonyManager {
    public string simCountryIso => "";
    public string networkCountryIso => "";
    public int phoneType => 0;
    public string phoneCountryIso => "";
  }
}
