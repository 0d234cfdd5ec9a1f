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
      // A call starts clear of an earlier call's signal, error and result.
      evt.Reset(); completedException = null; result = default(A);
      executor.execute(
        a => { result = a; evt.Set(); }, 
        err => { completedException = err; evt.Set(); }
      );
      // If neither callback fires in time, the wait still returns, and so does default(A).
      evt.WaitOne(timeoutMs);
      if (completedException != null) throw completedException;
      return result;
    }
  }
}
