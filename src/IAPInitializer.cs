/*
 * Sets up startup services: analytics, remote config fetch and parse, billing, and the game
 * object. Config and ads are started later, on request. Results arrive asynchronously and are
 * stored in Option fields that stay None until their futures complete. Until then tryShowAd does
 * nothing and incentivizedAvailable returns false. Buying any listed product turns ads off.
 */
using System;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Data;

/** These (probably) will be moving to TLPGame after some more test runs of the iaps */
public class IAPInitializer {
  // requires parsing of configs before usage
  readonly TLPGameLoader.IParseConfigsStageResult<Unit> parseResult;
  public LORVARELGame tlpGame;
  public readonly _Build.DexlandIAPs iaps;
  Option<LORVARELAds> adsOpt = Option<LORVARELAds>.None;
  public Option<LORVARELConfig> cfgOpt = Option<LORVARELConfig>.None;
  /// <summary>
  /// Becomes true when any purchase in allPurchases reports purchased after ads have loaded;
  /// nothing shown sets it back to false.
  /// </summary>
  public RxRef<bool> adsSuicided = new RxRef<bool>(false);
  Option<ITLPSupportedIAB> iabOpt = Option<ITLPSupportedIAB>.None;

  public IAPInitializer(_Build.DexlandIAPs iaps) {
    var analyticsDependencies = new LORVARELGame.AnalyticsDependencies(
      gaClient: LORVARELGameAnalytics.googleAnalytics,
      firebaseAnalytics: LORVARELGameAnalytics.firebaseAnalytics,
      settings: LORVARELAnalyticsSettings.instance
    );

    var analytics = new LORVARELAnalyticsReal(
      gaClient: analyticsDependencies.gaClient, 
      firebaseAnalytics: analyticsDependencies.firebaseAnalytics, 
      settings: analyticsDependencies.settings
    );

    this.iaps = iaps;
    // Platforms without init data fall back to the option that leaves billing uninitialized.
    var iabInitData = iabOptions().getOrElse(TLPIAB.DoNotInitializeInitData.instance);

    var fetchResult = TLPGameLoader.startFetchConfigs(
      waitForBackgroundFetchFor: TLPGameLoader.DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING,
      waitForGeocodingCached: TLPGameLoader.DEFAULT_WAIT_FOR_GEOCODING_CACHED,
      waitForGeocodingNotCached: TLPGameLoader.DEFAULT_WAIT_FOR_GEOCODING_NOT_CACHED,
      foreverCachedCfgVer: new CfgVer("nocfg"),
      urls: ConfigUrls.PRODUCTION_URLS, 
      analytics: analytics,
      log: Log.defaultLogger
    );
    
    // The no-ads SKU for the running platform keys the embedded fallback settings, and settings
    // parsing just returns unit.
    parseResult = fetchResult.parseConfigs(
      fallbackEmbeddedSettingsKey: iaps.noAds.skuForPlatform(Application.platform), 
      parseSettings: _ => F.unit, 
      ret: F.unit, 
      analytics: analytics, 
      fetchLogger: Log.defaultLogger
    );

    tlpGame = new LORVARELGame(
      portrait: true, 
      configuration: parseResult.tlpCfgSubsystem.future, 
      iabOpts: iabInitData, 
      analyticsDependencies: analyticsDependencies, 
      skus: this.iaps.skus
    );

    // iabOpt stays None until billing support resolves.
    tlpGame.iab.billingSupported.onComplete(supported => iabOpt = supported);
  }

  /// <summary>
  /// Attaches the cfgOpt callback only while cfgOpt is None, but calls tryInit on every call.
  /// </summary>
  public void tryInitCfg() {
    if (!cfgOpt.isDefined) {
      parseResult.tlpCfgSubsystem.future.onComplete(cfg => {
        cfgOpt = F.some(cfg);
      });
    }
    parseResult.tlpCfgSubsystem.tryInit();
  }

