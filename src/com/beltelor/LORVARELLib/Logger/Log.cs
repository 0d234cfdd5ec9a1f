using System;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger {
  /// <summary>A logger that writes messages at or above its level.</summary>
  public interface ILog {
    Log.Level level { get; set; }
    bool willLog(Log.Level l);
    void log(Log.Level l, string msg);
  }

  /// <summary>Writes to the console, one line per message, prefixed with its level.</summary>
  public class ConsoleLog : ILog {
    public Log.Level level { get; set; }
    public ConsoleLog(Log.Level level) { this.level = level; }

    public bool willLog(Log.Level l) => l >= level;
    public void log(Log.Level l, string msg) { if (willLog(l)) Console.WriteLine($"[{l}] {msg}"); }
  }

  public static class Log {
    public enum Level : byte { VERBOSE, DEBUG, INFO, WARN, ERROR }

    /// <summary>The editor logs from DEBUG up, players from INFO up.</summary>
    public static readonly ILog defaultLogger =
      new ConsoleLog(Application.isEditor ? Level.DEBUG : Level.INFO);

    public static bool isDebug => defaultLogger.willLog(Level.DEBUG);
    public static bool isInfo => defaultLogger.willLog(Level.INFO);
    public static bool isWarn => defaultLogger.willLog(Level.WARN);

    /// <summary>Debug message that is logged in release builds too.</summary>
    public static void rdebug(string msg) => defaultLogger.log(Level.DEBUG, msg);
    public static void info(string msg) => defaultLogger.log(Level.INFO, msg);
    public static void warn(string msg) => defaultLogger.log(Level.WARN, msg);
    public static void error(string msg) => defaultLogger.log(Level.ERROR, msg);
  }

  /// <summary>
  /// The log level stored in the PlayerPrefs key <see cref="KEY"/> by level name (e.g. "WARN");
  /// none when nothing (or no valid name) is stored.
  /// </summary>
  public static class ReadLogLevel {
    public const string KEY = "log-level";

    public static class level {
      public static Option<Log.Level> value =>
        Enum.TryParse(PlayerPrefs.GetString(KEY, ""), out Log.Level l)
          ? F.some(l) : F.none<Log.Level>();
    }
  }

  public static class ErrorReporter {
    /// <summary>What an error report says about the app.</summary>
    public struct AppInfo {
      public readonly string bundleIdentifier, productVersion;

      public AppInfo(string bundleIdentifier, string productVersion) {
        this.bundleIdentifier = bundleIdentifier;
        this.productVersion = productVersion;
      }
    }
  }
}
