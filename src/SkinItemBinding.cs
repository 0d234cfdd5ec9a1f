/*
 * Holds one skin entry in a list: its skin binding, its model and its UI pieces. init turns off
 * both part trails; attachToParent moves the skin under skinParent and resets its local scale and
 * position.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.UI.SkinsUI.Model;

public class SkinItemBinding : MonoBehaviour {

  public Text lockedText;
  public Transform skinParent;

  public LayoutElement layoutElement;
  public Button button;

  public PlayerSkinBinding skin { get; set; }

  public PlayerSkinModel model { get; private set; }

  public void init(PlayerSkinBinding skin, PlayerSkinModel model) {
    this.skin = skin;
    this.model = model;
    skin.leftPart.trail.gameObject.SetActive(false);
    skin.rightPart.trail.gameObject.SetActive(false);
  }

  public void attachToParent() {
    skin.transform.SetParent(skinParent);
    skin.transform.resetLocalScalePosition();
  }
}
