/*
 * Scales NextDouble, which lies in [0, 1), into the given range. For example, bounds 2 and 6 with
 * a draw of 0.5 give 4.
 */
using System;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using Random = System.Random;

namespace Assets.Vendor.LORVARELLib.Extensions {
  public static class RandomExts {
    public static float nextFloat(this Random random, float upperBound) =>
      random.nextFloat(0, upperBound);

    public static float nextFloat(this Random random, float lowerBound, float upperBound) =>
      (float) (lowerBound + random.NextDouble() * (upperBound - lowerBound));
  }
}
