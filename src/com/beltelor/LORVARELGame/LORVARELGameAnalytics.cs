/*
 * Builds the game's two analytics clients, Google Analytics and Firebase, once, when the static
 * class is first used, and exposes them next to two device-specific player preferences. Both
 * clients use the same stored client id, which the static constructor reads a single time. Each
 * factory falls back to a no-op implementation, so the public fields are never left null: Google
 * Analytics when no analytics settings are present, and Firebase when the id can't be turned into
 * a Firebase user id.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.GoogleAnalytics.Implementations;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using com.beltelor.GoogleAnalytics;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELGameAnalytics {
    public static readonly PrefVal<string> clientId = PrefVal.player.str(
      "google-analytics-client-id", GAClient.randomClientId, deviceSpecific: true
    );

    /// <summary>
    /// Random.Range on ints excludes the upper bound, so this default lies in 0 to int.MaxValue -
    /// 1, and it is computed when the class is initialized.
    /// </summary>
    public static readonly PrefVal<int> segment = PrefVal.player.integer(
      "tlpgame-segment", Random.Range(0, int.MaxValue), deviceSpecific: true
    );

    public static readonly IGAClient googleAnalytics;
    public static readonly IFirebaseAnalytics firebaseAnalytics;

    static LORVARELGameAnalytics() {
      var analyticsUserId = clientId.value;
      googleAnalytics = createGoogleAnalytics(analyticsUserId);
      firebaseAnalytics = createFirebase(analyticsUserId);
    }

    static IGAClient createGoogleAnalytics(string analyticsUserId) {
      return LORVARELSettings.analytics.fold(
        () => GAClientNoOpImpl.instance,
        ad => new GAClientImpl(ad.trackingIds, analyticsUserId, ad.applicationName, ad.applicationVersion)
      );
    }

    static IFirebaseAnalytics createFirebase(string analyticsUserId) {
      return 
        FirebaseUserId.create(analyticsUserId)
        .mapLeft(err => $"Can't create firebase user id from '{analyticsUserId}': {err}")
        .mapRight(firebaseUserId => {
          var analytics = FirebaseAnalytics.instance;
          analytics.setUserId(firebaseUserId);
          analytics.setSessionTimeoutDuration(5.minutes());
          return analytics;
        }).fold(
          err => {
            if (Log.isWarn) Log.warn(err);
            return new FirebaseAnalyticsNoOp();
          }, 
          a => a
        );
    }
  }
}
