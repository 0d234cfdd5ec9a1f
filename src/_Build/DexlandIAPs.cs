using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Purchases;
using UnityEngine;

namespace _Build {
  /// <summary>
  /// Every product the game sells.
  /// </summary>
  public class DexlandIAPs : ScriptableObject {
    public IAP noAds, coinDoubler;
    public CoinPilePurchase[] coins;
    public PlayerSkinBinding[] skins;

    /// <summary>No ads, the coin doubler, the coin packs and the skins.</summary>
    public IEnumerable<IAP> allPurchases =>
      new[] { noAds, coinDoubler }
        .Concat(coins.Select(c => c.purchaseData))
        .Concat(skins.Select(s => s.purchaseData));

    /// <summary>The SKUs of allPurchases on this platform.</summary>
    public ImmutableArray<string> skus =>
      allPurchases.Select(p => p.skuForCurrentPlatform).ToImmutableArray();
  }
}
