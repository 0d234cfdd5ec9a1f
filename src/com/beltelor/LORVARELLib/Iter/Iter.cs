/*
 * Wraps an IEnumerable in a struct whose methods walk it in order. filter wraps a LINQ Where, so
 * nothing runs until another method enumerates the result. current, find and forall stop at the
 * first element that decides the answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Iter {
  public static class IterExts {
    public static Iterator<A> iter<A>(this IEnumerable<A> source) => new Iterator<A>(source);
  }

  /// <summary>Operations over a collection's elements, in order.</summary>
  public struct Iterator<A> {
    readonly IEnumerable<A> source;

    public Iterator(IEnumerable<A> source) {
      this.source = source;
    }

    /// <summary>
    /// Lets foreach run over an Iterator directly; each call starts a fresh pass over the source.
    /// </summary>
    public IEnumerator<A> GetEnumerator() => source.GetEnumerator();

    /// <summary>The first element, if any.</summary>
    public Option<A> current => find(_ => true);

    public void each(Act<A> f) {
      foreach (var a in source) f(a);
    }

    public Iterator<A> filter(Fn<A, bool> p) => new Iterator<A>(source.Where(a => p(a)));

    public List<A> toList() => source.ToList();

    public bool forall(Fn<A, bool> p) {
      foreach (var a in source) if (!p(a)) return false;
      return true;
    }

    public Option<A> find(Fn<A, bool> p) {
      foreach (var a in source) if (p(a)) return new Option<A>(a);
      return Option<A>.None;
    }

    /// <summary>The average of f over the elements; None when there are none.</summary>
    public Option<float> avg(Fn<A, float> f) {
      float sum = 0;
      var count = 0;
      foreach (var a in source) {
        sum += f(a);
        count++;
      }
      // Values 1, 2 and 6 give sum 9 and count 3, so the result is 3. An empty source returns None
      // rather than dividing 0 by 0.
      return count == 0 ? Option<float>.None : new Option<float>(sum / count);
    }
  }
}
