/*
 * Coin collectable that a coin magnet can pull toward the player. When it enters a trigger on the
 * CoinMagnet layer it locks onto whichever of the two player positions is nearer, and every later
 * vertical move also steps it toward that target at a speed scaled from the shared player speed.
 */
using System;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

public class Coin : Collectable {
  RxRef<float> _currentPlayerSpeed = new RxRef<float>(0f);
  Transform _leftPlayerPos;
  Transform _rightPlayerPos;

  Transform magnetTargetPos;

  bool activatedByMagnet = false;

  const float magnetSpeedMultiplier = 1.2f;
  const float upwardMagnetSpeedMultiplier = 2.4f;

  public void init(
    CollectableData collectable, Act<CollectableData> callback,
    Transform leftPlayerPos, Transform rightPlayerPos, RxRef<float> currentPlayerSpeed
  ) {
    base.init(collectable, callback);

    this._leftPlayerPos = leftPlayerPos;
    this._rightPlayerPos = rightPlayerPos;
    // Cleared here so a coin that is initialised again starts without magnet pull.
    this.activatedByMagnet = false;
    _currentPlayerSpeed = currentPlayerSpeed;
  }

  public override void OnTriggerEnter2D(Collider2D collision) {
    base.OnTriggerEnter2D(collision);

    if(collision.gameObject.layer == SRLayers.CoinMagnet.index) {
      magnetTargetPos = (transform.position - _leftPlayerPos.position).magnitude
          < (transform.position - _rightPlayerPos.position).magnitude ? _leftPlayerPos : _rightPlayerPos;
      activatedByMagnet = true;
    }
  }

  public override void moveVerticallyBy(float distance) {
    base.moveVerticallyBy(distance);

    if (activatedByMagnet) {
      var speedMod = magnetTargetPos.position.y > transform.position.y ? upwardMagnetSpeedMultiplier : magnetSpeedMultiplier;
      // Example: player speed 5 with the target above gives 5 × 2.4 = 12 units per second, and
      // MoveTowards stops at the target instead of overshooting.
      transform.position = Vector3.MoveTowards(transform.position, magnetTargetPos.position, _currentPlayerSpeed.value * speedMod * Time.deltaTime);
    }
  }
}
