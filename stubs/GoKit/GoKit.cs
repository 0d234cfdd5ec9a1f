// Stand-in for GoKit (Go, GoTween, GoTweenChain, GoTweenFlow and their configs): tweens public
// properties or fields of any object by reflection, driven each frame by a hidden MonoBehaviour.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, ExpoIn, CubicInOut }
public enum GoLoopType { RestartFromBeginning, PingPong }

public static class Go {
  static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
  static GoUpdater updater;

  class GoUpdater : MonoBehaviour {
    void Update() {
      foreach (var t in tweens.ToArray()) t.update(Time.deltaTime);
      tweens.RemoveAll(t => t.isComplete);
    }
  }

  // Creates a tween, registers it and starts it at once.
  public static GoTween to(object target, float duration, GoTweenConfig config) {
    var tween = new GoTween(target, duration, config);
    tween.play();
    add(tween);
    return tween;
  }

  internal static void add(AbstractGoTween tween) {
    // A missing updater means the world it ran in is gone, and so are that world's tweens.
    if (updater == null) {
      tweens.Clear();
      var go = new GameObject("GoKit");
      UnityEngine.Object.DontDestroyOnLoad(go);
      updater = go.AddComponent<GoUpdater>();
    }
    tween.registered = true;
    if (!tweens.Contains(tween)) tweens.Add(tween);
  }
}

public abstract class AbstractGoTween {
  public float duration { get; protected set; }
  internal int iterations = 1;
  internal GoLoopType loopType;
  internal Action<AbstractGoTween> onCompleteHandler;
  internal bool registered, running, isComplete;
  float elapsed;

  public void play() {
    if (isComplete) return;
    running = true;
    if (registered) Go.add(this);
  }

  public void pause() { running = false; }

  // Stops for good; Go drops it on its next update.
  public void destroy() { running = false; isComplete = true; }

  // Goes back to the start and plays. There are no delays, so skipDelay changes nothing.
  public void restart(bool skipDelay = true) {
    elapsed = 0;
    isComplete = false;
    goTo(0);
    running = true;
    if (registered) Go.add(this);
  }

  internal void update(float dt) {
    if (!running) return;
    elapsed += dt;
    var total = iterations < 0 ? float.PositiveInfinity : iterations * duration;
    if (elapsed >= total) {
      elapsed = total;
      running = false;
      isComplete = true;
    }
    goTo(elapsed);
    if (isComplete) complete();
  }

  internal void complete() { if (onCompleteHandler != null) onCompleteHandler(this); }

  // Sets the state at a total elapsed time, counting iterations; PingPong runs odd ones backwards.
  void goTo(float time) {
    if (duration <= 0) {
      if (isComplete) setTime(0);
      return;
    }
    var iteration = (int) (time / duration);
    var local = time - iteration * duration;
    if (isComplete && iteration > 0 && local <= 0) { iteration--; local = duration; }
    if (loopType == GoLoopType.PingPong && iteration % 2 == 1) local = duration - local;
    setTime(local);
  }

  internal abstract void setTime(float time);
}

public class GoTween : AbstractGoTween {
  readonly object target;
  readonly GoEaseType ease;
  readonly List<GoTweenConfig.Prop> props;
  object[] starts;

  public GoTween(object target, float duration, GoTweenConfig config) {
    this.target = target;
    this.duration = duration;
    ease = config.easeType;
    props = new List<GoTweenConfig.Prop>(config.props);
    onCompleteHandler = config.onCompleteHandler;
  }

  internal override void setTime(float time) {
    // Start values are read the first time the tween is applied.
    if (starts == null) {
      starts = new object[props.Count];
      for (var i = 0; i < props.Count; i++) starts[i] = props[i].get(target);
    }
    var t = duration <= 0 ? 1 : time / duration;
    for (var i = 0; i < props.Count; i++) props[i].set(target, starts[i], t >= 1 ? 1 : GoTweenConfig.eval(ease, t));
  }
}

