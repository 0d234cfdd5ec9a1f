using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class CollectionExts {
    public static bool isEmpty<A>(this List<A> list) => list.Count == 0;

    /// <summary>"[a, b]"; with seqSep each element goes on its own line.</summary>
    public static string asString<A>(this IEnumerable<A> e, bool seqSep = true) =>
      seqSep ? "[\n  " + e.mkString(",\n  ") + "\n]" : "[" + e.mkString(", ") + "]";

    public static string mkString<A>(this IEnumerable<A> e, string separator) =>
      string.Join(separator, e.Select(a => a == null ? "null" : a.ToString()));

    /// <summary>The set with a removed if it holds a, with a added otherwise.</summary>
    public static ImmutableHashSet<A> toggle<A>(this ImmutableHashSet<A> set, A a) =>
      set.Contains(a) ? set.Remove(a) : set.Add(a);

    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) =>
      dict.TryGetValue(key, out var v) ? F.some(v) : F.none<V>();

    /// <summary>The value under key; when missing, creates it with create and stores it.</summary>
    public static V getOrUpdate<K, V>(this IDictionary<K, V> dict, K key, Fn<V> create) {
      if (!dict.TryGetValue(key, out var v)) dict[key] = v = create();
      return v;
    }

    /// <summary>Adds the entry and returns the same dictionary, for chaining.</summary>
    public static IDictionary<K, V> addAnd<K, V>(this IDictionary<K, V> dict, K key, V value) {
      dict.Add(key, value);
      return dict;
    }
  }

  public static class StringExts {
    /// <summary>Some(s) unless s is null or empty.</summary>
    public static Option<string> nonEmptyOpt(this string s) =>
      string.IsNullOrEmpty(s) ? F.none<string>() : F.some(s);
  }
}
