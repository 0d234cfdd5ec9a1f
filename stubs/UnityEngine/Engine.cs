// Stand-in for the Unity player loop: the live objects, messages sent by name, the frame order.
// Internal; the host drives it through EngineHost.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  internal static class Engine {
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Object> toDestroy = new List<Object>();
    static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
    static double fixedAccum;

    /// <summary>The most-derived method of that name, whatever its access.</summary>
    static MethodInfo message(Type t, string name) {
      if (messages.TryGetValue((t, name), out var found)) return found;
      MethodInfo m = null;
      for (var k = t; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
        m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
          .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
      return messages[(t, name)] = m;
    }

    internal static void send(MonoBehaviour b, string name, object arg = null) {
      var m = message(b.GetType(), name);
      if (m == null) return;
      try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
      catch (TargetInvocationException e) { report(e.InnerException); }
    }

    /// <summary>Like Unity's SendMessage: every script on the object, enabled or not.</summary>
    internal static void sendAll(GameObject go, string name, object arg = null) {
      // Unlike Unity's SendMessage, which by default logs an error when no script has the method,
      // a name that no script declares is skipped silently here.
      foreach (var c in go.components.ToArray()) if (c is MonoBehaviour b && !b.destroyed) send(b, name, arg);
    }

    internal static void report(Exception e) {
      EngineHost.exceptions.Add(e);
      Debug.LogException(e);
    }

    internal static List<T> live<T>() {
      var r = new List<T>();
      foreach (var go in objects) if (go.live) foreach (var c in go.components) if (c is T t) r.Add(t);
      return r;
    }

    internal static void awake(MonoBehaviour b) {
      b.awoken = true;
      send(b, "Awake");
      if (b.enabled && !b.destroyed && b.gameObject.live) send(b, "OnEnable");
    }

    internal static void liveChanged(GameObject go, bool was) {
      var now = go.live;
      if (now && !was) activate(go);
      else if (was && !now) deactivate(go);
    }

    /// <summary>Awake (first time) or OnEnable for the scripts of a subtree that became active.</summary>
    internal static void activate(GameObject go) {
      foreach (var c in go.components.ToArray()) {
        if (!go.live) return;
        if (!(c is MonoBehaviour b) || b.destroyed) continue;
        if (!b.awoken) awake(b);
        else if (b.enabled) send(b, "OnEnable");
      }
      foreach (var t in go.transform.children.ToArray()) if (t.gameObject.live) activate(t.gameObject);
    }

    /// <summary>OnDisable and coroutines stopped for the scripts of a subtree that stopped being active;
    /// its colliders lose their contacts.</summary>
    static void deactivate(GameObject go) {
      foreach (var c in go.components.ToArray())
        if (c is Collider2D col) Physics2D.forget(col);
        else if (c is MonoBehaviour b) {
          b.StopAllCoroutines();
          if (b.awoken && b.enabled) send(b, "OnDisable");
        }
      foreach (var t in go.transform.children.ToArray()) if (t.gameObject.active) deactivate(t.gameObject);
    }

    /// <summary>One frame, in Unity's order.</summary>
    internal static void frame(float dt) {
      Time.begin(dt);
      startPending();
      fixedAccum += Time.deltaTime;
      while (fixedAccum >= Time.fixedDeltaTime - 1e-7) {
        fixedAccum -= Time.fixedDeltaTime;
        Time.inFixedStep = true;
        each("FixedUpdate");
        Physics2D.simulate(Time.fixedDeltaTime);
        Time.inFixedStep = false;
      }
      foreach (var p in Input.presses()) Physics2D.mouseDown(p);
      startPending();
      each("Update");
      foreach (var c in coroutines.ToArray()) if (c.ready) c.resume();
      each("LateUpdate");
      var list = toDestroy.ToArray();
      toDestroy.Clear();
      foreach (var o in list) destroyNow(o);
      Input.endFrame();
    }

    // Start runs once, before the first Update, when the script is active and enabled.
    static void startPending() {
      for (var i = 0; i < behaviours.Count; i++) {
        var b = behaviours[i];
        if (!b.started && b.awoken && b.enabled && !b.destroyed && b.gameObject.live) {
          b.started = true;
          send(b, "Start");
        }
      }
    }

    static void each(string name) {
      foreach (var b in behaviours.ToArray())
        if (b.started && b.enabled && !b.destroyed && b.gameObject.live) send(b, name);
    }

    /// <summary>
    /// Unity sends OnDestroy to each destroyed script that was awoken; this stub sends no
    /// OnDestroy, here or in kill and killComponent, only OnDisable.
    /// </summary>
    static void destroyNow(Object o) {
      if (o.destroyed) return;
      if (o is GameObject go) {
        if (go.live) deactivate(go);
        go.transform._parent?.children.Remove(go.transform);
        kill(go);
      } else if (o is Component c) {
        if (c is Transform) return; // as in Unity, a Transform goes only with its GameObject
        if (c is MonoBehaviour b && b.awoken && b.enabled && c.gameObject.live) send(b, "OnDisable");
        c.gameObject.components.Remove(c);
        killComponent(c);
      } else o.destroyed = true;
    }

    static void kill(GameObject go) {
      go.destroyed = true;
      objects.Remove(go);
      foreach (var c in go.components) killComponent(c);
      foreach (var t in go.transform.children) kill(t.gameObject);
    }

    static void killComponent(Component c) {
      c.destroyed = true;
      if (c is MonoBehaviour b) {
        b.StopAllCoroutines();
        behaviours.Remove(b);
      }
    }

    internal static void reset() {
      foreach (var go in objects) {
        go.destroyed = true;
        foreach (var c in go.components) c.destroyed = true;
      }
      foreach (var c in coroutines) c.done = true;
      objects.Clear();
      behaviours.Clear();
      coroutines.Clear();
      toDestroy.Clear();
      fixedAccum = 0;
    }
  }
}
