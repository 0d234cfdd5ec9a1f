// Stand-in for UnityEngine.Random: the engine's random numbers; Random.InitState seeds them.
namespace UnityEngine {
  public static class Random {
    static System.Random rng = new System.Random();

    public static void InitState(int seed) => rng = new System.Random(seed);
    /// <summary>max exclusive.</summary>
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    /// <summary>max inclusive.</summary>
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
  }
}
