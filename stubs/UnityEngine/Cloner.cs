// Stand-in for Unity's Object.Instantiate machinery: clones a hierarchy by Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
  /// <summary>
  /// Each clone component is built through its parameterless constructor (field initialisers run),
  /// then gets the serialized fields of the original: public or [SerializeField], not [NonSerialized],
  /// not readonly, of a serializable type. Engine types (namespace UnityEngine*) copy all such fields.
  /// [Serializable] values, arrays and List&lt;T&gt; are deep-copied; Object references into the cloned
  /// hierarchy point at the clones, others stay.
  /// </summary>
  internal static class Cloner {
    static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
    const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static Object instantiate(Object original, Transform parent) {
      var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
      if (original is ScriptableObject) {
        var so = (Object)Activator.CreateInstance(original.GetType(), true);
        copyFields(original, so, map, 0);
        so.name = original.name + "(Clone)";
        return so;
      }
      var src = original as GameObject ?? ((Component)original).gameObject;
      var pairs = new List<(Component, Component)>();
      var root = cloneTree(src, map, pairs);
      root.name = src.name + "(Clone)";
      foreach (var (from, to) in pairs) copyFields(from, to, map, 0);
      if (parent != null) root.transform.SetParent(parent, false);
      Engine.activate(root);
      return (Object)map[original];
    }

    static GameObject cloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs) {
      var dst = new GameObject(src.name);
      if (src.transform is RectTransform) dst.AddComponent(typeof(RectTransform));
      dst.active = src.active;
      dst.layer = src.layer;
      dst.tag = src.tag;
      dst.transform.copyLocal(src.transform);
      map[src] = dst;
      map[src.transform] = dst.transform;
      pairs.Add((src.transform, dst.transform));
      foreach (var c in src.components) {
        if (c is Transform) continue;
        var n = (Component)Activator.CreateInstance(c.GetType(), true);
        dst.attach(n);
        if (n is MonoBehaviour b) Engine.behaviours.Add(b);
        map[c] = n;
        pairs.Add((c, n));
      }
      foreach (var ch in src.transform.children) {
        var t = cloneTree(ch.gameObject, map, pairs).transform;
        t._parent = dst.transform;
        dst.transform.children.Add(t);
      }
      return dst;
    }

    static void copyFields(object src, object dst, Dictionary<object, object> map, int depth) {
      foreach (var f in fields(src.GetType())) f.SetValue(dst, clone(f.GetValue(src), map, depth));
    }

    static FieldInfo[] fields(Type type) {
      if (fieldCache.TryGetValue(type, out var cached)) return cached;
      var list = new List<FieldInfo>();
      for (var k = type; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType) {
        // engine bookkeeping; Transform values are copied by cloneTree
        if (k == typeof(Object) || k == typeof(Component) || k == typeof(MonoBehaviour) || k == typeof(Transform)) continue;
        var engine = k.Namespace != null && k.Namespace.StartsWith("UnityEngine");
        foreach (var f in k.GetFields(ALL))
          if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && serializable(f.FieldType)
              && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))) list.Add(f);
      }
      return fieldCache[type] = list.ToArray();
    }

    static bool serializable(Type t) {
      if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
      if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
      if (t.IsArray) return t.GetArrayRank() == 1 && serializable(t.GetElementType());
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializable(t.GetGenericArguments()[0]);
      // Every type in a UnityEngine* namespace counts as serializable here, while Unity serializes
      // only the engine types it supports, such as vectors, colours and curves.
      if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return true;
      // Unity serializes [Serializable] classes declared in scripts whatever assembly they are
      // compiled into; here one outside Object's assembly is not copied, so the clone keeps its
      // field initialiser value.
      return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(Object).Assembly;
    }

    static object clone(object v, Dictionary<object, object> map, int depth) {
      if (v == null) return null;
      if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
      var t = v.GetType();
      if (t.IsPrimitive || t.IsEnum || v is string) return v;
      if (depth > 10) return null; // Unity's serialization depth limit
      if (v is Array a) {
        var r = Array.CreateInstance(t.GetElementType(), a.Length);
        for (var i = 0; i < a.Length; i++) r.SetValue(clone(a.GetValue(i), map, depth + 1), i);
        return r;
      }
      if (v is IList l && t.IsGenericType) {
        var r = (IList)Activator.CreateInstance(t);
        foreach (var e in l) r.Add(clone(e, map, depth + 1));
        return r;
      }
      var copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
      copyFields(v, copy, map, depth + 1);
      return copy;
    }
  }
}
