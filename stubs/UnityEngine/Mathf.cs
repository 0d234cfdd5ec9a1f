// Stand-in for UnityEngine.Mathf: float math helpers.
using System;

namespace UnityEngine {
  /// <summary>
  /// Only a subset of Unity's Mathf is present; for example, Cos exists but Sin, Sqrt and Floor do
  /// not.
  /// </summary>
  public static class Mathf {
    public const float PI = (float)Math.PI;

    public static float Abs(float f) => Math.Abs(f);
    public static float Max(float a, float b) => a > b ? a : b;
    public static float Sign(float f) => f >= 0 ? 1 : -1;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0;
    public static float MoveTowards(float current, float target, float maxDelta) =>
      Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
    public static bool Approximately(float a, float b) =>
      Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), float.Epsilon * 8);
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Pow(float f, float p) => (float)Math.Pow(f, p);
  }
}
