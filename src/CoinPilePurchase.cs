/*
 * Inspector-configured coin pack: coins granted, description, pile image and the IAP record that
 * BuyCoinsPanel reads price and SKU from.
 */
using com.beltelor.LORVARELGame.Purchases;
using UnityEngine;

public class CoinPilePurchase : MonoBehaviour {
  public int coinAmount;
  public string description;
  public Sprite pileImage;
  public IAP purchaseData;
}
