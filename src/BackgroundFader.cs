/*
 * Each frame, reapplies the spawner's theme on change and, under theme 0, fades in fadedIn as
 * obstacles spawn.
 */
using Code.Data;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

class BackgroundFader : MonoBehaviour {
  public SpriteRenderer fadedIn;
  public ObstacleTheme spriteTheme;
  public PlayerState state;
  public int fullSwitchOn;

  int prevTheme = -1;

  void Update() {
    var theme = state.spawner.theme;
    if (theme != prevTheme) {
      prevTheme = theme;
      spriteTheme.setTheme(theme);
      fadedIn.gameObject.SetActive(theme == 0);
    }
    if (theme == 0) {
      // The float cast avoids integer division, so 5 spawned of 10 gives alpha 0.5.
      fadedIn.color = fadedIn.color.withAlpha((float) state.spawner.obstaclesSpawned / fullSwitchOn);
    }
  }
}
