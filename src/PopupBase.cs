/*
 * Popup whose close button hides its game object once Start runs; subclasses call init so the
 * button also invokes their callback with unit.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

public class PopupBase : MonoBehaviour, IMB_Start {
  public Button closeButton;
  
  public void Start() {
    closeButton.onClick.AddListener(disableScreen);
  }

  protected void init(Act<Unit> onClose) {
    closeButton.onClick.AddListener(() => onClose(F.unit));
  }

  protected void disableScreen() {
    gameObject.SetActive(false);
  }
}
