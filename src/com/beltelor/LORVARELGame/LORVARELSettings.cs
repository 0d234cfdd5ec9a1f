using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame {
  /// <summary>The game's settings for the library, in their plainest form.</summary>
  public static class LORVARELSettings {
    /// <summary>No Google Analytics settings: GA is the no-op client.</summary>
    public static readonly Option<LORVARELGame.GoogleAnalyticsInitData> analytics =
      F.none<LORVARELGame.GoogleAnalyticsInitData>();

    public const bool androidUseStableLayout = false;
  }

  public static class LORVARELErrorReporting {
    /// <summary>Logs every unhandled exception as an error from now on.</summary>
    public static void init() =>
      AppDomain.CurrentDomain.UnhandledException += (_, e) => Log.error($"Unhandled exception: {e.ExceptionObject}");
  }

  /// <summary>Measures startup: each openScope is paired with a closeScope.</summary>
  public interface ITiming {
    void openScope(string name);
    void closeScope();
  }
}
