/*
 * Value-type tuples of one and two elements with structural equality through EqComparer and a
 * combined hash. The one-element form also orders by its element, applies functions to it and
 * grows into a pair at either end.
 */
using Smooth.Collections;

namespace System {
  [Serializable]
  public struct Tpl<P1> : IComparable<Tpl<P1>>, IEquatable<Tpl<P1>> {
    public readonly P1 _1;

    public Tpl(P1 p1) {
      _1 = p1;
    }

    public void ua(Act<P1> f) {
      f(_1);
    }

    public R ua<R>(Fn<P1, R> f) {
      return f(_1);
    }

    /// <summary>
    /// add appends, giving (_1, a); unshift prepends, giving (a, _1).
    /// </summary>
    public Tpl<P1, P2> add<P2>(P2 a) {
      return new Tpl<P1, P2>(_1, a);
    }

    public Tpl<P2, P1> unshift<P2>(P2 a) {
      return new Tpl<P2, P1>(a, _1);
    }

    public override string ToString() {
      return string.Format("({0})", _1);
    }

    public override bool Equals(object o) {
      return o is Tpl<P1> && Equals((Tpl<P1>) o);
    }

    public bool Equals(Tpl<P1> t) {
        return EqComparer<P1>.Default.Equals(_1, t._1);
    }

    /// <summary>
    /// For an element hash of 1, the result is 29 * 17 + 1 = 494.
    /// </summary>
    public override int GetHashCode() {
        var hash = 17;
        hash = 29 * hash + EqComparer<P1>.Default.GetHashCode(_1);
        return hash;
    }

    /// <summary>
    /// Ordering uses Comparer&lt;P1&gt;.Default on the single element, and every comparison
    /// operator below is built on it.
    /// </summary>
    public int CompareTo(Tpl<P1> other) {
      var c = Comparer<P1>.Default.Compare(_1, other._1);
        return c;
    }

    public static bool operator ==(Tpl<P1> lhs, Tpl<P1> rhs) {
        return lhs.Equals(rhs);
    }
    public static bool operator !=(Tpl<P1> lhs, Tpl<P1> rhs) {
        return !lhs.Equals(rhs);
    }
    public static bool operator >(Tpl<P1> lhs, Tpl<P1> rhs) {
        return lhs.CompareTo(rhs) > 0;
    }
    public static bool operator <(Tpl<P1> lhs, Tpl<P1> rhs) {
        return lhs.CompareTo(rhs) < 0;
    }
    public static bool operator >=(Tpl<P1> lhs, Tpl<P1> rhs) {
        return lhs.CompareTo(rhs) >= 0;
    }
    public static bool operator <=(Tpl<P1> lhs, Tpl<P1> rhs) {
        return lhs.CompareTo(rhs) <= 0;
    }

  }

  [Serializable]
  public struct Tpl<P1, P2> : IEquatable<Tpl<P1, P2>> {
    public readonly P1 _1;
    public readonly P2 _2;

    public Tpl(P1 p1, P2 p2) {
      _1 = p1;
      _2 = p2;
    }

    public override string ToString() {
      return string.Format("({0},{1})", _1, _2);
    }

    public override bool Equals(object o) {
      return o is Tpl<P1, P2> && Equals((Tpl<P1, P2>) o);
    }

    public bool Equals(Tpl<P1, P2> t) {
      return EqComparer<P1>.Default.Equals(_1, t._1) && EqComparer<P2>.Default.Equals(_2, t._2);
    }

    /// <summary>
    /// Each step multiplies by 29, so element order matters. Element hashes (1, 2) give 14328,
    /// while (2, 1) give 14356.
    /// </summary>
    public override int GetHashCode() {
      var hash = 17;
      hash = 29 * hash + EqComparer<P1>.Default.GetHashCode(_1);
      hash = 29 * hash + EqComparer<P2>.Default.GetHashCode(_2);
      return hash;
    }

    public static bool operator ==(Tpl<P1, P2> lhs, Tpl<P1, P2> rhs) {
      return lhs.Equals(rhs);
    }
    public static bool operator !=(Tpl<P1, P2> lhs, Tpl<P1, P2> rhs) {
      return !lhs.Equals(rhs);
    }
  }
}
