using System;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  /// <summary>
  /// A value kept in PlayerPrefs under a key: read from there, written there (and saved) at once.
  /// A missing key is stored with the default when the PrefVal is made, so a generated default
  /// (a random id, say) stays the same from then on.
  /// </summary>
  public class PrefVal<A> {
    readonly string key;
    readonly A defaultValue;
    readonly Fn<string, A, A> read;
    readonly Act<string, A> write;

    public PrefVal(string key, A defaultValue, Fn<string, A, A> read, Act<string, A> write) {
      this.key = key;
      this.defaultValue = defaultValue;
      this.read = read;
      this.write = write;
      if (!PlayerPrefs.HasKey(key)) value = defaultValue;
    }

    public A value {
      get => read(key, defaultValue);
      set => write(key, value);
    }

    /// <summary>An RxRef starting at the stored value; each change is written back here.</summary>
    public RxRef<A> toRxRef() {
      var rx = new RxRef<A>(value);
      rx.changedValues().subscribe(v => value = v);
      return rx;
    }

    public override string ToString() => $"PrefVal({key}: {value})";
  }

  public static class PrefVal {
    public static readonly PrefValStorage player = new PrefValStorage();
  }

  /// <summary>
  /// Makes PrefVals. All of them live in this device's PlayerPrefs, so deviceSpecific changes
  /// nothing here: there is no storage shared between devices.
  /// </summary>
  public class PrefValStorage {
    public PrefVal<string> str(string key, string defaultValue, bool deviceSpecific = false) =>
      new PrefVal<string>(key, defaultValue, PlayerPrefs.GetString, PlayerPrefs.SetString);

    public PrefVal<int> integer(string key, int defaultValue, bool deviceSpecific = false) =>
      new PrefVal<int>(key, defaultValue, PlayerPrefs.GetInt, PlayerPrefs.SetInt);

    public PrefVal<bool> boolean(string key, bool defaultValue, bool deviceSpecific = false) =>
      new PrefVal<bool>(
        key, defaultValue,
        (k, d) => PlayerPrefs.GetInt(k, d ? 1 : 0) != 0,
        (k, v) => PlayerPrefs.SetInt(k, v ? 1 : 0)
      );
  }

  /// <summary>A float range set in the inspector; random picks a value in [from, to].</summary>
  [Serializable]
  public struct FRange {
    public float from, to;

    public FRange(float from, float to) {
      this.from = from;
      this.to = to;
    }

    public float random => UnityEngine.Random.Range(from, to);
  }

  public struct Duration {
    public readonly int millis;

    public Duration(int millis) {
      this.millis = millis;
    }

    public float seconds => millis / 1000f;

    public static Duration fromSeconds(float seconds) => new Duration((int) Math.Round(seconds * 1000));

    public override string ToString() => $"{seconds}s";
  }

  public static class DurationExts {
    public static Duration seconds(this int seconds) => new Duration(seconds * 1000);
    public static Duration minutes(this int minutes) => new Duration(minutes * 60 * 1000);
  }
}
