// Stand-in for UnityEngine.Bounds: an axis-aligned box.
namespace UnityEngine {
  public struct Bounds {
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

    public Vector3 center { get; set; }
    /// <summary>Half the size.</summary>
    public Vector3 extents { get; set; }
    public Vector3 size { get => extents * 2; set => extents = value * 0.5f; }
  }
}
