using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface ISubscription {
    /// <summary>Stops delivery; calling it again does nothing.</summary>
    void unsubscribe();
  }

  public class Subscription : ISubscription {
    readonly Act onUnsubscribe;
    public bool isSubscribed { get; private set; } = true;

    public Subscription(Act onUnsubscribe) {
      this.onUnsubscribe = onUnsubscribe;
    }

    public void unsubscribe() {
      if (!isSubscribed) return;
      isSubscribed = false;
      onUnsubscribe();
    }
  }

  public interface IObservable<A> {
    ISubscription subscribe(Act<A> onEvent);
    /// <summary>The handler also gets its own subscription, so it can unsubscribe itself.</summary>
    ISubscription subscribe(Act<A, ISubscription> onEvent);
  }

  /// <summary>
  /// An observable made from a subscribe function; subclasses override subscribe(Act&lt;A&gt;).
  /// </summary>
  public class Observable<A> : IObservable<A> {
    readonly Fn<Act<A>, ISubscription> _subscribe;

    protected Observable() { }

    public Observable(Fn<Act<A>, ISubscription> subscribe) {
      _subscribe = subscribe;
    }

    public virtual ISubscription subscribe(Act<A> onEvent) => _subscribe(onEvent);

    public ISubscription subscribe(Act<A, ISubscription> onEvent) {
      ISubscription inner = null;
      var sub = new Subscription(() => inner?.unsubscribe());
      inner = subscribe(a => { if (sub.isSubscribed) onEvent(a, sub); });
      // The handler may have unsubscribed while being called at once (RxVals do that).
      if (!sub.isSubscribed) inner.unsubscribe();
      return sub;
    }
  }

  /// <summary>Hands each pushed value to the current subscribers, in subscription order.</summary>
  public class Subject<A> : Observable<A> {
    readonly List<Tpl<Subscription, Act<A>>> observers = new List<Tpl<Subscription, Act<A>>>();

    public override ISubscription subscribe(Act<A> onEvent) {
      Subscription sub = null;
      sub = new Subscription(() => observers.RemoveAll(t => t._1 == sub));
      observers.Add(new Tpl<Subscription, Act<A>>(sub, onEvent));
      return sub;
    }

    public void push(A a) {
      foreach (var t in observers.ToArray())
        if (t._1.isSubscribed) t._2(a);
    }
  }
}
