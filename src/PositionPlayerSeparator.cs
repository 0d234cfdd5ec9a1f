/*
 * Keeps this object spanning the gap between two transforms: init records the starting gap and x
 * scale, then Update centers the object on the current gap and rescales it in proportion.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

public class PositionPlayerSeparator : MonoBehaviour, IMB_Update {
  Transform left, right;
  Fn<float, float> calcScale;

  public void init(Transform left, Transform right) {
    this.left = left;
    this.right = right;

    var left_x = left.transform.position.x;
    var right_x = right.transform.position.x;
    var width = right_x - left_x;
    var scale = transform.localScale.x;

    // Example: a starting gap of 4 with scale 2 gives a later 6-unit gap a scale of 6 * 2 / 4 = 3.
    calcScale = wantedWidth => wantedWidth * scale / width;
    enabled = true;
  }

  public void Update() {
    var left_x = left.transform.position.x;
    var right_x = right.transform.position.x;
    var width = right_x - left_x;

    transform.setPosition(x: F.some(left_x + (width / 2)));
    transform.setScale(x: F.some(calcScale(width)));
  }
}
