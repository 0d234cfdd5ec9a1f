// The start: plays the game's scene on the engine stand-in, steps frames at a fixed 60 fps and reads
// the player's input from standard input, one command a line (see Host.run).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Code.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Dexland.Example {
  public static class Program {
    public static void Main() {
      Host.defaultSettings();
      var host = new Host();
      string line;
      while (!host.quit && (line = Console.ReadLine()) != null) {
        line = line.Trim();
        if (line == "") continue;
        Console.WriteLine(line.StartsWith("#") ? line : "> " + line);
        Console.Write(host.run(line));
      }
    }
  }

  /// <summary>The host loop's commands; the tests drive the same host.</summary>
  public class Host {
    public readonly PlayerState game;
    public bool quit { get; private set; }

    static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
      { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "a", KeyCode.A }, { "d", KeyCode.D },
      { "escape", KeyCode.Escape }
    };

    /// <summary>Settings left unset: PlayerPrefs in ./dexland.prefs, the config from stubs/config/config.json
    /// (beside the example's sources, or under the current directory).</summary>
    public static void defaultSettings() {
      if (Environment.GetEnvironmentVariable("DEXLAND_PLAYERPREFS") == null)
        Environment.SetEnvironmentVariable("DEXLAND_PLAYERPREFS", Path.GetFullPath("dexland.prefs"));
      if (Environment.GetEnvironmentVariable("DEXLAND_CONFIG_URL") == null) {
        var config = new[] { Path.Combine(Path.GetDirectoryName(sourceFile()) ?? ".", ".."), ".", ".." }
          .Select(d => Path.GetFullPath(Path.Combine(d, "stubs", "config", "config.json")))
          .FirstOrDefault(File.Exists);
        if (config != null) Environment.SetEnvironmentVariable("DEXLAND_CONFIG_URL", config);
      }
    }

    static string sourceFile([CallerFilePath] string path = "") => path;

    /// <summary>Resets the engine stand-in, builds the scene and steps the first frame (the Starts).</summary>
    public Host() {
      EngineHost.reset();
      game = Scene.build();
      EngineHost.step();
    }

    /// <summary>
    /// Runs one command and returns what it prints:
    /// hold|release KEY (left, right, a, d, escape); touch X Y (pixels, origin bottom-left) and untouch;
    /// click NAME [N] (the Nth active, interactable button of that name, as a tap); wait SECONDS;
    /// scroll DY (the active scroll views' content, canvas pixels, up); show; # comment; quit.
    /// Then, as a player build does: names the link Application.OpenURL opened, and quits on Application.Quit.
    /// </summary>
    public string run(string line) {
      var o = command(line);
      if (EngineHost.lastOpenedUrl != null) o += $"opened {EngineHost.lastOpenedUrl}\n";
      EngineHost.lastOpenedUrl = null;
      if (EngineHost.quitRequested) quit = true;
      return o;
    }

    string command(string line) {
      var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0 || words[0].StartsWith("#")) return "";
      var arg = line.Trim().Substring(words[0].Length).Trim();
      switch (words[0].ToLowerInvariant()) {
        case "hold":
        case "release":
          if (!keys.TryGetValue(arg.ToLowerInvariant(), out var key)) return $"unknown key: {arg}\n";
          if (words[0].ToLowerInvariant() == "hold") EngineHost.keyDown(key); else EngineHost.keyUp(key);
          return "";
        case "touch":
          EngineHost.touch(0, new Vector2(number(words[1]), number(words[2])));
          return "";
        case "untouch":
          EngineHost.release(0);
          return "";
        case "click": return click(arg);
        case "scroll":
          foreach (var r in EngineHost.allObjects<ScrollRect>().Where(r => r.isActiveAndEnabled)) r.scroll(new Vector2(0, number(arg)));
          return "";
        case "wait":
          EngineHost.run(number(arg));
          return "";
        case "show": return show();
        case "quit":
          quit = true;
          return "";
        default: return $"unknown command: {line}\n";
      }
    }

    static float number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public string click(string name) {
      var n = 1;
      var parts = name.Split(' ');
      if (parts.Length > 1 && int.TryParse(parts[parts.Length - 1], out n)) name = string.Join(" ", parts.Take(parts.Length - 1));
      else n = 1;
      var buttons = EngineHost.allObjects<Button>().Where(b => b.name == name && b.isActiveAndEnabled).ToList();
      if (buttons.Count < n) return $"no active button {name}\n";
      return buttons[n - 1].click() ? "" : $"{name} is not interactable\n";
    }

    // The product of the CanvasGroup alphas above a UI object.
    static float alpha(Transform t) {
      var a = 1f;
      for (; t != null; t = t.parent) foreach (var g in t.GetComponents<CanvasGroup>()) a *= g.alpha;
      return a;
    }

    static string p(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", v.x, v.y);
    static string clean(string name) => name.Replace("(Clone)", "");

    /// <summary>What the screen shows: texts, panels, buttons, the player's halves, the obstacles and
    /// pickups in view.</summary>
    public string show() {
      var o = new StringBuilder();
      o.Append(string.Format(CultureInfo.InvariantCulture, "== screen at {0:0.00}s\n", Time.time));
      foreach (var t in EngineHost.allObjects<Text>())
        if (t.isActiveAndEnabled && t.text != "" && alpha(t.transform) > 0)
          o.Append($"  {t.name}: {t.text.Replace("\n", " / ")}\n");
      o.Append("  panels:");
      foreach (var g in EngineHost.allObjects<CanvasGroup>()) {
        var a = alpha(g.transform);
        if (g.isActiveAndEnabled && a > 0)
          o.Append(a < 1 ? string.Format(CultureInfo.InvariantCulture, " {0}({1:0.00})", g.name, a) : " " + g.name);
      }
      o.Append("\n  buttons:");
      foreach (var b in EngineHost.allObjects<Button>())
        if (b.isActiveAndEnabled && b.interactable && alpha(b.transform) > 0) o.Append(" " + clean(b.name));
      o.Append("\n");
      var mover = game.mover;
      o.Append(game.player.activeInHierarchy
        ? $"  player: left {p(mover.leftRigid.transform.position)} right {p(mover.rightRigid.transform.position)}"
        : "  player: hidden");
      o.Append($", skin {clean(game.currentSkin.name).Replace("Skin", "")}\n");
      var cam = Camera.main;
      o.Append(string.Format(CultureInfo.InvariantCulture, "  camera: x {0:0.00}, angle {1:0}\n", cam.transform.position.x, cam.transform.eulerAngles.z));
      bool inView(Component c) =>
        c.gameObject.activeInHierarchy && Math.Abs(c.transform.position.y - cam.transform.position.y) < cam.orthographicSize + 1;
      o.Append("  obstacles:");
      foreach (var d in EngineHost.allObjects<PooledData>().Where(inView))
        o.Append($" {clean(d.name)}{(d.obstacleTheme != null ? "[" + d.obstacleTheme.renderer.sprite.name + "]" : "")} {p(d.transform.position)}");
      o.Append("\n  pickups:");
      foreach (var c in EngineHost.allObjects<Collectable>().Where(inView))
        o.Append($" {clean(c._collectable.name)} {p(c.transform.position)}");
      o.Append("\n");
      return o.ToString();
    }
  }
}
