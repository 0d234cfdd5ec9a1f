// Stand-in for UnityEngine.Time: frame times, advanced by EngineHost.step.
namespace UnityEngine {
  public static class Time {
    static float dt, udt;
    static double t, ut;
    internal static bool inFixedStep;

    /// <summary>Scaled frame delta; fixedDeltaTime inside FixedUpdate.</summary>
    public static float deltaTime => inFixedStep ? fixedDeltaTime : dt;
    public static float unscaledDeltaTime => udt;
    public static float time => (float)t;
    public static double timeAsDouble => t;
    public static float unscaledTime => (float)ut;
    /// <summary>Unscaled time since start, counted in host frames (deterministic).</summary>
    public static float realtimeSinceStartup => (float)ut;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float timeScale { get; set; } = 1;
    public static int frameCount { get; private set; }

    internal static void begin(float delta) {
      frameCount++;
      udt = delta;
      dt = delta * timeScale;
      t += dt;
      ut += delta;
    }

    internal static void reset() {
      dt = udt = 0;
      t = ut = 0;
      frameCount = 0;
      inFixedStep = false;
      fixedDeltaTime = 0.02f;
      timeScale = 1;
    }
  }
}
