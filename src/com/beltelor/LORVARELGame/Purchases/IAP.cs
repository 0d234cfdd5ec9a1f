using System;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Purchases {
  /// <summary>A product on sale: its SKU in each store, its price and whether it can be bought again.</summary>
  [Serializable]
  public class IAP {
    public string androidSku, iosSku;
    public int priceEuroCents;
    public bool consumable;

    /// <summary>The App Store SKU on iOS, the Google Play one elsewhere (the editor too).</summary>
    public string skuForPlatform(RuntimePlatform platform) =>
      platform == RuntimePlatform.IPhonePlayer ? iosSku : androidSku;

    public string skuForCurrentPlatform => skuForPlatform(Application.platform);

    public PurchaseOrder toPurchaseOrder => new PurchaseOrder(skuForCurrentPlatform, consumable);
  }

  public struct PurchaseOrder {
    public readonly string sku;
    public readonly bool consumable;

    public PurchaseOrder(string sku, bool consumable) {
      this.sku = sku;
      this.consumable = consumable;
    }
  }
}
