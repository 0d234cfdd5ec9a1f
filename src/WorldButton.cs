/*
 * Shows a world entry as either available or locked by toggling its two state objects; isLocked
 * reads back the locked object's own active flag.
 */
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class WorldButton : MonoBehaviour {
  public GameObject acive;
  public GameObject locked;
  public Text difficulty;
  public Text lockedLabel;
  public Button button;

  public void setLocked(bool isLocked) {
    acive.gameObject.SetActive(!isLocked);
    locked.gameObject.SetActive(isLocked);
  }

  public bool isLocked() {
    return locked.gameObject.activeSelf;
  }
}
