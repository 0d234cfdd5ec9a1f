/*
 * Turns pickups from the coin and power-up spawners into saved coins and a single active timed
 * power-up, and applies and undoes each power-up's effect on the player, music, spawner speed and
 * camera. init must run first. It passes manageCallback to both spawners, links obstacle hits to
 * shield removal and death to a full reset, and builds the two paused camera-rotation tweens.
 * Update counts the remaining duration down each frame, resets once it drops below zero, and feeds
 * the remaining fraction to the panel's progress bar.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Spine.Unity;
using UnityEngine;
using DG.Tweening;
using Dependencies;

public class CollectableManager : MonoBehaviour, IMB_Update {

  [SerializeField] private PlayerState player;
  public PowerUpSpawner powerUpSpawner;
  public CoinSpawner coinSpawner;

  /// <summary>
  /// At most one power-up is active; currentDuration is the seconds it has left.
  /// </summary>
  Option<PowerUpPrefab.PowerUpRuntimeData> currentPowerUp;
  float currentDuration;

  /// <summary>
  /// Auto-kill is off so the same tweens can be restarted on every flip.
  /// </summary>
  Tweener cameraFlipAnimationIn;
  Tweener cameraFlipAnimationOut;

  public void init(Transform playerPosition, RxRef<float> currentSpeed) {
    powerUpSpawner.init(manageCallback, player.mover.initializer.left.transform, player.mover.initializer.right.transform, currentSpeed);
    coinSpawner.init(manageCallback, player.mover.initializer.left.transform, player.mover.initializer.right.transform, currentSpeed);
    player.collidedWithObstacle.subscribe(_ => removeShield());
    player.died.subscribe(_ => {
      resetPowerUps(true);
    });
    cameraFlipAnimationIn = player.mainCamera.transform.DORotate(new Vector3(0, 0, 180), 0.5f).SetAutoKill(false).SetEase(Ease.InOutSine).Pause();
    cameraFlipAnimationOut = player.mainCamera.transform.DORotate(new Vector3(0, 0, 0), 0.5f).SetAutoKill(false).SetEase(Ease.InOutSine).Pause();
  }

  /// <summary>
  /// A coin adds to the saved total and returns. A power-up of the same type as the active one only
  /// refreshes its duration. Any other power-up first resets the current one, so its effect is
  /// undone before the new effect is applied.
  /// </summary>
  private void manageCallback(CollectableData data) {
    foreach (CoinPrefab coin in F.opt(data as CoinPrefab)) {
      addCoin(coin);
      player.playSound(player.coinSound, data.pickupSound);
      return;
    }

    foreach (PowerUpPrefab pow in F.opt(data as PowerUpPrefab)) {
      PowerUpPrefab.PowerUpRuntimeData powerup = pow.data.dataForDifficulty(player.difficulty);
      player.playSound(player.powerupSound, data.pickupSound);
      foreach (PowerUpPrefab.PowerUpRuntimeData curPu in currentPowerUp) {
        if (curPu.type != powerup.type) continue;
        currentDuration = powerup.duration;
        return;
      }
      resetPowerUps();
      player.inGamePanel.applyPowerUp(pow);
      activatePowerUp(powerup);
      break;
    }
  }

  public void activatePowerUp(PowerUpPrefab.PowerUpRuntimeData data) {
    if (Log.isDebug) Log.rdebug(string.Format("Powerup callback - {0}", data.type));
    currentPowerUp = F.some(data);
    currentDuration = data.duration;
    switch (data.type) {
      case PowerUpType.INVULNERABILITY: player.invulnerable = true; break;
      case PowerUpType.SHIELD: player.invulnerable = true; break;
      case PowerUpType.SLOWMOTION:
        player.spawner.speedMultiplier.value = 0.65f;
        player.music.DOPitch(0.95f, 1f);
        break;
      case PowerUpType.INVULNERABILITY_BLINKING:
        player.invulnerable = true;
        float dur = 0;
        var active = false;
        // Every 0.15 s the player parts toggle visibility, starting hidden. Once the accumulated
        // time reaches the duration they are shown again, and returning false ends the timer; a
        // duration of 1.5 gives about ten ticks.
        ASync.EveryXSeconds(0.15f, () => {
          dur += 0.15f;
          setPlayerActive(active);
          if (dur >= data.duration) {
            setPlayerActive(true);
            return false;
          }
          active = !active; return true;
        });
        break;
      case PowerUpType.COIN_MAGNET: player.coinMagnet.gameObject.SetActive(true); break;
      case PowerUpType.CAMERA_FLIP:
        invertCamera(true); break;
    }
  }

  /// <summary>
  /// Outside of death, the bodies are frozen and spawner speed is stopped during the flip, and the
  /// completion callback releases both 0.5 s after the rotation ends. After death the callback is
  /// empty and nothing is locked.
  /// </summary>
  private void invertCamera(bool doInvert, bool playerDied = false) {
    TweenCallback lockPositions = () => { };
    if (!playerDied) {
      player.mover.initializer.lockPlayerPos(true);
      player.spawner.stopSpeed.value = true;
      lockPositions = () => {
        ASync.WithDelay(0.5f, () => {
          player.mover.initializer.lockPlayerPos(false);
          player.spawner.stopSpeed.value = false;
        });
      };

    }
    if (doInvert) runFlipAnimation(cameraFlipAnimationIn, lockPositions);
    else runFlipAnimation(cameraFlipAnimationOut, lockPositions);
    // Controls invert at once, before the 0.5 s rotation finishes.
    Code.Controls.inverted = doInvert;
  }

  private void runFlipAnimation(Tweener animation, TweenCallback onComplete) {
    // OnComplete replaces any callback left from an earlier flip, so only the current lock state
    // is released.
    animation.Restart(true);
    animation.OnComplete(onComplete);
  }

  private void setPlayerActive(bool active) {
    player.mover.binding.leftPart.gameObject.SetActive(active);
    player.mover.binding.rightPart.gameObject.SetActive(active);
    player.mover.separator.gameObject.SetActive(active);
  }

  private void addCoin(CoinPrefab coin) {
    // A coin worth 5 adds 10 while the double-coins purchase is active.
    int val = DexLand.i.doubleCoinsPurchased.value ? coin.data.value * 2 : coin.data.value;
    DexLand.i.savedCoins.value += val;
  }

  /// <summary>
  /// Every effect is restored to its default whatever the active type is; only a camera flip needs
  /// the type check, so the camera can rotate back.
  /// </summary>
  private void resetPowerUps(bool afterDeath = false) {
    player.spawner.speedMultiplier.value = 1f;
    player.music.DOPitch(1f, 1f);

    player.inGamePanel.enablePowerup(false);
    player.invulnerable = false;
    player.shielded = false;
    player.coinMagnet.gameObject.SetActive(false);

    foreach (var pow in currentPowerUp) {
      if (pow.type == PowerUpType.CAMERA_FLIP) invertCamera(false, afterDeath);
    }
    currentPowerUp = F.none<PowerUpPrefab.PowerUpRuntimeData>();
  }

  /// <summary>
  /// A hit while shielded swaps the shield for blinking invulnerability; for any other active type
  /// the return leaves it untouched.
  /// </summary>
  private void removeShield() {
    foreach (var pow in currentPowerUp) {
      if (pow.type != PowerUpType.SHIELD) return;
      player.inGamePanel.enablePowerup(false);
      activatePowerUp(PowerUpPrefab.PowerUpRuntimeData.invulnerabilityBlinking);
    }
  }

  public void Update() {
    // The duration keeps falling while no power-up is active, and the isDefined check stops the
    // reset from running every frame.
    currentDuration -= Time.deltaTime;
    if (currentDuration < 0 && currentPowerUp.isDefined) {
      resetPowerUps();
    }
    foreach (var curPw in currentPowerUp) {//show powerup progress
      // InverseLerp gives the remaining fraction, so a 10 s power-up with 4 s left fills the bar
      // to 0.4.
      player.inGamePanel.setPowerUpProgress(Mathf.InverseLerp(0f, curPw.duration, currentDuration));
    }
  }

  public void disposeAll() {
    coinSpawner.disposeAll();
    powerUpSpawner.disposeAll();
  }
}
