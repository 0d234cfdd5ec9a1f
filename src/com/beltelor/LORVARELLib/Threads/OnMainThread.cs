using System.Threading;

namespace com.beltelor.LORVARELLib.Threads {
  public static class OnMainThread {
    /// <summary>The thread that called <see cref="init"/>, i.e. Unity's main thread.</summary>
    public static Thread mainThread { get; private set; }

    /// <summary>Call from the main thread (e.g. in Awake) before other threads use the library.</summary>
    public static void init() => mainThread = Thread.CurrentThread;
  }
}
