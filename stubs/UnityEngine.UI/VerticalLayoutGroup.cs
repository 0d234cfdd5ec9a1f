// Stand-in for UnityEngine.UI.VerticalLayoutGroup: each frame, after the scripts' updates (where Unity
// rebuilds layouts), places the active children top-down from the container's origin, each by its
// LayoutElement.preferredHeight, with spacing between them; x is left as it is.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
  public class VerticalLayoutGroup : UIBehaviour {
    public float spacing;

    void LateUpdate() {
      var y = 0f;
      foreach (Transform child in transform) {
        if (!child.gameObject.activeSelf) continue;
        var e = child.GetComponent<LayoutElement>();
        var h = e != null && e.isActiveAndEnabled ? Mathf.Max(e.preferredHeight, 0) : 0;
        child.localPosition = new Vector3(child.localPosition.x, -y - h / 2, child.localPosition.z);
        y += h + spacing;
      }
    }
  }
}
