// Stand-in for UnityEngine.Object: the base of every engine object, with Unity's "destroyed equals null" comparison.
using System;

namespace UnityEngine {
  public class Object {
    static int nextId;
    readonly int id = ++nextId;
    string _name;
    internal bool destroyed;

    public virtual string name { get => _name; set => _name = value; }

    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.instantiate(original, null);

    /// <summary>Deferred: the object goes away at the end of the current frame.</summary>
    public static void Destroy(Object obj) {
      if (obj != null && !Engine.toDestroy.Contains(obj)) Engine.toDestroy.Add(obj);
    }

    /// <summary>The stand-in never loads another scene, so every object already survives.</summary>
    public static void DontDestroyOnLoad(Object target) { }

    // A destroyed object compares equal to null; two live references compare by identity.
    static bool same(Object a, Object b) {
      if ((object)a == null) return (object)b == null || b.destroyed;
      if ((object)b == null) return a.destroyed;
      return ReferenceEquals(a, b);
    }
    public static bool operator ==(Object a, Object b) => same(a, b);
    public static bool operator !=(Object a, Object b) => !same(a, b);
    public override bool Equals(object other) => (other == null || other is Object) && same(this, other as Object);
    public override int GetHashCode() => id;
    public override string ToString() => $"{name} ({GetType().FullName})";
  }
}
