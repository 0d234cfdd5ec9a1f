/*
 * Sets up Vungle on Android and iOS, where one SDK plays both interstitial and incentivized ads.
 * The static constructor creates two pieces of state shared by all the lambdas. One is a reactive
 * flag that is true while a video plays. The other is an optional promise for the incentivized
 * video in progress. Setup initializes the SDK, attaches optional logging, adds console actions
 * and ties the flag to the started and viewed events. The incentivized builder tracks cached-ad
 * availability and completes the pending promise when a video is viewed.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.Configuration;
using UnityEngine;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using Unit=com.beltelor.LORVARELLib.Functional.Unit;

namespace com.beltelor.LORVARELGame.AdNetworks {
    class VungleAdNet : AdNetworkProviderHelpers {
        const AdNetwork NETWORK = AdNetwork.Vungle;

        public static readonly AdNetworkProvider.IFactory factory;

        static VungleAdNet() {
            // Cannot ever be null. Only the reference changes.
            var videoInterstitialPlaying = RxRef.a(false);
            // The show call reassigns this and the viewed handler clears it, so at most one
            // pending promise is held.
            var videoWatched = F.none<Promise<bool>>();
            
            factory = new AdNetworkProvider.Factory<Unit>(
                NETWORK, new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer },
                initData => {
                    var cfg = initData.cfg;
                    Vungle.init(cfg.vungle.appId, cfg.vungle.appId);
                    // The setting is read once at setup, so changing it later neither adds nor
                    // removes these handlers.
                    if (LORVARELGame.adNetworkLogging.value) {
                        Vungle.onAdStartedEvent += logger0(NETWORK, "onAdStartedEvent");
                        Vungle.onAdEndedEvent += logger0(NETWORK, "onAdEndedEvent");
                        Vungle.onAdViewedEvent +=
                            (timeWatched, totalDuration) => log(
                                NETWORK, "onAdViewedEvent",
                                $"[watched:{timeWatched}] [total duration:{totalDuration}]"
                            );
                    }
                    
                    DConsole.instance.onShow += dc => {
                        var registrar = dc.registrarFor(NETWORK.ToString());
                        registrar.register("Ad Available?", Vungle.isAdvertAvailable);
                        registrar.register("Show Interstitial", () => Vungle.playAd(false, ""));
                        registrar.register("Show Incentivized", () => Vungle.playAd(true, ""));
                    };
                    
                    // vungle callbacks
                    Vungle.onAdStartedEvent += () => videoInterstitialPlaying.value = true;
                    // The viewed event ends playback, so the flag returns to false, whatever the
                    // watched time.
                    Vungle.onAdViewedEvent += (p1, p2) => videoInterstitialPlaying.value = false;

                    // The same playing flag is passed for both signal arguments.
                    return createData(
                        F.unit, new AdNetworkSignals(
                            videoInterstitialPlaying, videoInterstitialPlaying
                        )
                    );
                },
                banner: null,
                interstitial: data => new InterstitialFns(
                    NETWORK,
                    () => {},
                    () => {
                        if (Vungle.isAdvertAvailable()) {
                            Vungle.playAd(false, "");
                            return Future.successful(true);
                        }
                        else return Future.successful(false);
                    }
                ),
                incentivized: data => {
                    // Starts false and turns true on the cached-ad event. Each show sets it back
                    // to false.
                    var hasAd = RxRef.a(false);

                    // vungle callbacks
                    Vungle.onCachedAdAvailableEvent += () => hasAd.value = true;
                    // Completes the pending promise with true whatever the watched time. Clearing
                    // it afterwards means a later viewed event finds nothing to complete.
                    Vungle.onAdViewedEvent += (_, __) => {
                        // Called on video end
                        foreach (var f in videoWatched) f.complete(true);
                        videoWatched = F.none<Promise<bool>>();
                    };

                    return new IncentivizedFns(
                        AdNetwork.Vungle, hasAd,
                        () => Future<bool>.async(p => {
                            // The flag and promise are set before playAd, so the viewed event
                            // raised by this play finds the promise.
                            videoInterstitialPlaying.value = true;
                            videoWatched = F.some(p);
                            hasAd.value = false;
                            Vungle.playAd(true, "");
                        })
                    );
                },
                offerwall: null
            );
        }
    }
}
