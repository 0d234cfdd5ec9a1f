/*
 * Continue-or-quit popup with a countdown: show wires the buttons and starts the timer, and Update
 * drains it each frame, calling onNo when it runs out unless paused.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.UI;

public class ContinuePopup : MonoBehaviour, IMB_Update {
  [SerializeField] Button continueButton;
  [SerializeField] Button watchAdButton;
  [SerializeField] Text coinText;
  [SerializeField] Image timerImage;

  public CanvasGroup panel;

  public void show(int coinPrice, bool continueEnabled, bool incentivizedAvailable,
    Action onYes, Action onNo, Action onShowAdPressed
  ) {
    this.onYes = onYes;
    this.onNo = onNo;
    this.timerPaused = false;

    // Clearing listeners first keeps repeated show calls from stacking handlers.
    continueButton.onClick.RemoveAllListeners();
    continueButton.onClick.AddListener(() => {
      // poppedUp is the shared guard, so a press and a timeout cannot both fire for one showing.
      if (!poppedUp) return;
      poppedUp = false;
      this.onYes();
    });

    watchAdButton.gameObject.SetActive(incentivizedAvailable);
    watchAdButton.onClick.RemoveAllListeners();
    watchAdButton.onClick.AddListener(() => onShowAdPressed());

    continueButton.enabled = continueEnabled;
    
    coinText.text = continueEnabled ? $"{coinPrice}" : "Not enough coins";
    timeleft = decisionTime;
    poppedUp = true;
  }

  public float decisionTime = 4;
  Action onYes;
  Action onNo;
  float timeleft;
  bool poppedUp;
  public bool timerPaused;

  /// <summary>
  /// Restores the full countdown and unpauses, without touching poppedUp.
  /// </summary>
  public void resetTimer() {
    timeleft = decisionTime;
    timerPaused = false;
  }

  public void Update() {
    if (timerPaused) return;

    if (poppedUp) {
      timeleft -= Time.deltaTime;
      // Fill example: decisionTime 4 with 1 second left gives 0.25.
      timerImage.fillAmount = Mathf.InverseLerp(0, decisionTime, timeleft);

      if (timeleft < 0) {
        if (!poppedUp) return;
        poppedUp = false;
        onNo();
      }
    }
  }
}
