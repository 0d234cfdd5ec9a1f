/*
 * Holds screenshot settings: a busy flag, a starting number and a portrait toggle.
 */
using UnityEngine;

public class TakeScreenshot : MonoBehaviour {
  private bool takingScreenshot;
  private int startNumber = 1;
  public bool portrait = false;
}
