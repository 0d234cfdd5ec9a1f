// Stand-in for UnityEngine.MonoBehaviour: a script whose messages (Awake, Start, Update, ...) the engine calls by name.
using System.Collections;

namespace UnityEngine {
  public class MonoBehaviour : Behaviour {
    internal bool awoken, started;

    /// <summary>Runs the routine up to its first yield now; the rest runs with the frames.
    /// Refused (logged, null) on an inactive object, as in Unity.</summary>
    public Coroutine StartCoroutine(IEnumerator routine) {
      if (!gameObject.live) {
        Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
        return null;
      }
      var c = new Coroutine(this, routine);
      Engine.coroutines.Add(c);
      c.resume();
      return c;
    }

    public void StopCoroutine(Coroutine routine) => routine?.stop();
    public void StopAllCoroutines() {
      foreach (var c in Engine.coroutines.ToArray()) if (c.owner == this) c.stop();
    }
  }
}
