// Stand-in for UnityEngine.Application and RuntimePlatform: the Unity editor's play mode.
namespace UnityEngine {
  public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }

  public static class Application {
    public static bool isEditor => true;
    public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;
    /// <summary>Recorded in EngineHost.lastOpenedUrl.</summary>
    public static void OpenURL(string url) => EngineHost.lastOpenedUrl = url;
    /// <summary>Sets EngineHost.quitRequested; the host decides what to do.</summary>
    public static void Quit() => EngineHost.quitRequested = true;
  }
}
