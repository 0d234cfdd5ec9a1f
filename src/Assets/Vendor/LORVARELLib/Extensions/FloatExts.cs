/*
 * Mathf.RoundToInt rounds halves to the even integer, so 2.5 becomes 2.
 */
using UnityEngine;

namespace Assets.Vendor.LORVARELLib.Extensions {
  public static class FloatExts {
    public static int roundToInt(this float number) => Mathf.RoundToInt(number);
  }
}
