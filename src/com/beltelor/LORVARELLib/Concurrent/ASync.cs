using System;
using System.Collections;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// Runs work on the engine's frames through a MonoBehaviour on a GameObject of its own, made on
  /// first use and made again if the world was reset.
  /// </summary>
  public static class ASync {
    static ASyncBehaviour _behaviour;
    internal static readonly Subject<bool> appPause = new Subject<bool>();

    static ASyncBehaviour behaviour { get {
      if (_behaviour == null) {
        var go = new GameObject("ASync");
        UnityEngine.Object.DontDestroyOnLoad(go);
        _behaviour = go.AddComponent<ASyncBehaviour>();
      }
      return _behaviour;
    } }

    /// <summary>true when the application is paused, false when it resumes.</summary>
    public static Reactive.IObservable<bool> onAppPause { get {
      var unused = behaviour;
      return appPause;
    } }

    public static Coroutine StartCoroutine(IEnumerator enumerator) =>
      new Coroutine(behaviour, enumerator);

    public static Coroutine NextFrame(Act act) => StartCoroutine(nextFrame(act));

    /// <summary>Runs act after the given seconds of game (scaled) time.</summary>
    public static Coroutine WithDelay(float seconds, Act act) => StartCoroutine(withDelay(seconds, act));

    /// <summary>Calls f now and then once each frame, until it returns false.</summary>
    public static Coroutine EveryFrame(Fn<bool> f) => StartCoroutine(everyFrame(f));

    /// <summary>Calls f now and then every given seconds, until it returns false.</summary>
    public static Coroutine EveryXSeconds(float seconds, Fn<bool> f) =>
      StartCoroutine(everyXSeconds(seconds, f));

    static IEnumerator nextFrame(Act act) {
      yield return null;
      act();
    }

    static IEnumerator withDelay(float seconds, Act act) {
      yield return new WaitForSeconds(seconds);
      act();
    }

    static IEnumerator everyFrame(Fn<bool> f) {
      while (f()) yield return null;
    }

    static IEnumerator everyXSeconds(float seconds, Fn<bool> f) {
      while (f()) yield return new WaitForSeconds(seconds);
    }
  }

  class ASyncBehaviour : MonoBehaviour {
    void OnApplicationPause(bool paused) => ASync.appPause.push(paused);
  }

  /// <summary>A running coroutine that can be stopped.</summary>
  public class Coroutine {
    readonly MonoBehaviour owner;
    readonly UnityEngine.Coroutine handle;
    public bool finished { get; private set; }

    internal Coroutine(MonoBehaviour owner, IEnumerator enumerator) {
      this.owner = owner;
      handle = owner.StartCoroutine(run(enumerator));
    }

    IEnumerator run(IEnumerator enumerator) {
      while (enumerator.MoveNext()) yield return enumerator.Current;
      finished = true;
    }

    public void stop() {
      if (finished) return;
      finished = true;
      owner.StopCoroutine(handle);
    }
  }

  public enum TimeScale { Realtime, Unity }

  public static class TimeScaleExts {
    /// <summary>Seconds: since startup for Realtime, game time (Time.time) for Unity.</summary>
    public static float now(this TimeScale ts) =>
      ts == TimeScale.Realtime ? Time.realtimeSinceStartup : Time.time;
  }
}
