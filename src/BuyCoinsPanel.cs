/*
 * Builds a coin shop popup once the store reports whether billing is supported: one list row per
 * configured coin pack plus a coin doubler button. Each row first shows a price computed from euro
 * cents, then the store's own price string if SKU details arrive. Buy buttons start a purchase and
 * pass the pack's coin amount to the caller's callback only when the result is true. onListLoaded
 * completes with the created rows, and a purchased doubler sets a global flag and hides its
 * button's parent.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;
using UnityEngine.UI;
using Dependencies;

public class BuyCoinsPanel : PopupBase {
  [SerializeField] CoinPileListItemBinding pilePrefab;
  [SerializeField] Transform layoutParent;
  [SerializeField] Button coinDoublerButton;
  [SerializeField] Text coinDoublerText;

  /// <summary>
  /// Write side of onListLoaded; the private constructor links the two, and only init completes it.
  /// </summary>
  readonly Promise<List<CoinPileListItemBinding>> _onListLoaded;
  [NonSerialized] public Future<List<CoinPileListItemBinding>> onListLoaded;
  
  [NonSerialized] readonly List<CoinPileListItemBinding> pileItems
    = new List<CoinPileListItemBinding>();

  BuyCoinsPanel() {
    this.onListLoaded = Future<List<CoinPileListItemBinding>>.async(out _onListLoaded);
  }

  public void init(
    IAPInitializer iap, Action<int> coinsBought
  ) {
    init(_ => {});

    iap.tlpGame.iab.billingSupported.onComplete(iabSupported => {
      foreach (var purchase in iap.iaps.coins) {
        var pileItem = Instantiate(pilePrefab);
        pileItem.transform.localScale = Vector3.one;
        pileItem.transform.SetParent(layoutParent, false);
        // Fallback price: 199 cents becomes 1.99, formatted as currency of the current culture.
        pileItem.buttonText.text = $"{purchase.purchaseData.priceEuroCents / 100.0:C}";
        pileItem.coinPile.sprite = purchase.pileImage;
        pileItem.description.text = purchase.description;
        pileItem.cointAmount.text = purchase.coinAmount.ToString();

        // iabSupported is enumerated like an optional value; without billing support these loops
        // run zero times, so the fallback price stays and buy buttons do nothing.
        foreach (var iab in iabSupported) {
          var sku = iab.getPurchase(purchase.purchaseData.skuForCurrentPlatform);
          sku.details.subscribe(details => {
            foreach (var sku_ in details) {
              pileItem.buttonText.text = sku_.price;
            }
          });
        }
        
        pileItem.buyButton.onClick.AddListener(() => {
          foreach (var iab in iabSupported) {
            var billingResult = IAPInitializer.purchaseItem(iab, purchase.purchaseData.toPurchaseOrder);
            billingResult.onComplete(purchased => {
              if (purchased) coinsBought(purchase.coinAmount);
            });
          }
        });
        
        pileItems.Add(pileItem);
      }

      _onListLoaded.complete(pileItems);

      coinDoublerText.text = $"{iap.iaps.coinDoubler.priceEuroCents / 100.0:C}";

      foreach (var iab in iabSupported) {
        var sku = iab.getPurchase(iap.iaps.coinDoubler.skuForCurrentPlatform);

        sku.details.subscribe(detailsOpt => {
          foreach (var details in detailsOpt) {
            coinDoublerText.text = details.price;
          }
        });

        sku.purchased.subscribe(purchased => {
          if (!purchased) return;
          DexLand.i.doubleCoinsPurchased.value = true;
          coinDoublerButton.transform.parent.gameObject.SetActive(false);
        });
      }

      coinDoublerButton.onClick.AddListener(() => {
        foreach (var iab in iabSupported) {
          IAPInitializer.purchaseItem(iab, iap.iaps.coinDoubler.toPurchaseOrder);
        }
      });
    });
  }
}
