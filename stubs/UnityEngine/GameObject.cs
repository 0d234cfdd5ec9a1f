// Stand-in for UnityEngine.GameObject: a node of the scene that holds a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  /// <summary>
  /// Keeps components in a list in the order they were added and judges activity by walking up the
  /// parents. An object counts as live only when it is active in the hierarchy and its root is not
  /// flagged as an asset. Find, starting coroutines and calling Awake from AddComponent all depend
  /// on that. Unlike Unity, Find compares names exactly, so a path containing '/' finds nothing.
  /// </summary>
  public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true;
    /// <summary>Set by EngineHost.prefab: the hierarchy under it is an asset, not in the scene.</summary>
    internal bool isAsset;

    public Transform transform { get; private set; }
    public int layer { get; set; }
    public string tag { get; set; } = "Untagged";

    public GameObject(string name) {
      this.name = name;
      attach(transform = new Transform());
      Engine.objects.Add(this);
    }

    public GameObject gameObject => this;
    public bool activeSelf => active;
    public bool activeInHierarchy {
      get {
        if (destroyed) return false;
        for (var t = transform; t != null; t = t._parent) if (!t.gameObject.active) return false;
        return true;
      }
    }
    internal bool inScene {
      get {
        var t = transform;
        while (t._parent != null) t = t._parent;
        return !t.gameObject.isAsset;
      }
    }
    /// <summary>Active in the scene: its behaviours get messages.</summary>
    internal bool live => activeInHierarchy && inScene;

    public void SetActive(bool value) {
      if (value == active || destroyed) return;
      var was = live;
      active = value;
      Engine.liveChanged(this, was);
    }

    public bool CompareTag(string tag) => this.tag == tag;

    public static GameObject Find(string name) =>
      Engine.objects.Find(o => o.live && o.name == name);

    internal void attach(Component c) {
      c.gameObject = this;
      components.Add(c);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type) {
      foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
        if (!r.m_Type0.IsAbstract && getComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
      if (type == typeof(RectTransform)) {
        if (!(transform is RectTransform)) swapToRect();
        return transform;
      }
      var c = (Component)Activator.CreateInstance(type, true);
      attach(c);
      if (c is MonoBehaviour b) {
        Engine.behaviours.Add(b);
        if (live) Engine.awake(b);
      }
      return c;
    }

    // Unity replaces the Transform when a RectTransform is added.
    void swapToRect() {
      var old = transform;
      var r = new RectTransform();
      r.copyLocal(old);
      r.gameObject = this;
      components[components.IndexOf(old)] = r;
      transform = r;
      r._parent = old._parent;
      if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = r;
      r.children.AddRange(old.children);
      foreach (var ch in r.children) ch._parent = r;
      old.destroyed = true;
    }

    internal Component getComponent(Type t) => components.Find(t.IsInstanceOfType);

    public T GetComponent<T>() {
      foreach (var c in components) if (c is T t) return t;
      return default;
    }
    public T[] GetComponents<T>() {
      var list = new List<T>();
      foreach (var c in components) if (c is T t) list.Add(t);
      return list.ToArray();
    }
    public T GetComponentInChildren<T>(bool includeInactive = false) {
      var all = GetComponentsInChildren<T>(includeInactive);
      return all.Length > 0 ? all[0] : default;
    }
    /// <summary>Depth first, self included; inactive objects are skipped unless includeInactive.</summary>
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
      var list = new List<T>();
      if (includeInactive || activeInHierarchy) collect(this, list, includeInactive);
      return list.ToArray();
    }
    static void collect<T>(GameObject go, List<T> list, bool all) {
      foreach (var c in go.components) if (c is T t) list.Add(t);
      foreach (var ch in go.transform.children)
        if (all || ch.gameObject.active) collect(ch.gameObject, list, all);
    }
  }
}
