/*
 * Offers a skin for purchase with saved coins or a store purchase. Call init before show, because
 * both purchase paths call the bought-callback it stores. Each show call clears the old button
 * listeners and preview, places a copy of the skin under the container, fills both price labels
 * and rebinds the buttons. The coin path first asks for confirmation. The cash path reports a
 * purchase only after the store reports success.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Code;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using Dependencies;
using Assets.Code.UI.SkinsUI.Model;

namespace Assets.Code.Screens {
  public class SkinPurchasePopup : PopupBase {
    [SerializeField] Transform container;
      [SerializeField] Button coinsButton;
      [SerializeField] Button cashButton;
      [SerializeField] PopupPanel confirmPopup;
      [SerializeField] Text coinsText;
      [SerializeField] Text cashText;
      /// <summary>
      /// Duration passed to every show and hide tween of the confirmation panel.
      /// </summary>
      float tweenDuration = 0.2f;
      
      void hideConfirmPopup() {
          global::Code.UIUtil.tweenHide(confirmPopup.panel, tweenDuration);
      }
      
      PlayerSkinBinding shownSkin;
      Act<PlayerSkinBinding> _onSkinBought;

      public void init(Act<PlayerSkinBinding> onSkinBought, Action onClose) {
          init(unit => onClose());
          _onSkinBought = onSkinBought;
      }

      public void show(
          PlayerSkinBinding skin, Option<ITLPSupportedIAB> iabSupported
      ) {
          // clear
          cashButton.onClick.RemoveAllListeners();
          coinsButton.onClick.RemoveAllListeners();

          if(shownSkin != null)
              Destroy(shownSkin.gameObject);

          // setup
          var modelOpt = PlayerSkinModel.cache.get(skin);
          // If the skin has no cached model, the cash label keeps its previous text.
          foreach (var model in modelOpt) {
              cashText.text = model.priceString;
          }

          coinsText.text = DexLand.i.skinCoinPrice.value.ToString();

          shownSkin = UnityEngine.Object.Instantiate(skin);
          
          // Passing false keeps the copy's local placement relative to the container instead of
          // its world placement.
          shownSkin.transform.SetParent(container, false);

          coinsButton.interactable = DexLand.i.savedCoins.value >= DexLand.i.skinCoinPrice.value;
          coinsButton.onClick.AddListener(() => {
              // Checked again on click, because interactable was set only once, when show ran.
              if (DexLand.i.savedCoins.value >= DexLand.i.skinCoinPrice.value) {
                  confirmPopup.setup(
                      "Are you sure?", "Yes", "No",
                      () => {
                          // The old price is deducted before bumpSkinCoinPrice runs. For example,
                          // 500 coins at price 300 leave 200.
                          DexLand.i.savedCoins.value -= DexLand.i.skinCoinPrice.value;
                          DexLand.i.bumpSkinCoinPrice();

                          foreach (var skinModel in modelOpt)
                              skinModel.unlockPermanently();

                          global::Code.UIUtil.tweenHide(confirmPopup.panel, tweenDuration);

                          _onSkinBought(skin);
                      },
                      hideConfirmPopup
                  );
                  global::Code.UIUtil.tweenShow(confirmPopup.panel, tweenDuration);
              }
          });

          iabSupported.voidFold(
              () => cashButton.interactable = false,
              supported => {
                  cashButton.interactable = true;
                  cashButton.onClick.AddListener(() => {
                      var purchased = IAPInitializer.purchaseItem(
                          supported, skin.purchaseData.toPurchaseOrder
                      );
                      purchased.onComplete(purchased1 => {
                          if (purchased1) {
                              _onSkinBought(skin);
                          }
                      });
                  });
              }
          );
      }
  }
}
