namespace com.beltelor.LORVARELLib.Logger.Reporting.SentryAPI {
  public class SentryAPI {
    /// <summary>A Sentry project's DSN, the address error reports are sent to.</summary>
    public struct DSN {
      public readonly string url;
      public DSN(string url) { this.url = url; }
      public override string ToString() => url;
    }
  }
}
