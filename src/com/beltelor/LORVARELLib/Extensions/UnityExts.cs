using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class VectorExts {
    /// <summary>A copy with the given coordinates replaced.</summary>
    public static Vector3 with3(
      this Vector3 v, Option<float> x = default, Option<float> y = default, Option<float> z = default
    ) {
      foreach (var a in x) v.x = a;
      foreach (var a in y) v.y = a;
      foreach (var a in z) v.z = a;
      return v;
    }
  }

  public static class ColorExts {
    public static Color withAlpha(this Color c, float alpha) { c.a = alpha; return c; }
  }

  public static class GraphicExts {
    public static void applyAlpha(this Graphic g, float alpha) => g.color = g.color.withAlpha(alpha);
  }

  public static class TransformExts {
    /// <summary>Sets the given coordinates of the world position, keeping the others.</summary>
    public static void setPosition(
      this Transform t, Option<float> x = default, Option<float> y = default, Option<float> z = default
    ) => t.position = t.position.with3(x, y, z);

    /// <summary>Sets the given coordinates of the local scale, keeping the others.</summary>
    public static void setScale(
      this Transform t, Option<float> x = default, Option<float> y = default, Option<float> z = default
    ) => t.localScale = t.localScale.with3(x, y, z);

    public static void resetLocalScalePosition(this Transform t) {
      t.localScale = Vector3.one;
      t.localPosition = Vector3.zero;
    }
  }

  public static class GameObjectExts {
    /// <summary>Puts the object and all its descendants on the layer.</summary>
    public static void setLayerRecursively(this GameObject go, int layer) {
      go.layer = layer;
      foreach (Transform child in go.transform) child.gameObject.setLayerRecursively(layer);
    }
  }
}
