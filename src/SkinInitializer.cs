/*
 * Attaches a skin's two visual parts to the player's left and right rigidbodies and can freeze
 * those bodies in place. init destroys the parts attached before, then reparents the new ones
 * while keeping the local offsets they had in the skin, so each part follows its body.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using Spine;
using Spine.Unity;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

[SelectionBase]
public class SkinInitializer : MonoBehaviour {

  public Rigidbody2D left;
  public Rigidbody2D right;
  public SpriteRenderer separator;

  public Transform leftSkin { get; private set;  }
  public Transform rightSkin { get; private set; }

  public void init(PlayerSkinBinding skin) {
    checkAndDestroy(leftSkin); checkAndDestroy(rightSkin);
    separator.sprite = skin.separator;
    leftSkin = skin.leftPart.transform;
    rightSkin = skin.rightPart.transform;
    // Captured before reparenting, because SetParent with true keeps world position and so changes
    // local values; they are restored afterwards.
    Vector3 leftLocalPos = leftSkin.localPosition;
    Vector3 rightLocalPos = rightSkin.localPosition;
    //Set sprite parents to dynamic body objects for proper lerping.
    leftSkin.SetParent(left.transform, true);
    rightSkin.SetParent(right.transform, true);

    //Reset positions to original pre-parented position
    leftSkin.localPosition = leftLocalPos;
    rightSkin.localPosition = rightLocalPos;
  }

  public void lockPlayerPos(bool doLock) {
    // Locking freezes both position axes and rotation. Unlocking leaves only rotation frozen, so
    // the bodies can move again.
    if (doLock) {
      left.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
      right.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
    } else {
      left.constraints = RigidbodyConstraints2D.FreezeRotation;
      right.constraints = RigidbodyConstraints2D.FreezeRotation;
    }
  }

  /// <summary>
  /// No skin is attached before the first init, so the null check skips destruction then.
  /// </summary>
  void checkAndDestroy(Transform skin) {
    if (skin != null) {
      Destroy(skin.gameObject);
    }
  }
}
