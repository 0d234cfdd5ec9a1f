using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Utils {
  /// <summary>
  /// Reuses components instead of instantiating them anew. Created ones are kept under a holder
  /// object named by tag.
  /// </summary>
  public class GameObjectPool<A> where A : Component {
    readonly Stack<A> free = new Stack<A>();
    readonly Transform holder;
    readonly Func<A> create;
    readonly Action<A> onBorrow, onRelease;

    public GameObjectPool(
      string tag, Func<A> create, Action<A> onBorrow, Action<A> onRelease, bool dontDestroyOnLoad
    ) {
      holder = new GameObject(tag).transform;
      if (dontDestroyOnLoad) Object.DontDestroyOnLoad(holder.gameObject);
      this.create = create;
      this.onBorrow = onBorrow;
      this.onRelease = onRelease;
    }

    public A borrow() {
      A a;
      if (free.Count > 0) a = free.Pop();
      else {
        a = create();
        a.transform.SetParent(holder, true);
      }
      onBorrow(a);
      return a;
    }

    public void release(A a) {
      onRelease(a);
      free.Push(a);
    }
  }
}
