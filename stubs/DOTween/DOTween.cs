// Stand-in for DOTween (DG.Tweening): the shortcuts, settings and controls CollectableManager uses,
// driven by a hidden MonoBehaviour updater.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
  public delegate void TweenCallback();

  public enum Ease { OutQuad, InOutSine }

  public abstract class Tween {
    internal float duration, elapsed;
    internal Ease ease = Ease.OutQuad;
    internal bool autoKill = true, playing = true, started, killed;
    internal TweenCallback onComplete;

    // Reads the start values; applies an eased progress from 0 to 1.
    protected abstract void startup();
    protected abstract void apply(float k);

    internal void update(float dt) {
      if (!playing || killed) return;
      if (!started) { startup(); started = true; }
      elapsed = Math.Min(elapsed + dt, duration);
      var done = elapsed >= duration;
      apply(done ? 1 : eval(elapsed / duration));
      if (!done) return;
      playing = false;
      killed = autoKill;
      if (onComplete != null) onComplete();
    }

    internal void restart() {
      if (killed) return;
      if (started) apply(0);
      elapsed = 0;
      playing = true;
    }

    float eval(float t) {
      switch (ease) {
        case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
        default: return t * (2 - t);
      }
    }
  }

  public sealed class Tweener : Tween {
    readonly Action start;
    readonly Action<float> set;

    internal Tweener(float duration, Action start, Action<float> set) {
      this.duration = duration;
      this.start = start;
      this.set = set;
      TweenManager.add(this);
    }

    protected override void startup() { start(); }
    protected override void apply(float k) { set(k); }
  }

  static class TweenManager {
    static readonly List<Tween> tweens = new List<Tween>();
    static Updater updater;

    class Updater : MonoBehaviour {
      void Update() {
        foreach (var t in tweens.ToArray()) t.update(Time.deltaTime);
        tweens.RemoveAll(t => t.killed);
      }
    }

    internal static void add(Tween t) {
      // A missing updater means the world it ran in is gone, and so are that world's tweens.
      if (updater == null) {
        tweens.Clear();
        var go = new GameObject("[DOTween]");
        UnityEngine.Object.DontDestroyOnLoad(go);
        updater = go.AddComponent<Updater>();
      }
      tweens.Add(t);
    }
  }

  public static class ShortcutExtensions {
    // Rotates the Euler angles the short way round each axis; tweens play at once.
    public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) {
      Vector3 from = default, change = default;
      return new Tweener(duration, () => {
        from = target.eulerAngles;
        change = endValue - from;
        change = new Vector3(shortest(change.x), shortest(change.y), shortest(change.z));
      }, k => target.eulerAngles = from + change * k);
    }

    public static Tweener DOPitch(this AudioSource target, float endValue, float duration) {
      float from = 0;
      return new Tweener(duration, () => from = target.pitch, k => target.pitch = from + (endValue - from) * k);
    }

    static float shortest(float a) {
      a %= 360;
      return a > 180 ? a - 360 : a < -180 ? a + 360 : a;
    }
  }

  public static class TweenSettingsExtensions {
    // Off keeps the tween after it completes, so it can be restarted.
    public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    // Replaces the previous callback.
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
  }

  public static class TweenExtensions {
    public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    // Back to the start values (read when it first started) and playing. There are no delays.
    public static void Restart(this Tween t, bool includeDelay = true) { t.restart(); }
  }
}
