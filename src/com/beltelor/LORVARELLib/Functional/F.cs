using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public static class F {
    public static readonly Unit unit = new Unit();

    public static Option<A> none<A>() => Option<A>.None;
    public static Option<A> some<A>(A a) => new Option<A>(a);
    /// <summary>None for null, Some otherwise.</summary>
    public static Option<A> opt<A>(A a) => a == null ? Option<A>.None : new Option<A>(a);

    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);

    public static Either<A, B> left<A, B>(A a) => new Either<A, B>(a);
    public static Either<A, B> right<A, B>(B b) => new Either<A, B>(b);

    public static LazyVal<A> lazy<A>(Fn<A> create) => new LazyVal<A>(create);

    /// <summary>A list of count elements, element i being create(i).</summary>
    public static List<A> listFill<A>(int count, Fn<int, A> create) {
      var list = new List<A>(count);
      for (var i = 0; i < count; i++) list.Add(create(i));
      return list;
    }

    /// <summary>Throws e; typed so it can stand where a value of A is expected.</summary>
    public static A throws<A>(Exception e) => throw e;
  }

  /// <summary>The type with a single value (F.unit), for events that carry no data.</summary>
  public struct Unit {
    public override string ToString() => "()";
  }

  /// <summary>Computed on the first read of get, then kept.</summary>
  public class LazyVal<A> {
    Fn<A> create;
    A value;

    public LazyVal(Fn<A> create) {
      this.create = create;
    }

    public A get { get {
      if (create != null) {
        value = create();
        create = null;
      }
      return value;
    } }
  }
}
