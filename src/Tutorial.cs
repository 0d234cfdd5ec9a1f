/*
 * Runs a scripted tutorial as chained coroutines: startTutorial resets the hint panels and starts
 * part1, which greets the player and hands over to part2. part2 alternates narrator crossfades
 * with hold steps, and each hold step waits until the player keeps a given left/right input state
 * long enough. At the end it hides the panel, disables this component and tells PlayerState it is
 * done. Start must run before startTutorial, since it builds the narrator's opacity facade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Tween;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PlayerState))]
class Tutorial : MonoBehaviour, IMB_Start {

  public RectTransform tutorialPanel;
  public Text narrator;
  public CanvasGroup narratorGroup;
  public CanvasGroup leftShow, rightShow, bothShow, centerShow;

  public float textXFDuration, textXFPause;
  public float hintDimToOpacity, hintXFDuration;
  public float secondsUntilStayConfirmed;
  public float partOneShowSeconds;

  public GoEaseType textXFEase, hintXFEase;

  private PlayerState player;

  /// <summary>
  /// Wraps a group's alpha in a getter and setter pair for tweening; each call makes a new facade.
  /// </summary>
  TweenFacade<float> opacityTF(CanvasGroup control) =>
    TF.a(() => control.alpha, a => control.alpha = a);
  TweenFacade<float> textTF;

  public void Start() {
    player = GetComponent<PlayerState>();
    textTF = opacityTF(narratorGroup);
  }

  public void startTutorial() {
    narrator.text = "";
    tutorialPanel.gameObject.SetActive(true);
    bothShow.gameObject.SetActive(true);
    bothShow.alpha = 1;
    leftShow.gameObject.SetActive(false);
    rightShow.gameObject.SetActive(false);
    centerShow.gameObject.SetActive(false);
    StartCoroutine(part1());
  }

  IEnumerator crossfadeNarrator(
    string text, bool beforePause = true, bool afterPause = true
  ) {
    bool canGoOn = false;
    var chain = new GoTweenChain();
    // If text is visible, it fades out over half the duration, the text is swapped when that fade
    // ends, and an optional pause follows; otherwise the text is set at once and the alpha zeroed,
    // so the fade-in starts from invisible.
    if (narrator.text.Trim() != "") {
      chain.append(new GoTween(textTF, textXFDuration / 2, new GoTweenConfig()
        .setEaseType(textXFEase)
        .floatProp("value", 0f)
        .onComplete(_ => narrator.text = text))
      );
      if (beforePause) chain.appendDelay(textXFPause);
    }
    else {
      narrator.text = text;
      narratorGroup.alpha = 0;
    }
    chain.append(new GoTween(textTF, textXFDuration / 2, new GoTweenConfig()
      .setEaseType(textXFEase)
      .floatProp("value", 1f)
      .onComplete(_ => canGoOn = true))
    );
    chain.play();
    while (!canGoOn) yield return null;
    if (afterPause) yield return new WaitForSeconds(textXFPause);
  }

  IEnumerator part1() {
    // partOneShowSeconds is split into equal waits before and after the welcome text.
    yield return new WaitForSeconds(partOneShowSeconds / 2);

    yield return StartCoroutine(crossfadeNarrator("Welcome"));
    yield return new WaitForSeconds(partOneShowSeconds / 2);

    yield return StartCoroutine(part2());
  }

  IEnumerator holdPart(CanvasGroup control, Func<bool> isHolding) {
    var ctf = opacityTF(control);
    // Pulses between dim and full opacity in an endless ping-pong, started only once the initial
    // fade-in ends.
    var chain = new GoTweenChain(new GoTweenCollectionConfig().setIterations(-1, GoLoopType.PingPong));
    chain.append(new GoTween(ctf, hintXFDuration, new GoTweenConfig()
      .setEaseType(hintXFEase)
      .floatProp("value", hintDimToOpacity))
    );
    chain.append(new GoTween(ctf, hintXFDuration, new GoTweenConfig()
      .setEaseType(hintXFEase)
      .floatProp("value", 1))
    );

    bool canGoOn = false;
    control.gameObject.SetActive(true);
    control.alpha = 0;
    Go.to(ctf, hintXFDuration, new GoTweenConfig()
      .setEaseType(hintXFEase)
      .floatProp("value", 1)
      .onComplete(_ => {
        chain.play();
        canGoOn = true;
      })
    );
    while (!canGoOn) yield return null;

    float heldFor = 0;
    // Releasing resets the count, so the input must be held without a break; if 1.5 seconds are
    // needed, a release at 1.0 starts the count over.
    while (heldFor < secondsUntilStayConfirmed) {
      if (isHolding()) heldFor += Time.deltaTime;
      else heldFor = 0;
      yield return null;
    }
    
    canGoOn = false;
    // The pulse is destroyed so it stops setting alpha while the hint fades to 0.
    chain.destroy();
    Go.to(ctf, hintXFDuration, new GoTweenConfig()
      .setEaseType(hintXFEase)
      .floatProp("value", 0)
      .onComplete(_ => {
        control.gameObject.SetActive(false);
        canGoOn = true;
      })
    );
    while (!canGoOn) yield return null;
  }

  IEnumerator part2() {
    yield return StartCoroutine(crossfadeNarrator("Hold left\nto move left"));
    // Each one-sided predicate rejects the other direction, so pressing both buttons does not
    // count.
    yield return StartCoroutine(holdPart(
      leftShow, () => Code.Controls.left && !Code.Controls.right
    ));
    yield return StartCoroutine(crossfadeNarrator("Excellent!"));
    
    yield return StartCoroutine(crossfadeNarrator("Hold right\nto move right"));
    yield return StartCoroutine(holdPart(
      rightShow, () => (Code.Controls.right && !Code.Controls.left)
    ));
    yield return StartCoroutine(crossfadeNarrator("Fantastic!"));

    yield return StartCoroutine(crossfadeNarrator("Hold\nleft & right\nto split"));
    // Both side hints are shown at full opacity during the split step and stay active until the
    // tutorial panel is hidden.
    leftShow.gameObject.SetActive(true);
    rightShow.gameObject.SetActive(true);
    leftShow.alpha = rightShow.alpha = 1;
    yield return StartCoroutine(holdPart(
      bothShow, () => (Code.Controls.left && Code.Controls.right)
    ));
    yield return StartCoroutine(crossfadeNarrator("Nice one!"));

    yield return StartCoroutine(crossfadeNarrator("Release\nto re-center"));
    yield return StartCoroutine(holdPart(
      centerShow, () =>
      (!Code.Controls.left && !Code.Controls.right)
    ));
    yield return StartCoroutine(crossfadeNarrator("Great!"));

    yield return StartCoroutine(crossfadeNarrator("Avoid\nsharp objects!"));
    yield return StartCoroutine(crossfadeNarrator("Enjoy!"));
    // Empty text with no pauses fades the last message out before the panel is hidden.
    yield return StartCoroutine(crossfadeNarrator("", false, false));
    tutorialPanel.gameObject.SetActive(false);
    enabled = false;
    player.tutorialFinished();
  }
}
