using UnityEngine;

namespace com.beltelor.LORVARELGame.Components {
  /// <summary>
  /// The overlay that blocks UI input, with its spinner. Its prefab is the resource
  /// "LORVARELGame BlockUI".
  /// </summary>
  public class LORVARELGameBlockUI : MonoBehaviour {
    public Transform spinner;
  }
}
