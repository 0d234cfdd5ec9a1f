/*
 * Parses the remote config JSON into an immutable LORVARELConfig holding links, the GA and
 * Firebase event whitelists and an optional geocode result. parse demands every required property
 * and throws if one is missing or of the wrong kind. Only after the object is built does it record
 * the config's version in a static, so a parse that fails leaves the previous version in place.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>The remote config, parsed from its JSON.</summary>
  public class LORVARELConfig {
    /// <summary>The version of the config parsed last; None until one is.</summary>
    public static Option<string> version { get; private set; }

    public readonly Links links;
    public readonly AnalyticsEventWhitelist analyticsEventWhitelist;
    /// <summary>The country the config server placed the player in, if it did.</summary>
    public readonly Option<string> geocodeResult;

    LORVARELConfig(Links links, AnalyticsEventWhitelist analyticsEventWhitelist, Option<string> geocodeResult) {
      this.links = links;
      this.analyticsEventWhitelist = analyticsEventWhitelist;
      this.geocodeResult = geocodeResult;
    }

    public class Links {
      public readonly string moreGames;
      public Links(string moreGames) { this.moreGames = moreGames; }
    }

    public class AnalyticsEventWhitelist {
      public readonly ImmutableHashSet<string> gaWhitelist, firebaseWhitelist;

      public AnalyticsEventWhitelist(ImmutableHashSet<string> gaWhitelist, ImmutableHashSet<string> firebaseWhitelist) {
        this.gaWhitelist = gaWhitelist;
        this.firebaseWhitelist = firebaseWhitelist;
      }
    }

    /// <summary>Throws on a malformed config.</summary>
    public static LORVARELConfig parse(string json) {
      using var doc = JsonDocument.Parse(json);
      var root = doc.RootElement;
      var whitelist = root.GetProperty("analyticsEventWhitelist");
      // Reads one whitelist array; a number item throws, and duplicate names collapse into one set
      // entry.
      ImmutableHashSet<string> names(string key) =>
        whitelist.GetProperty(key).EnumerateArray().Select(e => e.GetString()).ToImmutableHashSet();
      var cfg = new LORVARELConfig(
        new Links(root.GetProperty("links").GetProperty("moreGames").GetString()),
        new AnalyticsEventWhitelist(names("gaWhitelist"), names("firebaseWhitelist")),
        root.TryGetProperty("geocodeResult", out var geo) && geo.ValueKind == JsonValueKind.String
          ? F.some(geo.GetString()) : F.none<string>()
      );
      // ToString keeps either kind: a numeric version 12 becomes "12", a string one stays as
      // written.
      version = F.some(root.GetProperty("version").ToString());
      return cfg;
    }
  }
}
