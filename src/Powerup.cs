/*
 * Collectable whose vertical movement also traces two animation curves over a two-second cycle,
 * starting from a random point in that cycle.
 */
using com.beltelor.LORVARELLib.Data;
using UnityEngine;
using System;

public class Powerup : Collectable {
  public AnimationCurve verticalCurve, horizontalCurve;
  private float duration = 2f, animOffsetX = 2f, animOffsetY = 1.5f;
  private float progress;
  private Vector3 lastPos;
  private readonly System.Random rnd = new System.Random();

  public override void init(CollectableData collectableData, Act<CollectableData> act) {
    base.init(collectableData, act);
    // Random start from 0.00 to 0.99 in steps of 0.01.
    progress = (float) rnd.Next(0, 100) / 100;
    lastPos = Vector3.zero;
  }

  public override void moveVerticallyBy(float distance) {
    base.moveVerticallyBy(distance);
    if (progress < 1f) {
      progress += Time.deltaTime / duration;
      float x = horizontalCurve.Evaluate(progress) * animOffsetX;
      float y = verticalCurve.Evaluate(progress) * animOffsetY;
      Vector3 pos = new Vector3(x, y);
      // Adds only the change in curve offset since the last call, so the wobble does not
      // accumulate; lastPos (1,0) and pos (1.2,0) shift x by 0.2.
      transform.position = pos - lastPos + transform.position;
      lastPos = pos;
    } else {
      progress = 0f;
    }
  }
}
