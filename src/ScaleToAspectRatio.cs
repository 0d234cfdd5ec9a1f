/*
 * Stretches this object's y scale once at start by the ratio of screen aspect to target aspect; a
 * 4:3 screen against a 16:9 target gives 0.75, so a y scale of 2 becomes 1.5.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

public class ScaleToAspectRatio : MonoBehaviour {
  public float targetRatioWidth;
  public float targetRatioHeight;

    internal void Start() {
        float targetRatio = targetRatioWidth/targetRatioHeight;
        float screenRatio = (float)Screen.width / Screen.height;

        float stretchRatio = screenRatio / targetRatio;

        transform.setScale(
            y:F.some(transform.localScale.y*stretchRatio)
        );
    }
}
