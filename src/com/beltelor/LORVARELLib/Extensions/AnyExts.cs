using System;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class AnyExts {
    /// <summary>Applies f to the value, so it can be used inside an expression chain.</summary>
    public static B mapVal<A, B>(this A a, Fn<A, B> f) => f(a);
  }
}
