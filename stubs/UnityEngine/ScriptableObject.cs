// Stand-in for UnityEngine.ScriptableObject: a data asset that is not attached to a GameObject.
using System;

namespace UnityEngine {
  public class ScriptableObject : Object {
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
  }
}
