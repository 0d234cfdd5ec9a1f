/*
 * Shows purchasable player skins in a vertical scroll view, scales each entry by its distance from
 * the view's middle, and treats the largest entry as the current selection. init must run before
 * anything else. It wires the cancel and purchase-popup callbacks, then waits for billing support
 * to be known. After that it builds one list item per skin, caches the scroll geometry and
 * rescales on every scroll change. Each change of selection moves that skin to selectedParent,
 * lights its glows, refreshes the button text and restarts a delayed callback. Pressing select
 * reports an unlocked skin through onChosen, or swaps to the purchase popup.
 */
using System;
using System.Collections.Generic;
using Code.Data;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.UI.SkinsUI.Model;
using Coroutine = com.beltelor.LORVARELLib.Concurrent.Coroutine;

namespace Assets.Code.Screens {
    public class SkinSelectScreen : PopupBase, IMB_Start {
        public ScrollRect scrollView;

        private readonly List<SkinItemBinding> itemsList = new List<SkinItemBinding>();

        private RectTransform scrollTransform;

        public SkinItemBinding listItemPrefab;

        public GameObject container;
        public Text selectButtonText;
        public Button selectButton;
        public Button selectSkin;


        public Transform top;
        public Transform bottom;
        public Transform selectedParent;
        
        public AnimationCurve curve;

        private Vector3 scrollMid;

        private float halfScrollHeight;

        // -1 until the first selection is shown.
        private int selectedID = -1;

        float selectedElmMultiplier = 1.5f; // 150.0% of default element size (2f then would be actually double, 200.0%)

        public void Start() {
            ASync.NextFrame(scaleListItems);
        }

        private float defaultElementHeight;
        float scrollDelay = 1f; // seconds
        /// <summary>
        /// The pending delayed-scroll coroutine. It is stopped on cancel and on choosing a skin,
        /// and replaced on every new selection, so onDelayedScroll fires only for a selection that
        /// stayed put for scrollDelay seconds.
        /// </summary>
        Option<Coroutine> scrollDelayerOpt = F.none<Coroutine>();
        private Act<PlayerSkinBinding> _onDelayedScroll;
        private Act<PlayerSkinBinding> _onChosen;
        private IAPInitializer _iap;

        public void init(Act<PlayerSkinBinding> onChosen, Act<PlayerSkinBinding> onDelayedScroll,
        Act<Unit> onCanceled, IAPInitializer iap) {
            // The cancel callback also stops the pending delay, so onDelayedScroll is not raised
            // once the popup is canceled.
            init(_ => {
                onCanceled(F.unit);
                foreach (var c in scrollDelayerOpt) c.stop();
            });
            _iap = iap;
            _onDelayedScroll = onDelayedScroll;
            _onChosen = onChosen;
            // Both callbacks swap back from the purchase popup to this screen. The first also
            // refreshes the button text, since the selected skin's unlocked state may have
            // changed.
            purchasePopup.init(_ => {
                updateButtonText(itemsList[selectedID]);
                gameObject.SetActive(true);
                purchasePopup.gameObject.SetActive(false);
            }, () => {
                gameObject.SetActive(true);
                purchasePopup.gameObject.SetActive(false);
            });
            // All setup below waits for billingSupported to complete. Its Option result is
            // captured by both button listeners and by every skin model.
            _iap.tlpGame.iab.billingSupported
                .onComplete(iabSupported => {
                    selectButton.onClick.AddListener(() => onSkinClick(iabSupported));
                    selectSkin.onClick.AddListener(() => onSkinClick(iabSupported));
                    foreach (var skin in _iap.iaps.skins) {
                        var listItem = Instantiate(listItemPrefab);
                        // Each skin is instantiated as a copy for its list item, placed under
                        // skinParent with unit scale and moved onto the UI layer.
                        var newSkin = Instantiate(skin);
                        var model = PlayerSkinModel.a(iabSupported, newSkin);
                        listItem.init(newSkin, model);

                        newSkin.transform.SetParent(listItem.skinParent);
                        newSkin.transform.localScale = Vector3.one;
                        newSkin.gameObject.setLayerRecursively((int) SRLayers.UI);

                        listItem.transform.SetParent(container.transform, false);
                        itemsList.Add(listItem);

                    }
                    // Uses the first item's preferred height as the default, so at least one skin
                    // is required here.
                    defaultElementHeight = itemsList[0].layoutElement.preferredHeight;
                    scrollTransform = scrollView.GetComponent<RectTransform>();
                    // For example, top y 10 and bottom y 2 give halfScrollHeight 4 and a scrollMid
                    // y of 6.
                    halfScrollHeight = (top.position.y - bottom.position.y) / 2;
                    scrollMid = new Vector3(bottom.position.x, halfScrollHeight + bottom.position.y);
                    scaleListItems();
                    scrollView.onValueChanged.AddListener(_ => scaleListItems());

                });

        }
        
