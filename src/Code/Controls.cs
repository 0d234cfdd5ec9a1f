/*
 * Reads left and right steering from the keyboard (arrow keys or A/D) and from touches in the
 * lower three quarters of the screen, on the matching half. left and right swap the raw readings
 * while inverted is set.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.UI;

namespace Code {
    public static class Controls {
        public static bool inverted = false;

        /// <summary>
        /// Screen y grows upward, and the limit uses integer arithmetic. A height of 1000 gives
        /// 750, so only touches below y 750 count.
        /// </summary>
        static bool inLowerPart(float y) { return y < Screen.height * 3 / 4; }

        public static bool left { get { return inverted ? _right : _left; } }
        public static bool right { get { return inverted ? _left : _right; } }
        
        public static bool _left {
            get {
                if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) return true;
                var touchInArea = false;
                for (var i = 0; i < Input.touchCount; i++) {
                    var touch = Input.GetTouch(i);
                    // The comparisons are strict, so a touch exactly at x equal to Screen.width /
                    // 2 (integer-divided) counts for neither side.
                    if (touch.position.x < Screen.width / 2 && inLowerPart(touch.position.y)) {
                        touchInArea = true;
                        break;
                    }
                }
                return touchInArea;
            }
        }

        public static bool _right {
            get {
                if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) return true;
                var touchInArea = false;
                for (var i = 0; i < Input.touchCount; i++) {
                    var touch = Input.GetTouch(i);
                    if (touch.position.x > Screen.width / 2 && inLowerPart(touch.position.y)) {
                        touchInArea = true;
                        break;
                    }
                }
                return touchInArea;
            }
        }
    }
}
