using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>
  /// A value that may be missing. A struct, so `new Option<A>()` (None) can be a parameter default;
  /// foreach runs its body once for Some and not at all for None.
  /// </summary>
  public struct Option<A> {
    public static readonly Option<A> None = new Option<A>();

    public readonly bool isDefined;
    readonly A value;

    public Option(A value) {
      this.value = value;
      isDefined = true;
    }

    public bool isEmpty => !isDefined;

    public A get { get {
      if (isDefined) return value;
      throw new InvalidOperationException("Option#get on None");
    } }

    public IEnumerator<A> GetEnumerator() {
      if (isDefined) yield return value;
    }

    public B fold<B>(B ifEmpty, Fn<A, B> ifDefined) => isDefined ? ifDefined(value) : ifEmpty;
    public B fold<B>(Fn<B> ifEmpty, Fn<A, B> ifDefined) => isDefined ? ifDefined(value) : ifEmpty();

    public void voidFold(Act ifEmpty, Act<A> ifDefined) {
      if (isDefined) ifDefined(value); else ifEmpty();
    }

    public A getOrElse(A orElse) => isDefined ? value : orElse;

    public Option<B> map<B>(Fn<A, B> f) => isDefined ? new Option<B>(f(value)) : Option<B>.None;
    public Option<B> flatMap<B>(Fn<A, Option<B>> f) => isDefined ? f(value) : Option<B>.None;
    public Option<A> filter(Fn<A, bool> p) => isDefined && p(value) ? this : None;

    public void each(Act<A> f) {
      if (isDefined) f(value);
    }

    public override string ToString() => isDefined ? $"Some({value})" : "None";
  }

  public static class OptionExts {
    /// <summary>Wraps any value in Some; `x.some<Base>()` upcasts on the way.</summary>
    public static Option<A> some<A>(this A a) => new Option<A>(a);

    public static Option<A> flatten<A>(this Option<Option<A>> opt) =>
      opt.isDefined ? opt.get : Option<A>.None;
  }
}
