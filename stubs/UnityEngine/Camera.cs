// Stand-in for UnityEngine.Camera: an orthographic camera mapping screen pixels to world units.
using System.Linq;

namespace UnityEngine {
  public sealed class Camera : Behaviour {
    /// <summary>Only the orthographic projection is modelled.</summary>
    public bool orthographic { get; set; } = true;
    /// <summary>Half the view height in world units.</summary>
    public float orthographicSize { get; set; } = 5;
    public float aspect => (float)Screen.width / Screen.height;

    /// <summary>The first enabled, active camera tagged "MainCamera".</summary>
    public static Camera main => Engine.live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

    /// <summary>p in pixels (origin bottom-left); p.z is the distance in front of the camera.</summary>
    public Vector3 ScreenToWorldPoint(Vector3 p) {
      var local = new Vector3(
        (p.x / Screen.width * 2 - 1) * orthographicSize * aspect, (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);
      return transform.position + transform.rotation * local;
    }

    public Vector3 WorldToScreenPoint(Vector3 w) {
      var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
      return new Vector3(
        (local.x / (orthographicSize * aspect) + 1) / 2 * Screen.width, (local.y / orthographicSize + 1) / 2 * Screen.height, local.z);
    }
  }
}
