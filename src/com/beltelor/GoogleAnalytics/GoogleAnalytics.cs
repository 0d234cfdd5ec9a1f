using System;
using System.Collections.Generic;

namespace com.beltelor.GoogleAnalytics {
  /// <summary>One Google Analytics event hit: its name, an optional label and an optional score.</summary>
  public class GAEvent {
    public readonly string eventName, label;
    public readonly int? score;

    public GAEvent(string eventName, string label = null, int? score = null) {
      this.eventName = eventName;
      this.label = label;
      this.score = score;
    }

    public override string ToString() => $"{nameof(GAEvent)}[{eventName}, label: {label}, score: {score}]";
  }

  public interface IConvertableToGA {
    GAEvent toGA();
  }

  public interface IGAClient {
    void @event(GAEvent e);
  }

  public static class GAClient {
    /// <summary>A new random client id (a UUID, as GA expects).</summary>
    public static string randomClientId => Guid.NewGuid().ToString();
  }

  /// <summary>The campaign parameters of an install referrer ("utm_source=x&amp;utm_medium=y").</summary>
  public class GAReferrer {
    public readonly IDictionary<string, string> parameters;

    GAReferrer(IDictionary<string, string> parameters) { this.parameters = parameters; }

    public static GAReferrer fromQueryString(string query) {
      var parameters = new Dictionary<string, string>();
      foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
        var kv = pair.Split('=', 2);
        parameters[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
      }
      return new GAReferrer(parameters);
    }

    public override string ToString() => $"{nameof(GAReferrer)}[{string.Join(", ", parameters)}]";
  }
}
