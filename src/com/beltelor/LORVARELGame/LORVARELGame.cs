/*
 * Sets up app-wide services when the game starts: log level, error reporting, screen orientation
 * and sleep settings, analytics, in-app billing and debug console entries. The constructor builds
 * a GA client from the configuration future and writes the analytics whitelists into the shared
 * settings once that future completes. It then wraps the real analytics and hands it to billing
 * creation, so analytics must be built before iab. Optional timing scopes bracket each phase, and
 * the constructor ends by hooking app pause. Static helpers fade the audio volume and show or hide
 * a blocking UI overlay, driven by observables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Bindings;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting.SentryAPI;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using static com.beltelor.LORVARELLib.Extensions.AnyExts;
using static com.beltelor.LORVARELLib.Logger.Log;
using Coroutine = com.beltelor.LORVARELLib.Concurrent.Coroutine;

namespace com.beltelor.LORVARELGame {
  public class LORVARELGame {
    /// <summary>
    /// Set in the static constructor: "editor" inside the editor, the Android activity's
    /// versionName on Android, and left null on any other platform.
    /// </summary>
    public static readonly string appVersion;

    /// <summary>
    /// Stored in player prefs under this key and false by default; the debug console's Ads section
    /// reads and sets it.
    /// </summary>
    public static readonly PrefVal<bool> adNetworkLogging =
      PrefVal.player.boolean("LORVARELGame_adNetworkLogging", false);
    public readonly IGAClient gaClient;
    public readonly LORVARELAnalytics analytics;
    public readonly bool portrait;
    /// <summary>
    /// Holds the two orientations of the chosen mode; the autorotate flags below allow the same
    /// two.
    /// </summary>
    public readonly ScreenOrientation[] screenOrientations;

    static LORVARELGame() {
      // get app version
      if (Application.isEditor) appVersion = "editor";
      else if (
        Application.platform == RuntimePlatform.Android
      ) appVersion = AndroidActivity.versionName;
      info("App version: " + appVersion);
    }

    public readonly ITLPIAB iab;

    /// <summary>
    /// Passed straight to Screen.sleepTimeout; -1 matches Unity's SleepTimeout.NeverSleep value.
    /// </summary>
    public const int DEFAULT_SLEEP_TIMEOUT = -1;

    public LORVARELGame(
      bool portrait, Future<LORVARELConfig> configuration, TLPIAB.InitData iabOpts,
      AnalyticsDependencies analyticsDependencies, ImmutableArray<string> skus,
      Option<ITiming> timing = new Option<ITiming>(), int sleepTimeout = DEFAULT_SLEEP_TIMEOUT
    ) {
      // Iterating the option applies a stored log level only when one exists; otherwise the logger
      // keeps its current level.
      foreach (var level in ReadLogLevel.level.value) defaultLogger.level = level;
      LORVARELErrorReporting.init();

      this.portrait = portrait;
      screenOrientations = portrait ? 
        new[] {
          ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown
        } :
        new[] {
          ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight
        };

      Screen.autorotateToLandscapeLeft      = !portrait;
      Screen.autorotateToLandscapeRight     = !portrait;
      Screen.autorotateToPortrait           = portrait;
      Screen.autorotateToPortraitUpsideDown = portrait;

      Screen.sleepTimeout = sleepTimeout;

      // timing is an Option, so each foreach runs only when it is Some; every openScope is matched
      // by a closeScope before the next phase starts.
      foreach (var t in timing) t.openScope("analytics");

      gaClient     = new LORVARELAnalyticsGAClient(analyticsDependencies.gaClient, configuration);
      // Until the configuration future completes, the settings keep whatever whitelists they
      // already hold.
      configuration.onComplete(cfg => {
        if (isDebug) rdebug(
          $"Setting analytics whitelists:\n" +
          $"GA: {cfg.analyticsEventWhitelist.gaWhitelist.asString(seqSep: false)}\n" +
          $"Firebase: {cfg.analyticsEventWhitelist.firebaseWhitelist.asString(seqSep: false)}"
        );
        analyticsDependencies.settings.gaWhitelist.value = cfg.analyticsEventWhitelist.gaWhitelist;
        analyticsDependencies.settings.firebaseWhitelist.value = 
          cfg.analyticsEventWhitelist.firebaseWhitelist;
      });

      // The real analytics are wrapped with a 30 second interval, and every later report goes
      // through this wrapper.
      analytics = new LORVARELAnalyticsKeepAliveWrapper(new LORVARELAnalyticsReal(
        gaClient, analyticsDependencies.firebaseAnalytics, 
        analyticsDependencies.settings
      ), 30.seconds());

      foreach (var t in timing) t.closeScope();

      foreach (var t in timing) t.openScope("iab");
      // Billing receives the analytics built above, so this must stay after that assignment.
      iab = TLPIAB.create(analytics, iabOpts, skus);
      foreach (var t in timing) t.closeScope();

      foreach (var t in timing) t.openScope("dconsole");
      // Register debug statistics.
      DConsole.instance.onShow += dc => {
        // This handler runs each time the console is shown, so these entries are registered again
        // on every show.
        var registrar = dc.registrarFor("LORVARELGame");
        registrar.register("App Version", () => appVersion);
        registrar.register(
          "LORVARELConfig Version", () => LORVARELConfig.version
        );
        registrar.register("Analytics ID", () => LORVARELGameAnalytics.clientId);
        registrar.register(
          "Config geocoding result", 
          () => {
            // The value is empty until the configuration future completes; flatMap also gives
            // empty when the config has no geocode result.
            var cfgF = configuration.value;
            return cfgF.flatMap(c => c.geocodeResult);
          }
        );
        registrar.register(
          "GA whitelist",
          () => analyticsDependencies.settings.gaWhitelist.value.mkString(", ")
        );
        registrar.register(
          "Firebase whitelist",
          () => analyticsDependencies.settings.firebaseWhitelist.value.mkString(", ")
        );
          
        // Declared inside the show handler, so the count restarts at 5 whenever the console
        // reopens. Presses one to four return "4 more", "3 more" and so on; the fifth erases all
        // PlayerPrefs and resets the counter to 5.
        var deletePlayerPrefsCountdown = 5;
        registrar.register("Clear PlayerPrefs", () => {
          deletePlayerPrefsCountdown--;
          if (deletePlayerPrefsCountdown == 0) {
            PlayerPrefs.DeleteAll();
            deletePlayerPrefsCountdown = 5;
            return "PlayerPrefs erased";
          }
          else return $"Press me {deletePlayerPrefsCountdown} more times to erase.";
        });

        var adNetworkRegistrar = dc.registrarFor($"{nameof(LORVARELGame)} - Ads");
        adNetworkRegistrar.register("adNetworkLogging?", () => adNetworkLogging.value);
        // Registers one setter per value in DConsole.bools; each lambda captures its own b.
        foreach (var b in DConsole.bools)
          adNetworkRegistrar.register($"adNetworkLogging={b}", () => adNetworkLogging.value = b);

        // Ad networks
        {
          var r = dc.registrarFor("devForceInitAdNetworks");
          var pv = AdNetworkProvider.devForceInitAdNetworks;
          r.register("List", () => pv.value.asString());
          r.register("Clear", () => {
            // Clearing stores the empty set and echoes it back.
            pv.value = ImmutableHashSet<AdNetwork>.Empty;
            return pv.value.asString();
          });
          foreach (var f in AdNetworkProvider.factories) {
            r.register($"{f.adNetwork}?", () => pv.value.Contains(f.adNetwork));
            r.register($"Toggle {f.adNetwork}", () => {
              // toggle adds the network if it is missing and removes it if present; the result
              // reports the new membership.
              pv.value = pv.value.toggle(f.adNetwork);
              return $"in set={pv.value.Contains(f.adNetwork)}";
            });
          }
        }
      };

      if (Application.platform == RuntimePlatform.Android)
        DConsole.instance.onShow += dc => {
          var r = dc.registrarFor("Android");
          TelephonyManager tm = AndroidActivity.current.telephonyManager;
          r.register("SIM Country code", () => tm.simCountryIso);
          r.register("Network Country code", () => tm.networkCountryIso);
          r.register("Phone Type", () => tm.phoneType);
          r.register("Phone Country code", () => tm.phoneCountryIso);
          r.register(
            "Last Known Location Country Code",
            () => LORVARELBridge.countryCodeFromLastKnownLocation
          );
          r.register("Install Referrer", () => AndroidActivity.installReferrer);
          r.register(
            $"Install {nameof(GAReferrer)}",
            () => AndroidActivity.installReferrer.map(GAReferrer.fromQueryString)
          );
        };

      // When the registered sequence is entered, the subscription logs it and reports an
      // AE_DConsoleInvoked analytics event.
      DConsole.registerDebugSequence(
        null, 2, 2, new[] { 0, 1, 3, 1, 0, 2, 3, 2, 3 }
      ).subscribe(_ => {
        if (isInfo) info("Debug console sequence invoked");
        analytics.report(new AE_DConsoleInvoked());
      });
      if (isInfo) info("Debug console sequence registered.");
      
      foreach (var t in timing) t.closeScope();

      ASync.onAppPause.subscribe(OnApplicationPause);
      // Called once directly so the navigation bar is hidden at startup, not only after the first
      // resume.
      OnApplicationPause(false);
    }

    /// <summary>
    /// Each emission stops any running fade and starts a 0.2 s fade. Disabling targets 0, and
    /// enabling targets the volume captured when the previous fade began, or 1 if there was none.
    /// Example: at volume 0.7, disable stores 0.7 and fades to 0; enable then fades back to 0.7.
    /// </summary>
    public static void disableGameSound(LORVARELLib.Reactive.IObservable<bool> disabledObs) {
      var coroutineData = F.none<Tpl<float, Coroutine>>();
      disabledObs.subscribe(disabled => {
        if (isDebug) rdebug($"Disable Game Sound change: disabled={disabled}");
        coroutineData.each(t => t._2.stop());
        var startLevel = AudioListener.volume;
        var coroutine = ASync.StartCoroutine(soundCoroutine(
          0.2f, disabled ? 0 : coroutineData.fold(1f, t => t._1)
        ));
        coroutineData = F.t(startLevel, coroutine).some();
      });
    }

    /// <summary>
    /// Uses realtimeSinceStartup, so the fade runs in real time. It yields once per frame, and the
    /// final assignment lands exactly on the target. From 1 to 0 over 0.2 s, the volume is 0.5 at
    /// 0.1 s.
    /// </summary>
    static IEnumerator soundCoroutine(float durationS, float targetLevel) {
      var startLevel = AudioListener.volume;
      var startTime = Time.realtimeSinceStartup;
      var endTime = startTime + durationS;

      for (
        var t = startTime;
        t < endTime;
        t = Time.realtimeSinceStartup
      ) {
        AudioListener.volume = Mathf.Lerp(
          startLevel, targetLevel, Mathf.InverseLerp(startTime, endTime, t)
        );
        yield return null;
      }
      AudioListener.volume = targetLevel;
    }

    public static void disableUIInput(LORVARELLib.Reactive.IObservable<Option<BlockUI>> disabledObs) {
      // The overlay is instantiated once from Resources, kept across scene loads and hidden until
      // the first Some arrives.
      var blockUI = MonoBehaviour.Instantiate(Resources.Load<LORVARELGameBlockUI>("LORVARELGame BlockUI"));
      UnityEngine.Object.DontDestroyOnLoad(blockUI.gameObject);
      blockUI.gameObject.SetActive(false);

      disabledObs.subscribe(disabled => {
        if (isDebug) rdebug($"Disable UI Input change: disabled={disabled}");
        // None hides the overlay and leaves the spinner as it was; Some shows it and sets the
        // spinner from its config.
        blockUI.gameObject.SetActive(disabled.isDefined);
        disabled.each(cfg => {
          blockUI.spinner.gameObject.SetActive(cfg.showSpinner);
        });
      });
    }

    public struct GoogleAnalyticsInitData {
      public readonly string[] trackingIds;
      public readonly string applicationName;
      public readonly string applicationVersion;

      public GoogleAnalyticsInitData(string[] trackingIds, string applicationName, string applicationVersion) {
        this.trackingIds = trackingIds;
        this.applicationName = applicationName;
        this.applicationVersion = applicationVersion;
      }
    }

    public struct AnalyticsDependencies {
      /// <summary>
      /// The constructor passes gaClient into LORVARELAnalyticsGAClient and gives firebaseAnalytics
      /// and settings to the real analytics. The settings whitelists are written when the config
      /// completes and read by the debug console.
      /// </summary>
      public readonly IGAClient gaClient;
      public readonly IFirebaseAnalytics firebaseAnalytics;
      public readonly LORVARELAnalyticsSettings settings;

      public AnalyticsDependencies(
        IGAClient gaClient, IFirebaseAnalytics firebaseAnalytics, LORVARELAnalyticsSettings settings
      ) {
        this.gaClient = gaClient;
        this.firebaseAnalytics = firebaseAnalytics;
        this.settings = settings;
      }
    }
    
    public struct ErrorReportingData {
      /// <summary>
      /// Data holder for error reporting setup: app info, an optional Sentry DSN and whether only
      /// unique errors are sent.
      /// </summary>
      public readonly ErrorReporter.AppInfo appInfo;
      public readonly Option<SentryAPI.DSN> sentryDsn;
      public readonly bool onlySendUniqueErrors;

      public ErrorReportingData(
        ErrorReporter.AppInfo appInfo, Option<SentryAPI.DSN> sentryDsn, bool onlySendUniqueErrors
      ) {
        this.appInfo = appInfo;
        this.sentryDsn = sentryDsn;
        this.onlySendUniqueErrors = onlySendUniqueErrors;
      }
    }

    private void OnApplicationPause(bool paused) {
      // Runs only on resume, when paused is false; pausing does nothing.
      if (!paused) {
        AndroidView.hideNavigationBar(LORVARELSettings.androidUseStableLayout);
      }
    }

    public bool canPurchaseNoAds {
      get {
        // True only on Android or iOS when billingSupported holds a value that is still defined
        // after flatten; every other platform gives false.
        return
          Application.platform == RuntimePlatform.Android ||
          Application.platform == RuntimePlatform.IPhonePlayer
            ? iab.billingSupported.value.flatten().isDefined
            : false;
      }
    }
  }
}
