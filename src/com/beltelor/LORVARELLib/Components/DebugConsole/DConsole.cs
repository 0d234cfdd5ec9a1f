using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  /// <summary>
  /// A debug console: showing it runs the <see cref="onShow"/> handlers, which register commands,
  /// and builds a view with one button per command.
  ///
  /// The view: a root GameObject "DConsole" holding a Button named "&lt;group&gt;/&lt;command&gt;" per
  /// command (its Text child shows that name), a Button "Close" that hides the view, and a Text
  /// "Result" showing what the last clicked command returned.
  /// </summary>
  public class DConsole {
    public static readonly DConsole instance = new DConsole();
    /// <summary>Both bool values, to register one command per value.</summary>
    public static readonly bool[] bools = { true, false };

    public event Act<DConsole> onShow;

    readonly List<Tpl<string, Fn<object>>> commands = new List<Tpl<string, Fn<object>>>();
    GameObject view;

    DConsole() { }

    public DConsoleRegistrar registrarFor(string prefix) => new DConsoleRegistrar(this, prefix);

    internal void register(string name, Fn<object> run) => commands.Add(F.t(name, run));

    /// <summary>Registers the commands anew (via onShow) and replaces the view.</summary>
    public void show() {
      hide();
      commands.Clear();
      onShow?.Invoke(this);

      view = new GameObject("DConsole");
      var result = child<Text>(view, "Result");
      foreach (var cmd in commands) {
        var run = cmd._2;
        button(cmd._1, () => {
          var value = run();
          result.text = value == null ? "null" : value.ToString();
        });
      }
      button("Close", hide);
    }

    public void hide() {
      if (view != null) Object.Destroy(view);
      view = null;
    }

    void button(string name, Act onClick) {
      var b = child<Button>(view, name);
      child<Text>(b.gameObject, "Text").text = name;
      b.onClick.AddListener(() => onClick());
    }

    static A child<A>(GameObject parent, string name) where A : Component {
      var go = new GameObject(name);
      go.transform.SetParent(parent.transform, false);
      return go.AddComponent<A>();
    }

    /// <summary>
    /// Cuts the screen into width × height regions, numbered row by row from the top left:
    /// region = column + row * width, row 0 at the top. Touching (or clicking) the regions in the
    /// order of sequence shows the console and emits on the returned observable; a touch outside
    /// the order starts the matching again. Touches are read each frame by a component on
    /// host, or on a new hidden GameObject when host is null.
    /// </summary>
    public static Reactive.IObservable<Unit> registerDebugSequence(
      GameObject host, int width, int height, int[] sequence
    ) {
      if (host == null) {
        host = new GameObject("DConsole debug sequence");
        Object.DontDestroyOnLoad(host);
      }
      var subject = new Reactive.Subject<Unit>();
      var watcher = host.AddComponent<DebugSequenceWatcher>();
      watcher.init(width, height, sequence, () => {
        instance.show();
        subject.push(F.unit);
      });
      return subject;
    }
  }

  public class DConsoleRegistrar {
    readonly DConsole console;
    public readonly string prefix;

    public DConsoleRegistrar(DConsole console, string prefix) {
      this.console = console;
      this.prefix = prefix;
    }

    /// <summary>A command that shows what run returns.</summary>
    public void register<A>(string name, Fn<A> run) => console.register($"{prefix}/{name}", () => run());

    public void register(string name, Act run) =>
      console.register($"{prefix}/{name}", () => { run(); return F.unit; });
  }

  class DebugSequenceWatcher : MonoBehaviour {
    int width, height, matched;
    int[] sequence;
    Act onMatch;

    public void init(int width, int height, int[] sequence, Act onMatch) {
      this.width = width;
      this.height = height;
      this.sequence = sequence;
      this.onMatch = onMatch;
    }

    void Update() {
      var touched = false;
      for (var i = 0; i < Input.touchCount; i++) {
        var t = Input.GetTouch(i);
        if (t.phase == TouchPhase.Began) { touched = true; press(t.position); }
      }
      // Without touches this frame, a mouse click counts as one.
      if (!touched && Input.GetMouseButtonDown(0)) press(Input.mousePosition);
    }

    void press(Vector2 pos) {
      // Screen coordinates start at the bottom left; rows are counted from the top.
      var column = Mathf.Clamp((int) (pos.x * width / Screen.width), 0, width - 1);
      var row = height - 1 - Mathf.Clamp((int) (pos.y * height / Screen.height), 0, height - 1);
      var region = column + row * width;
      matched = region == sequence[matched] ? matched + 1 : region == sequence[0] ? 1 : 0;
      if (matched == sequence.Length) {
        matched = 0;
        onMatch();
      }
    }
  }
}
