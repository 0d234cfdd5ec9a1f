// NOT Unity API. EngineHost is the engine stand-in's own entry point, standing in for the Unity editor's
// play mode: the host (the example program, the tests) steps frames, feeds input, registers assets and
// prefabs, inspects the scene and resets the world through it. Everything else in stubs/UnityEngine
// mirrors Unity's API.
//
// Input setters take effect at once; their edges (GetKeyDown, GetMouseButtonDown, a touch's Began phase,
// OnMouseDown) are seen during the next step and cleared at its end. Step between a touch and its release.
// Prefabs: EngineHost.prefab(name) makes a GameObject that is an asset, not in the scene: its scripts get
// no messages, and Camera.main, physics and GameObject.Find do not see it. Parent children under it
// before adding scripts to them. Object.Instantiate of it (or of a component on it) gives a live copy.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public static class EngineHost {
    public const float defaultDeltaTime = 1f / 60;

    /// <summary>Set by Application.Quit().</summary>
    public static bool quitRequested { get; internal set; }
    /// <summary>The last Application.OpenURL argument; the host clears it once it has shown it.</summary>
    public static string lastOpenedUrl { get; set; }
    /// <summary>Exceptions thrown by scripts' messages and coroutines (Unity logs and goes on).</summary>
    public static readonly List<Exception> exceptions = new List<Exception>();

    /// <summary>
    /// Destroys every object (prefabs, DontDestroyOnLoad ones too) and resets time, input, physics,
    /// screen size and the resources registry. PlayerPrefs are reloaded from DEXLAND_PLAYERPREFS when set.
    /// </summary>
    public static void reset() {
      Engine.reset();
      Time.reset();
      Input.reset();
      Physics2D.reset();
      Resources.assets.Clear();
      Screen.width = 1080;
      Screen.height = 1920;
      PlayerPrefs.reload();
      quitRequested = false;
      lastOpenedUrl = null;
      exceptions.Clear();
    }

    /// <summary>One frame: Starts, fixed steps (FixedUpdate, physics, OnTriggerEnter2D), OnMouseDown,
    /// Update, coroutines, LateUpdate, deferred Destroy, input edges cleared.</summary>
    public static void step(float dt = defaultDeltaTime) => Engine.frame(dt);
    /// <summary>Steps frames of dt until the given (unscaled) seconds have passed.</summary>
    public static void run(float seconds, float dt = defaultDeltaTime) {
      for (var n = (int)Math.Ceiling(seconds / dt - 1e-4); n > 0; n--) step(dt);
    }

    public static void keyDown(KeyCode key) => Input.key(key, true);
    public static void keyUp(KeyCode key) => Input.key(key, false);
    /// <summary>Starts a touch, or moves it if that finger is already down. Pixels, origin bottom-left.</summary>
    public static void touch(int fingerId, Vector2 position) => Input.touch(fingerId, position);
    public static void release(int fingerId) => Input.release(fingerId);
    public static void mouseDown(Vector2 position) => Input.mouse(true, position);
    public static void mouseUp() => Input.mouse(false, Input.mousePosition);
    public static void setScreen(int width, int height) { Screen.width = width; Screen.height = height; }

    /// <summary>What Resources.Load(path) returns.</summary>
    public static void registerResource(string path, Object asset) => Resources.assets[path] = asset;

    /// <summary>A new prefab (asset) root GameObject.</summary>
    public static GameObject prefab(string name) => new GameObject(name) { isAsset = true };

    /// <summary>Every GameObject or component of type T in the scene, active or not, in creation order.</summary>
    public static List<T> allObjects<T>() where T : Object {
      var r = new List<T>();
      foreach (var go in Engine.objects) {
        if (!go.inScene) continue;
        if (go is T g) r.Add(g);
        foreach (var c in go.components) if (c is T t) r.Add(t);
      }
      return r;
    }
  }
}
