// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase: input state that the host sets through EngineHost.
using System.Collections.Generic;

namespace UnityEngine {
  /// <summary>
  /// Input state changes only through the host's internal calls. endFrame clears the key-down and
  /// mouse-down flags, drops ended touches and marks the remaining touches stationary. Unlike
  /// Unity, KeyCode has only five keys, and GetMouseButtonDown reports only button 0, never buttons
  /// 1 or 2.
  /// </summary>
  public enum KeyCode { Escape = 27, A = 97, D = 100, RightArrow = 275, LeftArrow = 276 }

  public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

  public struct Touch {
    public int fingerId { get; set; }
    /// <summary>Pixels, origin at the bottom-left of the screen.</summary>
    public Vector2 position { get; set; }
    public TouchPhase phase { get; set; }
  }

  public static class Input {
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
    static readonly List<Touch> touches = new List<Touch>();
    static bool mouseHeld, mouseWentDown;

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static int touchCount => touches.Count;
    public static Touch GetTouch(int index) => touches[index];
    public static bool GetMouseButtonDown(int button) => button == 0 && mouseWentDown;
    public static Vector3 mousePosition { get; private set; }

    internal static void key(KeyCode k, bool pressed) {
      if (!pressed) held.Remove(k);
      else if (held.Add(k)) down.Add(k);
    }

    internal static void touch(int id, Vector2 pos) {
      var i = touches.FindIndex(x => x.fingerId == id);
      if (i < 0) { touches.Add(new Touch { fingerId = id, position = pos, phase = TouchPhase.Began }); return; }
      var t = touches[i];
      if (t.phase != TouchPhase.Began) t.phase = t.position == pos ? TouchPhase.Stationary : TouchPhase.Moved;
      t.position = pos;
      touches[i] = t;
    }

    internal static void release(int id) {
      var i = touches.FindIndex(x => x.fingerId == id);
      if (i < 0) return;
      var t = touches[i];
      t.phase = TouchPhase.Ended;
      touches[i] = t;
    }

    internal static void mouse(bool pressed, Vector2 pos) {
      mousePosition = pos;
      if (pressed == mouseHeld) return;
      mouseHeld = pressed;
      if (pressed) mouseWentDown = true;
    }

    /// <summary>Screen points pressed this frame: the mouse and touches that began.</summary>
    internal static List<Vector2> presses() {
      var r = new List<Vector2>();
      if (mouseWentDown) r.Add(mousePosition);
      foreach (var t in touches) if (t.phase == TouchPhase.Began) r.Add(t.position);
      return r;
    }

    internal static void endFrame() {
      down.Clear();
      mouseWentDown = false;
      touches.RemoveAll(t => t.phase == TouchPhase.Ended);
      for (var i = 0; i < touches.Count; i++) {
        var t = touches[i];
        t.phase = TouchPhase.Stationary;
        touches[i] = t;
      }
    }

    internal static void reset() {
      held.Clear();
      touches.Clear();
      mouseHeld = false;
      mousePosition = Vector3.zero;
      endFrame();
    }
  }
}
