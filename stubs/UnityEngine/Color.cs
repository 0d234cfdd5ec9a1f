// Stand-in for UnityEngine.Color and Color32: RGBA colours, floats 0..1 and bytes 0..255.
namespace UnityEngine {
  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color white => new Color(1, 1, 1, 1);

    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
  }

  /// <summary>
  /// Unity converts implicitly between Color and Color32; this stub has no conversion.
  /// </summary>
  public struct Color32 {
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }
}
