using System;
using System.Threading;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Vendor.LORVARELLib.Concurrent {
  public class SyncOtherThreadOp<A> {
    readonly AutoResetEvent evt = new AutoResetEvent(false);
    readonly int timeoutMs;
    readonly OtherThreadExecutor<A> executor;

    Exception completedException;
    A result;

    public SyncOtherThreadOp(OtherThreadExecutor<A> executor, int timeoutMs = 1000) {
      this.executor = executor;
      this.timeoutMs = timeoutMs;
    }

    /// <summary>
    /// Blocks the calling thread for up to timeoutMs, waiting for either callback.
    /// </summary>
    public A execute() {
      executor.execute(
        a => { result = a; evt.Set(); }, 
        err => { completedException = err; evt.Set(); }
      );
      // If neither callback fires in time, the wait still returns. The method then returns
      // whatever result holds, which is default(A) on the first call.
      evt.WaitOne(timeoutMs);
      if (completedException != null) throw completedException;
      return result;
    }
  }
}