        /// <summary>
        /// Assumes a selection exists, since selectedID must be a valid index. If the skin has no
        /// cached model, the click does nothing.
        /// </summary>
        public void onSkinClick(Option<ITLPSupportedIAB> iabSupported) {
            var selectedItem = this.itemsList[selectedID];
            // iab
            foreach (var m in PlayerSkinModel.cache.get(selectedItem.skin)) {

                var isUnlocked = m.isUnlocked.value;

                if (isUnlocked) {
                    foreach (var c in scrollDelayerOpt) c.stop();
                    _onChosen(itemsList[selectedID].skin);
                }
                else  {
                    gameObject.SetActive(false);
                    purchasePopup.gameObject.SetActive(true);
                    purchasePopup.show(selectedItem.skin, iabSupported);
                }
            }
        }
        /// <summary>
        /// For each item, d is 0 at scrollMid and 1 at the top or bottom marker. The curve maps d
        /// to a factor, and the item's scale is lerped from zero to one by that factor, clamped to
        /// 0..1. With mid 6 and half 4, an item at y 8 gets d 0.5 and uniform scale curve(0.5). The
        /// strict greater-than means ties go to the earlier item, and items scaled to zero never
        /// win.
        /// </summary>
        private void scaleListItems() {
            float highestMag = 0;
            int highestMagID = -1;
            for (var i = 0; i < itemsList.Count; i++) {
                var e = itemsList[i];
                var bounds = e.transform.position.y;

                float d = Mathf.Abs(bounds - scrollMid.y) / halfScrollHeight; //1 is the end of scroll height, 0 is the mid
                var newScale = Vector3.Lerp(Vector3.zero, Vector3.one, curve.Evaluate(d));
                e.transform.localScale = newScale;
                float scaleMagnitude = newScale.magnitude;
                if (scaleMagnitude > highestMag) {
                    highestMag = scaleMagnitude;
                    highestMagID = i;
                }
            }
            // Returns when no item has a positive scale or the winner is already selected, so
            // reparenting and the delay restart happen only on a real change.
            if (highestMagID < 0 || highestMagID == selectedID) return;

            // The previous selection gets attachToParent and its default height back before the
            // new one is shown.
            if (selectedID >= 0) {
                var selectedItem = itemsList[selectedID];
                selectedItem.attachToParent();

                selectedItem.layoutElement.preferredHeight = defaultElementHeight;
            }

            selectedID = highestMagID;
            showSelected(selectedID);
        }

        /// <summary>
        /// Shows the item, with given ID, on the top/middle
        /// </summary>
        private void showSelected(int id) {
            // The layout height grows by selectedElmMultiplier, so a default of 100 becomes 150.
            // The skin instance is then moved under selectedParent with its local transform reset.
            disableAllGlows();
            var selected = itemsList[id];
            selected.layoutElement.preferredHeight = defaultElementHeight * selectedElmMultiplier;

            enableGlows(true, selected.skin);
            selected.skin.transform.SetParent(selectedParent);
            selected.skin.transform.resetLocalScalePosition();
            updateButtonText(selected);

            // Stopping the old delay before starting a new one means only the latest selection can
            // trigger onDelayedScroll.
            foreach (var c in scrollDelayerOpt) c.stop();
            scrollDelayerOpt = F.some(ASync.WithDelay(scrollDelay, () => _onDelayedScroll(selected.skin)));
        }

        /// <summary>
        /// Sets the select button text depending on whether the skin is unlocked
        /// </summary>
        private void updateButtonText(SkinItemBinding selected) {
            // If the skin has no cached model, the text is left as it was.
            foreach (var m in PlayerSkinModel.cache.get(selected.skin)) {
                selectButtonText.text = m.isUnlocked.value ? "OK" : "Unlock";
            }
        }

        private void disableAllGlows() {
            foreach (var id in itemsList) {
                enableGlows(false, id.skin);
            }
        }

        /// <summary>
        /// Linear search for the first skin whose androidSku matches. It returns the entry from
        /// _iap.iaps.skins, not the copy instantiated into the list.
        /// </summary>
        public Option<PlayerSkinBinding> lastPlayedBySku(string sku) {
            foreach (var skin in _iap.iaps.skins) {
                if (skin.purchaseData.androidSku == sku) return F.some(skin);
            }
            return F.none<PlayerSkinBinding>();
        }

        public void enableGlows(bool doEnable, PlayerSkinBinding skin) {
            skin.leftPart.glow.gameObject.SetActive(doEnable);
            skin.rightPart.glow.gameObject.SetActive(doEnable);
        }

        [SerializeField] SkinPurchasePopup purchasePopup;
    }
}
