// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and the empty UnityEngine.Assertions namespace.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 arg0);

  // Runtime listeners only: the list is [NonSerialized], so Instantiate does not copy it.
  [Serializable]
  public abstract class UnityEventBase<A> where A : Delegate {
    [NonSerialized] List<A> _calls;
    protected List<A> calls => _calls ??= new List<A>();

    // Listeners run in the order added; duplicates are kept.
    public void AddListener(A call) { calls.Add(call); }
    public void RemoveAllListeners() { calls.Clear(); }
    // Listeners added or removed while invoking take effect from the next Invoke.
    protected A[] snapshot() => calls.ToArray();
  }

  [Serializable]
  public class UnityEvent : UnityEventBase<UnityAction> {
    public void Invoke() { foreach (var c in snapshot()) c(); }
  }

  [Serializable]
  public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> {
    public void Invoke(T0 arg0) { foreach (var c in snapshot()) c(arg0); }
  }
}

namespace UnityEngine.Assertions {
  public static class Assert { }
}
