using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>A config version; `new CfgVer("nocfg")` names no real config.</summary>
  public class CfgVer {
    public readonly string version;
    public CfgVer(string version) { this.version = version; }
    public override string ToString() => version;
  }

  /// <summary>Where the remote config is fetched from: a file path, a file:// or an http(s) URL.</summary>
  public class ConfigUrls {
    public readonly Option<string> url;
    ConfigUrls(Option<string> url) { this.url = url; }

    /// <summary>From the DEXLAND_CONFIG_URL setting; None when it is unset.</summary>
    public static ConfigUrls PRODUCTION_URLS =>
      new ConfigUrls(F.opt(Environment.GetEnvironmentVariable("DEXLAND_CONFIG_URL")));
  }

  /// <summary>
  /// Fetches the remote config and parses it into LORVARELConfig. A failed fetch or parse is logged
  /// and the config future never completes: the game goes on without a config. There is no config
  /// cache and no geocoding service here, so the waits and the cached version have nothing to act on.
  /// </summary>
  public static class TLPGameLoader {
    public static readonly Duration
      DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING = Duration.fromSeconds(3),
      DEFAULT_WAIT_FOR_GEOCODING_CACHED = Duration.fromSeconds(1),
      DEFAULT_WAIT_FOR_GEOCODING_NOT_CACHED = Duration.fromSeconds(5);

    static readonly HttpClient http = new HttpClient();

    public static FetchResult startFetchConfigs(
      Duration waitForBackgroundFetchFor, Duration waitForGeocodingCached, Duration waitForGeocodingNotCached,
      CfgVer foreverCachedCfgVer, ConfigUrls urls, LORVARELAnalytics analytics, ILog log
    ) {
      try {
        foreach (var url in urls.url) return new FetchResult(F.some(fetch(url)));
        log.log(Log.Level.ERROR, "Config fetch failed: DEXLAND_CONFIG_URL is not set");
      }
      catch (Exception e) {
        log.log(Log.Level.ERROR, $"Config fetch failed: {e.Message}");
      }
      return new FetchResult(F.none<string>());
    }

    static string fetch(string url) =>
      url.StartsWith("http://") || url.StartsWith("https://")
        ? http.GetStringAsync(url).GetAwaiter().GetResult()
        : File.ReadAllText(url.StartsWith("file://") ? new Uri(url).LocalPath : url);

    public class FetchResult {
      readonly Option<string> json;
      public FetchResult(Option<string> json) { this.json = json; }

      /// <summary>Dexland has no settings of its own in the config (A is Unit), so parseSettings is not run.</summary>
      public IParseConfigsStageResult<A> parseConfigs<A>(
        string fallbackEmbeddedSettingsKey, Fn<JsonElement, A> parseSettings, A ret,
        LORVARELAnalytics analytics, ILog fetchLogger
      ) => new ParseConfigsStageResult<A>(new DelayedSubsystem<LORVARELConfig>(() => {
        foreach (var text in json) {
          try { return Future.successful(LORVARELConfig.parse(text)); }
          catch (Exception e) {
            fetchLogger.log(Log.Level.ERROR, $"Config parse failed: {e.Message}");
          }
        }
        return Future<LORVARELConfig>.async(out _);
      }));
    }

    public interface IParseConfigsStageResult<A> {
      DelayedSubsystem<LORVARELConfig> tlpCfgSubsystem { get; }
      DelayedSubsystem<LORVARELAds> initTLPAds(LORVARELGame tlpGame);
    }

    class ParseConfigsStageResult<A> : IParseConfigsStageResult<A> {
      public DelayedSubsystem<LORVARELConfig> tlpCfgSubsystem { get; }
      public ParseConfigsStageResult(DelayedSubsystem<LORVARELConfig> cfg) { tlpCfgSubsystem = cfg; }

      /// <summary>
      /// Ads come up once the config is there. The ad networks are not in this build, so it hands out
      /// the logging implementation in the editor and the no-op one elsewhere.
      /// </summary>
      public DelayedSubsystem<LORVARELAds> initTLPAds(LORVARELGame tlpGame) =>
        new DelayedSubsystem<LORVARELAds>(() => {
          tlpCfgSubsystem.tryInit();
          return tlpCfgSubsystem.future.map(_ =>
            Application.isEditor ? new LorvarelAdsLoggerImpl() : (LORVARELAds) new LorvarelAdsNoOpImpl()
          );
        });
    }

    /// <summary>A subsystem that starts on the first tryInit; future completes once it is up.</summary>
    public class DelayedSubsystem<A> {
      public readonly Future<A> future;
      readonly Promise<A> promise;
      Fn<Future<A>> init;

      public DelayedSubsystem(Fn<Future<A>> init) {
        this.init = init;
        future = Future<A>.async(out promise);
      }

      public void tryInit() {
        if (init == null) return;
        var start = init;
        init = null;
        start().onComplete(a => promise.complete(a));
      }
    }
  }
}
