using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib {
  public static class LORVARELBridge {
    /// <summary>
    /// Country code of the device's last known location. Android only (through JNI, which this
    /// build has not): none elsewhere.
    /// </summary>
    public static Option<string> countryCodeFromLastKnownLocation => F.none<string>();
  }
}
