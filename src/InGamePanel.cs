/*
 * Shows the active power-up in the HUD: its icon on the front and back images, a description that
 * hides again after three seconds, a fill amount for the remaining time, and the score text.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;
using Coroutine = com.beltelor.LORVARELLib.Concurrent.Coroutine;

public class InGamePanel : MonoBehaviour {
  [SerializeField] Image powerupFront;
  [SerializeField] Image powerupBack;
  [SerializeField] Text powerupDescription;
  [SerializeField] Text scoreText;
  [SerializeField] RectTransform powerupTopPos;
  [SerializeField] RectTransform powerupBottomPos;
  public CanvasGroup canvasGroup;
  /// <summary>
  /// Holds the pending description-hide timer, so that a newer power-up can stop it.
  /// </summary>
  Option<Coroutine> hideDescriptionOpt = F.none<Coroutine>();

  public void applyPowerUp(PowerUpPrefab powerup) {
    powerupFront.sprite = powerup.sprite;
    powerupBack.sprite = powerup.sprite;
    powerupDescription.text = powerup.description;
    powerupDescription.gameObject.SetActive(true);
    // Only the latest power-up's timer hides the description.
    foreach (var c in hideDescriptionOpt) c.stop();
    hideDescriptionOpt = F.some(ASync.WithDelay(3f, () => powerupDescription.gameObject.SetActive(false)));
    // The camera-flip icon goes to the bottom slot and every other power-up to the top slot.
    if (powerup.data.type == PowerUpType.CAMERA_FLIP) enablePowerup(true, true);
    else enablePowerup(true, false);
  }

  public void setPowerUpProgress(float progress) {
    powerupFront.fillAmount = progress;
  }
  public void enablePowerup(bool doEnable, bool showBottom = false) {
    //Seperate powerups if they need to appear simultaniously, at the same coordinates
    powerupFront.transform.SetParent(showBottom ? powerupBottomPos : powerupTopPos, false);
    // Reparenting with worldPositionStays false keeps the old local values, so local scale and
    // position are reset after the move.
    powerupFront.transform.resetLocalScalePosition();
    powerupFront.gameObject.SetActive(doEnable);
  }

  public void setScore(int score) {
    scoreText.text = score.ToString();
  }
}
