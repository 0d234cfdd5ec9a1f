// Stand-in for UnityEngine.YieldInstruction, Coroutine and WaitForSeconds: what a coroutine may yield.
using System;
using System.Collections;

namespace UnityEngine {
  public class YieldInstruction { }

  /// <summary>Waits for t seconds of scaled time (Time.time).</summary>
  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  /// <summary>
  /// A running coroutine (what MonoBehaviour.StartCoroutine returns). Yielding null waits a frame,
  /// WaitForSeconds scaled seconds, a Coroutine or an IEnumerator until that one finishes; anything
  /// else waits a frame.
  /// </summary>
  public sealed class Coroutine : YieldInstruction {
    internal readonly MonoBehaviour owner;
    internal readonly IEnumerator routine;
    internal bool done;
    Coroutine waitingFor, waiter;
    int resumeFrame;
    double resumeAt;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
      this.owner = owner;
      this.routine = routine;
    }

    internal bool ready => !done && waitingFor == null && Time.frameCount >= resumeFrame && Time.timeAsDouble >= resumeAt;

    internal void resume() {
      bool more;
      try { more = routine.MoveNext(); }
      catch (Exception e) { Engine.report(e); stop(); return; }
      if (done) return;
      if (!more) { finish(); return; }
      resumeFrame = Time.frameCount + 1;
      resumeAt = 0;
      var y = routine.Current;
      if (y is IEnumerator inner) y = owner.StartCoroutine(inner);
      if (y is WaitForSeconds w) resumeAt = Time.timeAsDouble + w.seconds;
      else if (y is Coroutine c && !c.done) { waitingFor = c; c.waiter = this; }
    }

    // A coroutine waiting on this one continues at once, as in Unity.
    void finish() {
      stop();
      var w = waiter;
      waiter = null;
      if (w != null && !w.done) { w.waitingFor = null; w.resume(); }
    }

    internal void stop() {
      done = true;
      Engine.coroutines.Remove(this);
    }
  }
}
