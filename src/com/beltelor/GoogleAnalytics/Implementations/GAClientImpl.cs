using System;
using System.Net.Http;
using System.Text;

namespace com.beltelor.GoogleAnalytics.Implementations {
  /// <summary>
  /// Sends each event as a Measurement Protocol hit, once per tracking id, to the address in the
  /// DEXLAND_GA_URL setting. With the setting unset there is nowhere to send, so nothing is sent.
  /// </summary>
  public class GAClientImpl : IGAClient {
    static readonly HttpClient http = new HttpClient();

    readonly string[] trackingIds;
    readonly string clientId, applicationName, applicationVersion;

    public GAClientImpl(string[] trackingIds, string clientId, string applicationName, string applicationVersion) {
      this.trackingIds = trackingIds;
      this.clientId = clientId;
      this.applicationName = applicationName;
      this.applicationVersion = applicationVersion;
    }

    public void @event(GAEvent e) {
      var url = Environment.GetEnvironmentVariable("DEXLAND_GA_URL");
      if (string.IsNullOrEmpty(url)) return;
      foreach (var tid in trackingIds) {
        var hit =
          $"v=1&t=event&tid={esc(tid)}&cid={esc(clientId)}&an={esc(applicationName)}&av={esc(applicationVersion)}" +
          $"&ec=game&ea={esc(e.eventName)}" + (e.label == null ? "" : $"&el={esc(e.label)}") +
          (e.score.HasValue ? $"&ev={e.score.Value}" : "");
        // Fire and forget, as analytics hits are.
        _ = http.PostAsync(url, new StringContent(hit, Encoding.UTF8, "application/x-www-form-urlencoded"));
      }
    }

    static string esc(string s) => Uri.EscapeDataString(s ?? "");
  }

  public class GAClientNoOpImpl : IGAClient {
    public static readonly IGAClient instance = new GAClientNoOpImpl();
    GAClientNoOpImpl() { }
    public void @event(GAEvent e) { }
  }
}
