/// <summary>
/// Values the build writes in. No Android billing key is made, so it stays empty.
/// </summary>
public static class GeneratedBuildInfo {
  public const string androidPublicKey = "";
}
