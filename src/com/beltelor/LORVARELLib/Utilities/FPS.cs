using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class FPS {
    static readonly Subject<float> subject = new Subject<float>();
    static FPSMeter meter;

    /// <summary>
    /// Frames per second (1 / unscaled frame time), pushed every frame once anything reads this.
    /// </summary>
    public static IObservable<float> fps {
      get {
        if (meter == null) {
          var go = new GameObject("FPS");
          Object.DontDestroyOnLoad(go);
          meter = go.AddComponent<FPSMeter>();
        }
        return subject;
      }
    }

    class FPSMeter : MonoBehaviour {
      void Update() { if (Time.unscaledDeltaTime > 0) subject.push(1f / Time.unscaledDeltaTime); }
    }
  }
}
