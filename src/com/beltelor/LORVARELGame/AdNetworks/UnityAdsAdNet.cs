/*
 * Wires Unity Ads on Android and iOS into the ad provider factory. Setup initializes the SDK with
 * the game id, adds debug-console actions for both zones and passes the Unity Ads section on as
 * factory data. The interstitial and incentivized builders then receive that section as cfg.
 * Interstitials show the regular zone only when it is ready. Incentivized ads poll readiness of
 * their own zone and complete a future with whether the video ran to the end.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.Configuration;
using UnityEngine;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using UnityEngine.Advertisements;

namespace com.beltelor.LORVARELGame.AdNetworks {
    class UnityAdsAdNet : AdNetworkProviderHelpers {
        const AdNetwork NETWORK = AdNetwork.UnityAds;

        /// <summary>
        /// Shared by the interstitial path and the console action. Its callback only logs the
        /// result.
        /// </summary>
        static readonly ShowOptions interstitialShowOptions = new ShowOptions {
            resultCallback = result => log(NETWORK, "Interstitial Result", result)
        };

        public static readonly AdNetworkProvider.IFactory factory =
            new AdNetworkProvider.Factory<UnityAdsCfg>(
                NETWORK, new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer },
                initData => {
                    var cfg = initData.cfg; var unityAdsCfg = cfg.unityAds;
                    // The second argument is the test-mode flag, passed as false.
                    Advertisement.Initialize(unityAdsCfg.gameId, false);
                    
                    // The handler runs on every console show, so these registrations repeat each
                    // time the console opens.
                    DConsole.instance.onShow += dc => {
                        var registrar = dc.registrarFor(NETWORK.ToString());
                        registrar.register(
                            "Interstitial Ready?",
                            () => Advertisement.IsReady(unityAdsCfg.zoneId)
                        );
                        registrar.register(
                            "Show Interstitial",
                            () => Advertisement.Show(unityAdsCfg.zoneId, interstitialShowOptions)
                        );
                        registrar.register(
                            "Incentivized Ready?",
                            () => Advertisement.IsReady(unityAdsCfg.incZoneId)
                        );
                        registrar.register(
                            "Show Incentivized", () => Advertisement.Show(
                                unityAdsCfg.incZoneId, new ShowOptions {
                                    resultCallback = result => log(
                                        NETWORK, "Incentivized result", result
                                    )
                                }
                            )
                        );
                    };
                    
                    return createData(unityAdsCfg);
                },

                banner: null,
                interstitial: cfg => new InterstitialFns(
                    NETWORK,
                    () => {},
                    () => {
                        // Returns false without showing when the zone is not ready. True means a
                        // show was requested, not that the ad finished.
                        if (Advertisement.IsReady(cfg.zoneId)) {
                            Advertisement.Show(cfg.zoneId, interstitialShowOptions);
                            return Future.successful(true);
                        }
                        else return Future.successful(false);
                    }
                ),
                incentivized: cfg => {
                    // Only the first element of intervalChecker's result is kept. It becomes the
                    // readiness value given to IncentivizedFns.
                    var readyVal = intervalChecker(() => Advertisement.IsReady(cfg.incZoneId), 1f, 2f, 60f)._1;
                    return new IncentivizedFns(
                        NETWORK,
                        readyVal,
                        () => Future<bool>.async(p => {
                            // The future completes only from the SDK's result callback, so it
                            // stays pending until the show ends.
                            Advertisement.Show(cfg.incZoneId, new ShowOptions {
                                resultCallback = result => {
                                    log(NETWORK, "Incentivized result", result);
                                    // Only Finished counts as watched; Skipped or Failed complete
                                    // the promise with false.
                                    p.complete(result == ShowResult.Finished);
                                }
                            });
                        })
                    );
                },
                offerwall: null
            );
    }
}
