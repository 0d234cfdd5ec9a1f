// Stand-in for UnityEngine.Quaternion: rotations, with Unity's Euler order (z, then x, then y) in degrees.
using System;

namespace UnityEngine {
  /// <summary>
  /// Covers only part of Unity's Quaternion: products, rotating a vector, and Inverse as the
  /// conjugate, which is exact only for unit quaternions. Euler composes half-angle axis rotations
  /// as y * x * z, and eulerAngles converts back. There is no Slerp, AngleAxis, LookRotation or
  /// normalization.
  /// </summary>
  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = 2 * Vector3.Cross(u, v);
      return v + q.w * t + Vector3.Cross(u, t);
    }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
    public static Quaternion Euler(float x, float y, float z) {
      var d = Math.PI / 360;
      Quaternion axis(double a, int i) {
        var s = (float)Math.Sin(a * d);
        return new Quaternion(i == 0 ? s : 0, i == 1 ? s : 0, i == 2 ? s : 0, (float)Math.Cos(a * d));
      }
      return axis(y, 1) * axis(x, 0) * axis(z, 2);
    }

    /// <summary>Degrees in [0, 360).</summary>
    public Vector3 eulerAngles {
      get {
        double m12 = 2 * (y * z - x * w), m02 = 2 * (x * z + y * w), m22 = 1 - 2 * (x * x + y * y);
        double m10 = 2 * (x * y + z * w), m11 = 1 - 2 * (x * x + z * z);
        double m20 = 2 * (x * z - y * w), m00 = 1 - 2 * (y * y + z * z);
        var ex = Math.Asin(Math.Clamp(-m12, -1, 1));
        double ey, ez;
        if (Math.Abs(m12) < 0.99999) { ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
        else { ey = Math.Atan2(-m20, m00); ez = 0; }
        float deg(double r) { var a = (float)(r * 180 / Math.PI) % 360; return a < 0 ? a + 360 : a; }
        return new Vector3(deg(ex), deg(ey), deg(ez));
      }
      set => this = Euler(value);
    }

    public override string ToString() => $"({x:F5}, {y:F5}, {z:F5}, {w:F5})";
  }
}
