using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Dexland.Tests {
  /// <summary>
  /// One start of the game, as the example starts it: the game's assemblies are loaded afresh (so its
  /// static state is that of a new app start), PlayerPrefs are kept in <see cref="prefs"/>, and the
  /// example's host builds the scene and takes its commands.
  /// </summary>
  public sealed class GameSession {
    class Context : AssemblyLoadContext {
      public Context() : base(true) { }
      protected override Assembly Load(AssemblyName name) {
        var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
        return name.Name.StartsWith("Dexland") && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
      }
    }

    readonly Context context = new Context();
    public readonly string prefs;
    /// <summary>The example's Host; <c>host.game</c> is the PlayerState.</summary>
    public readonly dynamic host;

    /// <param name="prefs">The PlayerPrefs file of an earlier session to start from; a new one when null.</param>
    public GameSession(string prefs = null) {
      this.prefs = prefs ?? Path.Combine(Path.GetTempPath(), $"dexland-{Guid.NewGuid():N}.prefs");
      Environment.SetEnvironmentVariable("DEXLAND_PLAYERPREFS", this.prefs);
      var example = context.LoadFromAssemblyName(new AssemblyName("Dexland.Example"));
      var hostType = example.GetType("Dexland.Example.Host");
      hostType.GetMethod("defaultSettings").Invoke(null, null);
      host = Activator.CreateInstance(hostType);
    }

    /// <summary>Runs the host's commands, one a line; returns what they print.</summary>
    public string run(params string[] lines) => string.Concat(lines.Select(l => (string) host.run(l)));

    /// <summary>The named type of the game's assemblies, as this session loaded them.</summary>
    public Type type(string name) =>
      context.Assemblies.Select(a => a.GetType(name)).First(t => t != null);

    /// <summary>Calls a static method or reads a static property or field of the game's code.</summary>
    public object call(string typeName, string member, params object[] args) {
      var t = type(typeName);
      var m = t.GetMember(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).First();
      return m switch {
        MethodInfo mi => mi.Invoke(null, args),
        PropertyInfo pi => pi.GetValue(null),
        FieldInfo fi => fi.GetValue(null),
        _ => throw new ArgumentException(member)
      };
    }

    /// <summary>Exceptions the game's scripts threw so far (the engine logs them and goes on, as Unity does).</summary>
    public string exceptions =>
      string.Join("\n", ((System.Collections.IEnumerable) call("UnityEngine.EngineHost", "exceptions")).Cast<object>());
  }
}
