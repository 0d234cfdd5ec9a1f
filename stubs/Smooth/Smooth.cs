// Stand-in for Smooth.Foundations: Smooth.Pools (Pool, ListPool) and Smooth.Collections (EqComparer, Comparer).
using System;
using System.Collections.Generic;

namespace Smooth.Pools {
  // Not registered per type: any number of pools of one T coexist.
  public class Pool<T> {
    readonly Stack<T> values = new Stack<T>();
    readonly Func<T> create;
    readonly Action<T> reset;

    public Pool(Func<T> create, Action<T> reset) { this.create = create; this.reset = reset; }

    // A stored item if there is one, else a new one.
    public T Borrow() => values.Count > 0 ? values.Pop() : create();

    public void Release(T value) {
      reset(value);
      values.Push(value);
    }
  }

  // Shared pool of lists; released lists come back empty.
  public class ListPool<T> : Pool<List<T>> {
    public static ListPool<T> Instance { get; } = new ListPool<T>();
    ListPool() : base(() => new List<T>(), l => l.Clear()) { }
  }
}

namespace Smooth.Collections {
  public static class EqComparer<T> {
    public static IEqualityComparer<T> Default => EqualityComparer<T>.Default;
  }

  // Compare throws when T has no default ordering.
  public static class Comparer<T> {
    public static IComparer<T> Default => System.Collections.Generic.Comparer<T>.Default;
  }
}
