/*
 * Fade helpers for CanvasGroup that tween its alpha with Go. tweenOpacity activates the object and
 * sets the start alpha. It then tweens to the target and, when done, leaves the object active only
 * if the target is above zero. tweenHide and tweenShow fix the target at 0 and 1.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Tween;

namespace Code {
    public static class UIUtil {
        /// <summary>
        /// Will deactivate the game object when it is fully transparent!
        /// </summary>
        public static GoTween tweenHide(this CanvasGroup control, float tweenTime, float? startOpacity = null, GoEaseType ease = GoEaseType.Linear)
        {
            // With no start given, a hide continues from the current alpha.
            return control.tweenOpacity(tweenTime, startOpacity ?? control.alpha, targetOpacity: 0f, ease: ease);
        }

        /// <summary>
        /// Will activate the game object first!
        /// </summary>
        public static GoTween tweenShow(this CanvasGroup control, float tweenTime, float? startOpacity = null, GoEaseType ease = GoEaseType.Linear) {
            // With no start given, a show always fades in from fully transparent.
            return control.tweenOpacity(tweenTime, startOpacity ?? 0f, targetOpacity: 1f, ease: ease);
        }

        public static GoTween tweenOpacity(this CanvasGroup control, float tweenTime, float startOpacity, float targetOpacity, GoEaseType ease = GoEaseType.Linear) {
            control.gameObject.SetActive(true);
            control.alpha = startOpacity;

            // The tween drives a property named value on the object that TF.a builds from alpha's
            // getter and setter.
            return Go.to(TF.a(() => control.alpha, x => control.alpha = x),
                tweenTime,
                new GoTweenConfig()
                    .setEaseType(ease)
                    .floatProp("value", targetOpacity)
                    .onComplete(_ => control.gameObject.SetActive(targetOpacity > 0)));
        }
    }
}
