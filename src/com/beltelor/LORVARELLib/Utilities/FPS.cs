using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class FPS {
    static readonly Subject<float> subject = new Subject<float>();
    static bool measuring;

    /// <summary>
    /// Frames per second (1 / unscaled frame time), pushed every frame once anything reads this.
    /// </summary>
    public static IObservable<float> fps {
      get {
        if (!measuring) {
          measuring = true;
          ASync.EveryFrame(() => { subject.push(1f / Time.unscaledDeltaTime); return true; });
        }
        return subject;
      }
    }
  }
}
