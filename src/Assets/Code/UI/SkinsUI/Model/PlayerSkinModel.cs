/*
 * Keeps one model per skin prefab, holding the skin's display price and unlock state. The
 * constructor links a saved per-SKU purchase flag and, when billing is present, the store's
 * purchase and price streams to isUnlocked.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.UI.SkinsUI.Model
{
    public class PlayerSkinModel
    {
        public string priceString;
        public readonly IAP iapData;
        public readonly IPrefStoredPurchase purchaseInfo;
        readonly RxRef<bool> permanentlyUnlocked;

        public PlayerSkinBinding prefab;
        /// <summary>
        /// Shared by all callers, and nothing in this class removes entries, so each prefab's model
        /// and its subscriptions stay alive once built.
        /// </summary>
        public static readonly Dictionary<PlayerSkinBinding, PlayerSkinModel> cache =
          new Dictionary<PlayerSkinBinding, PlayerSkinModel>();

        public RxRef<bool> isUnlocked = new RxRef<bool>(false);

        /// <summary>
        /// Returns the cached model for prefab or builds one through the lambda; a cached model
        /// keeps the iabOpt it was first built with.
        /// </summary>
        public static PlayerSkinModel a(Option<ITLPSupportedIAB> iabOpt, PlayerSkinBinding prefab) 
          => cache.getOrUpdate(prefab, () => new PlayerSkinModel(iabOpt, prefab));

        PlayerSkinModel(Option<ITLPSupportedIAB> iabOpt, PlayerSkinBinding prefab)
        {
            this.prefab = prefab;
            // Saved flag keyed by the platform SKU, defaulting to forceUnlocked so that such skins
            // start out unlocked.
            permanentlyUnlocked = PrefVal.player.boolean(
              $"skin_purchased|{prefab.purchaseData.skuForCurrentPlatform}", prefab.forceUnlocked
            ).toRxRef();

            iapData = prefab.purchaseData;
            // Fallback price from euro cents, formatted with the current culture's currency
            // format: 499 becomes 4.99 before formatting.
            priceString = $"{(prefab.purchaseData.priceEuroCents/100d).ToString("C")}";

            foreach (var iab in iabOpt) {
                purchaseInfo = iab.getPurchase(prefab.purchaseData.skuForCurrentPlatform);
                purchaseInfo.details.subscribe(details => {
                    // Each store details value that is present replaces the fallback with the
                    // store's own price string.
                    foreach (var sku in details) {
                        priceString = sku.price;
                    }
                });

                purchaseInfo.purchased.subscribe(purchased => {
                    if (purchased) unlockTemporary();
                });
                
            }

            permanentlyUnlocked.subscribe(purchased => {
                if (purchased) unlockTemporary();
            });
        }

        /// <summary>
        /// Sets only the in-memory flag; unlockPermanently saves the pref instead, and its
        /// subscription then sets isUnlocked.
        /// </summary>
        public void unlockTemporary() => isUnlocked.value = true;
        public void unlockPermanently() => permanentlyUnlocked.value = true;
    }
}
