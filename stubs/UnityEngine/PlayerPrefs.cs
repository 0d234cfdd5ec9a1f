// Stand-in for UnityEngine.PlayerPrefs: kept as JSON in the file that env DEXLAND_PLAYERPREFS names
// (written on every change), or in memory when it is unset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
  /// <summary>
  /// Loads the store lazily on first access through s. Each set first removes the key from both
  /// tables, so a key holds only one type, then saves. Unlike Unity, there are no float keys and no
  /// DeleteKey.
  /// </summary>
  public static class PlayerPrefs {
    class Store {
      public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
      public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
    }

    static Store store;
    static string path;

    static Store s { get { if (store == null) reload(); return store; } }

    /// <summary>Reads the file again if DEXLAND_PLAYERPREFS is set; in-memory prefs are kept otherwise.</summary>
    internal static void reload() {
      path = Environment.GetEnvironmentVariable("DEXLAND_PLAYERPREFS");
      if (path != null) store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
      else store ??= new Store();
    }

    public static void Save() {
      if (path == null) return;
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
      File.WriteAllText(path, JsonSerializer.Serialize(s));
    }

    static void set<A>(Dictionary<string, A> d, string key, A value) {
      remove(key);
      d[key] = value;
      Save();
    }
    static A get<A>(Dictionary<string, A> d, string key, A defaultValue) => d.TryGetValue(key, out var v) ? v : defaultValue;

    public static int GetInt(string key, int defaultValue = 0) => get(s.ints, key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => get(s.strings, key, defaultValue);
    public static void SetInt(string key, int value) => set(s.ints, key, value);
    public static void SetString(string key, string value) => set(s.strings, key, value);
    public static bool HasKey(string key) => s.ints.ContainsKey(key) || s.strings.ContainsKey(key);

    static void remove(string key) {
      s.ints.Remove(key);
      s.strings.Remove(key);
    }

    public static void DeleteAll() {
      store = new Store();
      Save();
    }
  }
}
