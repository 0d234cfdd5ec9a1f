/*
 * Registers Supersonic rewarded video for Android and exposes it to the ad system as an
 * interstitial. Setup starts the shared agent and wraps the Supersonic config as the factory data.
 * Building the interstitial initializes rewarded video with the app key. Each show request plays a
 * video only when the agent reports one available.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.Configuration;
using UnityEngine;
using Supersonic;
using Unit = com.beltelor.LORVARELLib.Functional.Unit;

namespace com.beltelor.LORVARELGame.AdNetworks {
    class SupersonicVideoAdNet : AdNetworkProviderHelpers {
        const AdNetwork NETWORK = AdNetwork.SupersonicVideo;

        public static readonly AdNetworkProvider.IFactory factory =
            new AdNetworkProvider.Factory<SupersonicFactoryData>(
                NETWORK, new[] { RuntimePlatform.Android },
                initData => {
                    var cfg = initData.cfg;
                    // The result of getM is discarded; only the call itself is kept.
                    SupersonicAdNetHelpers.startAgent.getM();
                    return createData(new SupersonicFactoryData(cfg.supersonic));
                },
                banner: null,
                interstitial: data => {
                    SupersonicAdNetHelpers.
                        initializeRewardedVideo.run(data.cfg.appKey);

                    return new InterstitialFns(
                        NETWORK,
                        () => {},
                        () => {
                            // The future resolves at once with whether playback was started, not
                            // whether the video was watched.
                            if (Agent.isRewardedVideoAvailable()) {
                                Agent.showRewardedVideo(data.cfg.videoName);
                                return Future.successful(true);
                            }
                            else return Future.successful(false);
                        }
                    );
                },
                offerwall: null,
                incentivized: null
            );
    }
}