  public void tryInitAds() {
    // Does nothing once adsOpt is set; before that, each call starts ads init and attaches its
    // callbacks.
    if (!adsOpt.isDefined) {
    var adsDelayedSub = parseResult.initTLPAds(tlpGame: tlpGame);
      adsDelayedSub.future.onComplete(ads => {
        adsOpt = F.some(ads);
        // Buying any product in allPurchases shuts ads down and raises adsSuicided, once billing
        // support has resolved.
        tlpGame.iab.billingSupported.onComplete(supportedOpt => {
        foreach (var supported in supportedOpt) {
          foreach (var order in iaps.allPurchases) {
            var purchase = supported.getPurchase(order.skuForCurrentPlatform);
            purchase.purchased.subscribe(purchased => {
              if (purchased) {
                // Goes through the same ads future that has already completed here, so suicide
                // runs on the loaded ads instance.
                adsDelayedSub.future.onComplete(tlpAds => tlpAds.suicide());
                adsSuicided.value = true;
              }
            });
          }
        }
        });
      });
      adsDelayedSub.tryInit();
    }
  }

  public void tryShowAd() {
    // Does nothing while ads have not loaded.
    foreach (var ads in adsOpt) ads.showInterstitial();
  }

  public Option<Future<bool>> showIncentivized() => 
    adsOpt.flatMap(ads => ads.showIncentivized());

  /// <summary>
  /// False until ads load, then true only when the ads report an incentivized ad as available.
  /// </summary>
  public bool incentivizedAvailable() => 
    adsOpt.fold(false, ads => ads.isIncentivizedAvailable().isDefined);

  /// <summary>
  /// The editor is checked first, so it gets editor init data whatever the target platform. Android
  /// needs a non-empty public key from build info, or yields None with an error logged. Other
  /// platforms yield None.
  /// </summary>
  public static Option<TLPIAB.InitData> iabOptions() {
    var platform = AppUtils.targetPlatform;
    if (Application.isEditor) return TLPIAB.EditorInitData.instance.some<TLPIAB.InitData>();
    else if (platform == AppTargetPlatform.iOS) return TLPIAB.IOSInitData.instance.some<TLPIAB.InitData>();
    else if (platform == AppTargetPlatform.Android) {
      var data = GeneratedBuildInfo.androidPublicKey.nonEmptyOpt().map((string key) =>
        (TLPIAB.InitData) new TLPIAB.AndroidInitData(key)
      );
      if (data.isEmpty) Log.error("Null or empty android public key!");
      return data;
    }
    else return F.none<TLPIAB.InitData>();
  }

  /// <summary>
  /// The future completes with true when the store returns a purchase and with false otherwise. For
  /// consumable orders the purchase is consumed after that, and a failed consumption is only logged
  /// as a warning, not reflected in the result.
  /// </summary>
  public static Future<bool> purchaseItem(ITLPSupportedIAB iab, PurchaseOrder order) {
    return Future.a<bool>(promise => {
      Action purchase = () => {
        var purchaseResultFuture = TLPIAB.purchased(iab.purchaseProduct(order.sku));
        purchaseResultFuture.onComplete(opt => {
          promise.complete(opt.isDefined);
          if (order.consumable) {
            foreach (var tlpPurchase in opt)
            tlpPurchase.consume().onComplete(errorOpt => {
              foreach (var error in errorOpt)
              if (Log.isWarn) Log.warn($"Failed consumption of {tlpPurchase}: {error}");
            });
          }
        });
      };

      purchase();
    });
  }

  /// <summary>
  /// Does nothing when billing is None; the returned purchase future is not used here.
  /// </summary>
  public void buyNoAds(Option<ITLPSupportedIAB> iabSupported) {
    foreach (var iab in iabSupported) {
      purchaseItem(iab, iaps.noAds.toPurchaseOrder);
    }
  }
}