public class GoTweenConfig {
  internal GoEaseType easeType;
  internal readonly List<Prop> props = new List<Prop>();
  internal Action<AbstractGoTween> onCompleteHandler;

  public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
  public GoTweenConfig floatProp(string name, float endValue, bool isRelative = false) { props.Add(new Prop(name, endValue, isRelative)); return this; }
  public GoTweenConfig vector3Prop(string name, Vector3 endValue, bool isRelative = false) { props.Add(new Prop(name, endValue, isRelative)); return this; }
  public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }

  internal static float eval(GoEaseType ease, float t) {
    switch (ease) {
      case GoEaseType.ExpoIn: return t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
      case GoEaseType.CubicInOut: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
      default: return t;
    }
  }

  // One animated member: a public property or field named `name`, float or Vector3.
  internal class Prop {
    readonly string name;
    readonly object end;
    readonly bool relative;

    public Prop(string name, object end, bool relative) { this.name = name; this.end = end; this.relative = relative; }

    public object get(object target) {
      var p = target.GetType().GetProperty(name);
      return p != null ? p.GetValue(target) : target.GetType().GetField(name).GetValue(target);
    }

    // Sets start + (end - start) * k; at k == 1 exactly the end value.
    public void set(object target, object start, float k) {
      object value;
      if (start is float s) {
        var e = relative ? s + (float) end : (float) end;
        value = k >= 1 ? e : s + (e - s) * k;
      } else {
        var v = (Vector3) start;
        var e = relative ? v + (Vector3) end : (Vector3) end;
        value = k >= 1 ? e : v + (e - v) * k;
      }
      var p = target.GetType().GetProperty(name);
      if (p != null) p.SetValue(target, value); else target.GetType().GetField(name).SetValue(target, value);
    }
  }
}

public class GoTweenCollectionConfig {
  internal int iterations = 1;
  internal GoLoopType loopType;

  // A negative count loops forever.
  public GoTweenCollectionConfig setIterations(int iterations, GoLoopType loopType) {
    this.iterations = iterations;
    this.loopType = loopType;
    return this;
  }
}

// Tweens placed on one timeline and driven by it; registered with Go when constructed, paused.
public abstract class AbstractGoTweenCollection : AbstractGoTween {
  class Item { public float start; public AbstractGoTween tween; public bool touched, ended; }
  readonly List<Item> items = new List<Item>();

  protected AbstractGoTweenCollection(GoTweenCollectionConfig config) {
    iterations = config.iterations;
    loopType = config.loopType;
    Go.add(this);
  }

  protected void insertAt(float start, AbstractGoTween tween) {
    items.Add(new Item { start = start, tween = tween });
    duration = Math.Max(duration, start + tween.duration);
  }

  // A tween is left alone until the timeline first reaches it; its onComplete fires each time the
  // timeline passes its end going forward.
  internal override void setTime(float time) {
    foreach (var i in items) {
      if (!i.touched && time < i.start) continue;
      i.touched = true;
      // Compared with the same sum the timeline's duration was built from, so the end is exact.
      var ended = time >= i.start + i.tween.duration;
      i.tween.setTime(ended ? i.tween.duration : Mathf.Max(0, time - i.start));
      if (ended && !i.ended) i.tween.complete();
      i.ended = ended;
    }
  }
}

public class GoTweenChain : AbstractGoTweenCollection {
  public GoTweenChain() : this(new GoTweenCollectionConfig()) { }
  public GoTweenChain(GoTweenCollectionConfig config) : base(config) { }

  public GoTweenChain append(AbstractGoTween tween) { insertAt(duration, tween); return this; }
  public GoTweenChain appendDelay(float delay) { duration += delay; return this; }
}

public class GoTweenFlow : AbstractGoTweenCollection {
  public GoTweenFlow(GoTweenCollectionConfig config) : base(config) { }

  public GoTweenFlow insert(float startTime, AbstractGoTween tween) { insertAt(startTime, tween); return this; }
}
