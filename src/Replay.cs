/*
 * Animates a clickable replay button. drop() snaps it to startScaleMultiplier times its resting
 * scale and tweens back, restarting an endless pulse if pulse is set. hide() pauses the pulse,
 * tweens down, then disables the renderers. Start must run first, since it captures the resting
 * scale and builds the shared tween setup.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Iter;
using com.beltelor.LORVARELLib.Tween;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Replay : MonoBehaviour {
  public float startScaleMultiplier;
  public float duration;
  public float pulseDelay;
  public float pulseDuration;
  public float pulseRelativeScale;
  public GoEaseType ease;

  Vector3 targetScale;
  TweenCfg<Vector3> tweenCfg;
  GoTweenConfig hideConfig;
  Renderer[] renderers;
  GoTweenFlow pulseFlow;

  void Start() {
    targetScale = transform.localScale;
    renderers = GetComponentsInChildren<Renderer>();
    tweenCfg = TweenCfg.a(
      TF.a<Vector3>(
        () => transform.localScale,
        scale => transform.localScale = scale
      ),
      new GoTweenConfig().setEaseType(ease).vector3Prop("value", targetScale, false).onComplete(
        _ => { if (pulse) pulseFlow.restart(true); }
      )
    );
    hideConfig = new GoTweenConfig().setEaseType(ease).vector3Prop("value", targetScale * startScaleMultiplier, false).onComplete(
      _ => {
        pulseFlow.pause();
        setRenderers(false);
      }
    );
    // Iterations of -1 loop forever, ping-ponging between the current scale and pulseRelativeScale
    // times the resting scale after pulseDelay.
    pulseFlow = new GoTweenFlow(
      new GoTweenCollectionConfig().setIterations(-1, GoLoopType.PingPong)
    );
    pulseFlow.insert(
      pulseDelay,
      new GoTween(
        tweenCfg.facade, pulseDuration, new GoTweenConfig()
        .setEaseType(GoEaseType.CubicInOut)
        .vector3Prop("value", targetScale * pulseRelativeScale, false)
      )
    );
  }

  public bool pulse { get; set; }

  void OnMouseDown() {
    // Wrapping the event in an option makes a click with no subscribers do nothing.
    var onClick = F.opt(this.onClick);
    onClick.each(handler => handler());
  }

  public void hide() {
    pulseFlow.pause();
    Go.to(tweenCfg.facade, duration, hideConfig);
  }

  public void hideInstant() {
    setRenderers(false);
  }

  public void drop() {
    pulseFlow.pause();
    setRenderers(true);
    transform.localScale = targetScale * startScaleMultiplier;
    Go.to(tweenCfg.facade, duration, tweenCfg.config);
  }

  public bool visible {
    // Reads only the first renderer's enabled flag and reports false when there are no renderers.
    get { return renderers.iter().current.map(_ => _.enabled).getOrElse(false); }
    // Setting false animates out instead of hiding instantly.
    set { if (value) drop(); else hide(); }
  }

  void setRenderers(bool enabled) {
    renderers.iter().each(_ => _.enabled = enabled);
  }

  public event Act onClick;
}
