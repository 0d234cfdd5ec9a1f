/*
 * Slides the camera along x toward a fixed offset on the side of the single pressed control, and
 * back to centre when both or neither are pressed or the player is dead.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

class CameraShifter : MonoBehaviour, IMB_Update {
  public float offset;
  public float speed;
  public PlayerState player;

  public void Update() {
    if (player.dead) {
      moveTowards(0);
    } else {
      var left = Code.Controls.left;
      var right = Code.Controls.right;
      if (left && !right) moveTowards(-offset);
      else if (!left &right) moveTowards(+offset);
      else moveTowards(0);
    }
  }

  private void moveTowards(float x) {
    // Mathf.MoveTowards limits each frame's step to speed × deltaTime, so with speed 4 at 0.02 s
    // per frame the camera moves at most 0.08 units.
    transform.setPosition(F.some(Mathf.MoveTowards(transform.position.x, x, speed * Time.deltaTime)));
  }
}
