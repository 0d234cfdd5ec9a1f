using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  /// <summary>
  /// A value that changes over time. A subscriber is called at once with the current value, then
  /// with each new value that differs from the previous one.
  /// </summary>
  public interface IRxVal<A> : IObservable<A> {
    A value { get; }
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  /// <summary>A settable RxVal; setting an equal value notifies nobody.</summary>
  public class RxRef<A> : Observable<A>, IRxRef<A> {
    readonly Subject<A> subject = new Subject<A>();
    A _value;

    public RxRef(A value) {
      _value = value;
    }

    public A value {
      get => _value;
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        subject.push(value);
      }
    }

    public override ISubscription subscribe(Act<A> onEvent) {
      var sub = subject.subscribe(onEvent);
      onEvent(_value);
      return sub;
    }

    public override string ToString() => $"RxRef({_value})";
  }

  /// <summary>An RxVal computed from others: re-read whenever one of its sources changes.</summary>
  class RxVal<A> : Observable<A>, IRxVal<A> {
    readonly Fn<A> compute;
    readonly Fn<Act, ISubscription>[] sources;

    public RxVal(Fn<A> compute, params Fn<Act, ISubscription>[] sources) {
      this.compute = compute;
      this.sources = sources;
    }

    public A value => compute();

    public override ISubscription subscribe(Act<A> onEvent) {
      var last = value;
      // The sources call back at once with their current values, which leave `last` unchanged.
      var subs = sources.Select(source => source(() => {
        var v = value;
        if (EqualityComparer<A>.Default.Equals(v, last)) return;
        last = v;
        onEvent(v);
      })).ToArray();
      onEvent(last);
      return new Subscription(() => { foreach (var s in subs) s.unsubscribe(); });
    }
  }

  public static class RxExts {
    static Fn<Act, ISubscription> onChange<A>(IObservable<A> o) => act => o.subscribe(_ => act());

    public static IRxVal<B> map<A, B>(this IRxVal<A> rx, Fn<A, B> f) =>
      new RxVal<B>(() => f(rx.value), onChange(rx));

    public static IRxVal<Tpl<A, B>> zip<A, B>(this IRxVal<A> rx, IRxVal<B> other) =>
      new RxVal<Tpl<A, B>>(() => new Tpl<A, B>(rx.value, other.value), onChange(rx), onChange(other));

    /// <summary>Only the later changes, without the current value.</summary>
    public static IObservable<A> changedValues<A>(this IRxVal<A> rx) =>
      new Observable<A>(onEvent => {
        var first = true;
        return rx.subscribe(a => { if (first) first = false; else onEvent(a); });
      });

    /// <summary>(previous, new) on each change.</summary>
    public static IObservable<Tpl<A, A>> changes<A>(this IRxVal<A> rx) =>
      new Observable<Tpl<A, A>>(onEvent => {
        var first = true;
        var prev = default(A);
        return rx.subscribe(a => {
          if (first) first = false;
          else onEvent(new Tpl<A, A>(prev, a));
          prev = a;
        });
      });

    public static IObservable<B> map<A, B>(this IObservable<A> o, Fn<A, B> f) =>
      new Observable<B>(onEvent => o.subscribe(a => onEvent(f(a))));

    /// <summary>Once both have emitted, the latest pair on each emission of either.</summary>
    public static IObservable<Tpl<A, B>> zip<A, B>(this IObservable<A> o, IObservable<B> other) =>
      new Observable<Tpl<A, B>>(onEvent => {
        Option<A> lastA = default;
        Option<B> lastB = default;
        Act emit = () => { if (lastA.isDefined && lastB.isDefined) onEvent(new Tpl<A, B>(lastA.get, lastB.get)); };
        var s1 = o.subscribe(a => { lastA = new Option<A>(a); emit(); });
        var s2 = other.subscribe(b => { lastB = new Option<B>(b); emit(); });
        return new Subscription(() => { s1.unsubscribe(); s2.unsubscribe(); });
      });
 
    /// <summary>
    /// Collects the values with the time they came at, and hands over each collection once its
    /// window (measured in the given time scale) has passed, at the value that closes it.
    /// </summary>
    public static IObservable<List<Tpl<A, float>>> timeBuffer<A>(
      this IObservable<A> o, Duration window, TimeScale timeScale
    ) =>
      new Observable<List<Tpl<A, float>>>(onEvent => {
        var buffer = new List<Tpl<A, float>>();
        var start = timeScale.now();
        return o.subscribe(a => {
          var now = timeScale.now();
          buffer.Add(new Tpl<A, float>(a, now));
          if (now - start < window.seconds) return;
          var full = buffer;
          buffer = new List<Tpl<A, float>>();
          start = now;
          onEvent(full);
        });
      });
  }
}
