// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: parts attached to a GameObject.
namespace UnityEngine {
  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    /// <summary>
    /// Unity throws MissingReferenceException when transform or gameObject is read on a destroyed
    /// component; this stub still returns them.
    /// </summary>
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
  }

  public class Behaviour : Component {
    bool m_Enabled = true;

    /// <summary>Enabling a live script sends OnEnable, disabling sends OnDisable; coroutines keep running.</summary>
    public bool enabled {
      get => m_Enabled;
      set {
        if (value == m_Enabled) return;
        m_Enabled = value;
        if (!value && this is Collider2D c) Physics2D.forget(c);
        if (this is MonoBehaviour b && b.awoken && !destroyed && gameObject.live) Engine.send(b, value ? "OnEnable" : "OnDisable");
      }
    }
    public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
  }
}
