// Stand-in for Unity's UI package (UnityEngine.UI and UIBehaviour): components as data, no layout or drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems {
  public abstract class UIBehaviour : MonoBehaviour {
    public virtual bool IsActive() => isActiveAndEnabled;
  }
}

namespace UnityEngine.UI {
  public abstract class Graphic : UIBehaviour {
    public Color color = Color.white;
  }

  public class Image : Graphic {
    public Sprite sprite;
    public float fillAmount = 1f;
  }

  public class Text : Graphic {
    public string text = "";
  }

  public class Button : UIBehaviour {
    [Serializable] public class ButtonClickedEvent : UnityEvent { }

    public bool interactable = true;
    // Runtime listeners only, so a clone starts with none.
    [NonSerialized] ButtonClickedEvent _onClick;
    public ButtonClickedEvent onClick { get => _onClick ??= new ButtonClickedEvent(); set => _onClick = value; }

    // Stand-in hook, the host's click: runs onClick only while the button is active in the hierarchy,
    // enabled, interactable and not under a CanvasGroup that blocks it. Returns whether it ran.
    public bool click() {
      if (!IsActive() || !interactable) return false;
      for (var t = transform; t != null; t = t.parent) {
        var g = t.GetComponent<CanvasGroup>();
        if (g != null && (!g.interactable || !g.blocksRaycasts)) return false;
      }
      onClick.Invoke();
      return true;
    }
  }

  public class ScrollRect : UIBehaviour {
    [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

    public RectTransform content;
    [NonSerialized] ScrollRectEvent _onValueChanged;
    public ScrollRectEvent onValueChanged {
      get => _onValueChanged ??= new ScrollRectEvent(); set => _onValueChanged = value;
    }

    // Stand-in hook, the host's scroll: moves content by delta (local units) and fires onValueChanged
    // with content's new local position (there is no viewport to normalise against).
    public void scroll(Vector2 delta) {
      content.localPosition += (Vector3) delta;
      onValueChanged.Invoke(content.localPosition);
    }
  }

  public class LayoutElement : UIBehaviour {
    public float preferredHeight = -1f;
  }

  public abstract class BaseMeshEffect : UIBehaviour {
    public abstract void ModifyMesh(VertexHelper vh);
  }

  public struct UIVertex {
    public Vector3 position;
    public Color32 color;
  }

  // Indexed vertices; streams are triangle lists, three vertices per triangle.
  public class VertexHelper {
    readonly List<UIVertex> verts = new List<UIVertex>();
    readonly List<int> indices = new List<int>();

    public void GetUIVertexStream(List<UIVertex> stream) {
      stream.Clear();
      foreach (var i in indices) stream.Add(verts[i]);
    }

    public void Clear() { verts.Clear(); indices.Clear(); }

    // Appends: the existing vertices stay.
    public void AddUIVertexTriangleStream(List<UIVertex> stream) {
      foreach (var v in stream) { indices.Add(verts.Count); verts.Add(v); }
    }
  }
}
