using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>A value that arrives later, once its Promise is completed.</summary>
  public class Future<A> {
    Option<A> _value;
    List<Act<A>> listeners = new List<Act<A>>();

    Future() { }

    /// <summary>None while pending.</summary>
    public Option<A> value => _value;

    /// <summary>Runs f with the value: at once if it is there, otherwise when it arrives.</summary>
    public void onComplete(Act<A> f) {
      if (_value.isDefined) f(_value.get);
      else listeners.Add(f);
    }

    internal bool tryComplete(A a) {
      if (_value.isDefined) return false;
      _value = new Option<A>(a);
      var toRun = listeners;
      listeners = null;
      foreach (var f in toRun) f(a);
      return true;
    }

    public Future<B> map<B>(Fn<A, B> f) => Future<B>.async(p => onComplete(a => p.complete(f(a))));

    /// <summary>A pending future and, in promise, the means to complete it.</summary>
    public static Future<A> async(out Promise<A> promise) {
      var future = new Future<A>();
      promise = new Promise<A>(future);
      return future;
    }

    /// <summary>A future that body completes through the promise it is given.</summary>
    public static Future<A> async(Act<Promise<A>> body) {
      var future = new Future<A>();
      body(new Promise<A>(future));
      return future;
    }

    public override string ToString() => $"Future({_value})";
  }

  public class Promise<A> {
    readonly Future<A> future;

    internal Promise(Future<A> future) {
      this.future = future;
    }

    public void complete(A a) {
      if (!future.tryComplete(a)) throw new InvalidOperationException($"Promise already completed, can't complete with {a}");
    }
  }

  public static class Future {
    public static Future<A> successful<A>(A a) => Future<A>.async(p => p.complete(a));
    public static Future<A> a<A>(Act<Promise<A>> body) => Future<A>.async(body);
  }
}
