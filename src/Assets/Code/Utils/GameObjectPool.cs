using System;
using Smooth.Pools;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Utils {
  /// <summary>
  /// Reuses components instead of instantiating them anew. Created ones are kept under a holder
  /// object named by tag.
  /// </summary>
  public class GameObjectPool<A> where A : Component {
    readonly Pool<A> pool;
    readonly Action<A> onBorrow;

    public GameObjectPool(
      string tag, Func<A> create, Action<A> onBorrow, Action<A> onRelease, bool dontDestroyOnLoad
    ) {
      var holder = new GameObject(tag).transform;
      if (dontDestroyOnLoad) Object.DontDestroyOnLoad(holder.gameObject);
      pool = new Pool<A>(() => {
        var a = create();
        a.transform.SetParent(holder, true);
        return a;
      }, onRelease);
      this.onBorrow = onBorrow;
    }

    public A borrow() {
      var a = pool.Borrow();
      onBorrow(a);
      return a;
    }

    public void release(A a) => pool.Release(a);
  }
}
