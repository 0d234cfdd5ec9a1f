// Stand-in for TypeSafe's generated-layer type (TypeSafe.Layer).
namespace TypeSafe {
  public sealed class Layer {
    public readonly string name;
    public readonly int index;

    public Layer(string name, int index) { this.name = name; this.index = index; }

    public static explicit operator int(Layer layer) => layer.index;
  }
}
