// Stand-in for Unity's renderers and their assets (Renderer, SpriteRenderer, Sprite, Material, Texture),
// ParticleSystem, AnimationCurve and CanvasGroup. Data only: nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public class Renderer : Component {
    public bool enabled = true;
    public Material sharedMaterial;
    [NonSerialized] Material instance;

    // World AABB; a renderer with nothing to draw is a point at its position.
    public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

    // The first read makes a copy of the shared material for this renderer only.
    public Material material {
      get {
        if (instance == null) {
          instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
          sharedMaterial = instance;
        }
        return instance;
      }
    }
  }

  public class SpriteRenderer : Renderer {
    public Sprite sprite;
    public Color color = Color.white;

    // The sprite's local bounds scaled by the lossy scale, around the position (rotation ignored).
    public override Bounds bounds {
      get {
        if (sprite == null) return base.bounds;
        var s = transform.lossyScale;
        var c = Vector3.Scale(sprite.bounds.center, s);
        var z = Vector3.Scale(sprite.bounds.size, s);
        return new Bounds(transform.position + c, new Vector3(Mathf.Abs(z.x), Mathf.Abs(z.y), Mathf.Abs(z.z)));
      }
    }
  }

  public class Sprite : Object {
    public Bounds bounds;

    // Stand-in factory: a blank sprite of the given size in world units, pivot at its centre.
    public Sprite(string name, float width, float height) {
      this.name = name;
      bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0));
    }
  }

  public class Texture : Object { }

  public class Texture2D : Texture {
    public readonly int width, height;
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
  }

  public class Material : Object {
    readonly Dictionary<string, Texture> textures;

    public Material() { textures = new Dictionary<string, Texture>(); }
    public Material(Material source) {
      name = source.name;
      textures = new Dictionary<string, Texture>(source.textures);
    }

    public void SetTexture(string name, Texture value) { textures[name] = value; }
    public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
  }

  public class ParticleSystem : Component {
    public void Play() { }
    public void Stop() { }
  }

  [Serializable]
  public struct Keyframe {
    public float time, value;
    public Keyframe(float time, float value) { this.time = time; this.value = value; }
  }

  // Linear between keys, clamped to the first and last key outside them.
  [Serializable]
  public class AnimationCurve {
    [SerializeField] Keyframe[] m_keys;

    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

    public Keyframe[] keys {
      get => (Keyframe[]) m_keys.Clone();
      set { m_keys = (Keyframe[]) value.Clone(); Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time)); }
    }

    public float Evaluate(float time) {
      var k = m_keys;
      if (k.Length == 0) return 0;
      if (time <= k[0].time) return k[0].value;
      for (var i = 1; i < k.Length; i++) {
        if (time <= k[i].time)
          return Mathf.Lerp(k[i - 1].value, k[i].value, (time - k[i - 1].time) / (k[i].time - k[i - 1].time));
      }
      return k[k.Length - 1].value;
    }
  }

  public class CanvasGroup : Behaviour {
    public float alpha = 1f;
    public bool interactable = true, blocksRaycasts = true;
  }
}
