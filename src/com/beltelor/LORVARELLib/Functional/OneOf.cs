/*
 * Holds one value of three possible types, tagged by the constructor or implicit conversion that
 * built it. fold is the only way to read it back.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>One value out of three possible types; fold reads it by its case.</summary>
  public struct OneOf<A, B, C> {
    /// <summary>
    /// 1, 2 or 3 marks which field holds the value; the other two keep their defaults.
    /// </summary>
    readonly byte which;
    readonly A a;
    readonly B b;
    readonly C c;

    public OneOf(A a) : this() { which = 1; this.a = a; }
    public OneOf(B b) : this() { which = 2; this.b = b; }
    public OneOf(C c) : this() { which = 3; this.c = c; }

    public static implicit operator OneOf<A, B, C>(A a) => new OneOf<A, B, C>(a);
    public static implicit operator OneOf<A, B, C>(B b) => new OneOf<A, B, C>(b);
    public static implicit operator OneOf<A, B, C>(C c) => new OneOf<A, B, C>(c);

    /// <summary>
    /// A default-constructed value has which 0, so it falls through to onC with C's default.
    /// </summary>
    public R fold<R>(Fn<A, R> onA, Fn<B, R> onB, Fn<C, R> onC) =>
      which == 1 ? onA(a) : which == 2 ? onB(b) : onC(c);

    public override string ToString() => fold(x => $"{x}", x => $"{x}", x => $"{x}");
  }
}
