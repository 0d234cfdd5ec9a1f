// Stand-in for UnityEngine.Resources: assets the host registered with EngineHost.registerResource.
using System.Collections.Generic;

namespace UnityEngine {
  public static class Resources {
    internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

    /// <summary>For a component type, that component on the registered GameObject (a prefab root).</summary>
    public static T Load<T>(string path) where T : Object {
      if (!assets.TryGetValue(path, out var a)) return null;
      if (a is T t) return t;
      return a is GameObject go ? go.GetComponent<T>() : null;
    }
  }
}
