/*
 * Applies one of three sprite themes, chosen by index, to both of an obstacle's renderers.
 */
using UnityEngine;

namespace Code.Data {

    public class ObstacleTheme : MonoBehaviour {

        public SpriteRenderer renderer;
        public SpriteRenderer renderer2;

        public void setTheme(int i) {
            setTheme(renderer, i);
            setTheme(renderer2, i);
        }

        public Sprite a, b, c;

        public void setTheme(SpriteRenderer renderer, int i) {
            // Index 1 selects c and index 2 selects b. Any index other than 0, 1 or 2 leaves the
            // sprite unchanged.
            switch (i) {
                case 0:
                    renderer.sprite = a;
                    break;
                case 1:
                    renderer.sprite = c;
                    break;
                case 2:
                    renderer.sprite = b;
                    break;
            }
        }
    }
}
