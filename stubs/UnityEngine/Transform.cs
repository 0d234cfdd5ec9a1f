// Stand-in for UnityEngine.Transform, RectTransform and Space: position, rotation, scale and the hierarchy.
using System.Collections.Generic;

namespace UnityEngine {
  /// <summary>
  /// Keeps each transform's local position, rotation and scale, and computes world values up the
  /// parent chain on every read, with no caching. SetParent silently refuses to create a cycle and
  /// reports activity changes to the engine.
  /// </summary>
  public enum Space { World = 0, Self = 1 }

  public class Transform : Component, System.Collections.IEnumerable {
    internal Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;

    internal void copyLocal(Transform from) { lp = from.lp; lr = from.lr; ls = from.ls; }

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

    public Vector3 position {
      get => _parent == null ? lp : _parent.TransformPoint(lp);
      set => lp = _parent == null ? value : _parent.InverseTransformPoint(value);
    }
    public Quaternion rotation {
      get => _parent == null ? lr : _parent.rotation * lr;
      set => lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);

    public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
    public Vector3 InverseTransformPoint(Vector3 p) => div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
    static Vector3 div(Vector3 a, Vector3 b) =>
      new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

    public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
    public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
      position += relativeTo == Space.Self ? rotation * translation : translation;
    public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
      if (relativeTo == Space.Self) lr = lr * Quaternion.Euler(eulers);
      else rotation = Quaternion.Euler(eulers) * rotation;
    }

    /// <summary>Setting it keeps the world position, like SetParent(p, true).</summary>
    public Transform parent { get => _parent; set => SetParent(value, true); }
    public Transform GetChild(int index) => children[index];
    public System.Collections.IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    public void SetParent(Transform p) => SetParent(p, true);
    /// <summary>worldPositionStays keeps the world position, rotation and scale; otherwise the local ones are kept.</summary>
    public void SetParent(Transform p, bool worldPositionStays) {
      if (ReferenceEquals(p, _parent)) return;
      for (var a = p; a != null; a = a._parent) if (ReferenceEquals(a, this)) return;
      var was = gameObject.live;
      Vector3 wp = position, ws = lossyScale;
      var wr = rotation;
      _parent?.children.Remove(this);
      _parent = p;
      p?.children.Add(this);
      if (worldPositionStays) {
        rotation = wr;
        position = wp;
        ls = p == null ? ws : div(ws, p.lossyScale);
      }
      Engine.liveChanged(gameObject, was);
    }
  }

  /// <summary>
  /// Unlike Unity's RectTransform, this one adds nothing to Transform: there are no anchors, pivot
  /// or size. It exists only so that AddComponent can swap it in.
  /// </summary>
  public class RectTransform : Transform { }
}
