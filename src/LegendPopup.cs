/*
 * A popup whose close action does nothing and whose tutorial button reports the press to the
 * caller, then disables the screen.
 */
using System;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using com.beltelor.LORVARELLib.Reactive;

public class LegendPopup : PopupBase {
  [SerializeField] Button tutoriaButton;

  public void init(Act<Unit> onTutorialPressed) {
    base.init(_ => { });
    tutoriaButton.onClick.AddListener(() => {
      onTutorialPressed(F.unit);
      disableScreen();
    });
  }
}
