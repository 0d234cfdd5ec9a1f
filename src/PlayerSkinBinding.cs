/*
 * Per-skin inspector data: two parts, separator, UI style, store product and unlock override.
 */
using UnityEngine;
using com.beltelor.LORVARELGame.Purchases;

public class PlayerSkinBinding : MonoBehaviour {
    public SkinPart leftPart;
    public SkinPart rightPart;
    public Sprite separator;
    public UIStyle uiStyle;
    public IAP purchaseData;
    public bool forceUnlocked;
}
