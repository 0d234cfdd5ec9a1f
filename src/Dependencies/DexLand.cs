/*
 * Holds the player's saved progress as a single shared instance: coins, three per-world
 * highscores, the skin coin price and the medium and hard unlock flags, all backed by player
 * prefs. Recording a highscore stores it, sends it to the games service leaderboard when that is
 * supported, and checks the unlock thresholds. Crossing a threshold sets an unlock flag, which
 * medNewlyUnlocked or hardNewlyUnlocked reports as a change to true. The games client connects in
 * the constructor only on Android, and only when the client reports support.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.u3d_gps_bridge;
using UnityEngine;

/** Just in case we'll want some business logic at some later point in time. */
namespace Dependencies
{
  public class DexLand {
    /// <summary>
    /// A world 0 score must exceed this to unlock medium, so 75 fails and 76 passes;
    /// UNLOCK_HARD_POINTS works the same for world 1.
    /// </summary>
    public const int UNLOCK_MED_POINTS = 75;

    public const int UNLOCK_HARD_POINTS = 100;
    
    const string UNLOCK_MED = "e50";
    const string UNLOCK_HARD = "m75";
    const string EASY_100 = "e100";
    const string MEDIUM_125 = "m125";
    const string HARD_150 = "h150";

    const string PP_HIGHSCORE = "highscore";
    const string COIN_PREF = "coins";
    public RxRef<int> savedCoins;
    const string SKIN_PRICE_PREF = "skin_price";
    const string MED_UNLOCK_PREF = "med_unlocked";
    const string HARD_UNLOCK_PREF = "hard_unlocked";
    /// <summary>
    /// Starting skin coin price and the amount each bumpSkinCoinPrice call adds: 2500, then 5000,
    /// then 7500.
    /// </summary>
    const int skinPriceStep = 2500;

    /// <summary>
    /// Converts the pref on every get instead of caching one reactive reference.
    /// </summary>
    public IRxVal<int> skinCoinPrice => _skinCoinPrice.toRxRef();

    readonly Client gps = new Client();
    
    readonly PrefVal<int> _savedCoins = PrefVal.player.integer(COIN_PREF, 0);
    public readonly PrefVal<int> _skinCoinPrice = PrefVal.player.integer(SKIN_PRICE_PREF, skinPriceStep);
    readonly RxRef<bool> _medUnlocked = PrefVal.player.boolean(MED_UNLOCK_PREF, false).toRxRef();
    readonly RxRef<bool> _hardUnlocked = PrefVal.player.boolean(HARD_UNLOCK_PREF, false).toRxRef();

    public readonly com.beltelor.LORVARELLib.Reactive.IObservable<bool> medNewlyUnlocked; 
    public readonly com.beltelor.LORVARELLib.Reactive.IObservable<bool> hardNewlyUnlocked;

    /// <summary>
    /// Indexed by world 0 to 2, matching leaderboardIds and maxSpeedAchievementIds; any other world
    /// index throws IndexOutOfRangeException.
    /// </summary>
    public readonly RxRef<int>[] highscores;

    string[] leaderboardIds = {"LEADERBOARD_ID_1", "LEADERBOARD_ID_2", "LEADERBOARD_ID_3"};

    string[] maxSpeedAchievementIds = {"ACHIEVEMENT_ID_SPEED_1", "ACHIEVEMENT_ID_SPEED_2", "ACHIEVEMENT_ID_SPEED_3"};

    readonly IDictionary<string, string> ids = new Dictionary<string, string> {
      {UNLOCK_MED, "ACHIEVEMENT_ID_UNLOCK_MED"},
      {UNLOCK_HARD, "ACHIEVEMENT_ID_UNLOCK_HARD"}
    };

    public readonly RxRef<bool> doubleCoinsPurchased = new RxRef<bool>(false);

    DexLand() {
      // Emits true only for a change whose first value is false and second is true; other changes
      // emit false.
      medNewlyUnlocked = _medUnlocked.changes().map(t => !t._1 && t._2);
      hardNewlyUnlocked = _hardUnlocked.changes().map(t => !t._1 && t._2);
      // Coins live in a plain RxRef seeded once from the pref, and the subscription copies every
      // later write back to it, so coin writes must go through savedCoins.
      savedCoins = new RxRef<int>(_savedCoins.value);
      savedCoins.subscribe(amount => _savedCoins.value = amount);

      highscores = new[] {
        PrefVal.player.integer(PP_HIGHSCORE+"A", 0).toRxRef(),
        PrefVal.player.integer(PP_HIGHSCORE+"B", 0).toRxRef(),
        PrefVal.player.integer(PP_HIGHSCORE+"C", 0).toRxRef()
      };

      if (gpsSupported) gps.connect();
    }

    public void registerHighScore(int score, int world) {
      // Replaces the stored value whatever it was, so any best-score comparison must happen before
      // this call.
      highscores[world].value = score;
      submitScore(score, world);
    }

    void submitScore(int score, int world) {
      if (gpsSupported) gps.submitScore(leaderboardIds[world], score);
      // Runs even when the games service is unsupported, so the local unlock flags still update.
      scoreAchievement(world, score);
    }

    public void speedAchievement(int world) {
      gps.unlockAchievement(maxSpeedAchievementIds[world]);
    }

    void scoreAchievement(int world, int score) {
      // World 0 needs 76 or more for medium and world 1 needs 101 or more for hard; other worlds
      // unlock nothing.
      if (world == 0 && score > UNLOCK_MED_POINTS) {
        if (gpsSupported) gps.unlockAchievement(ids[UNLOCK_MED]);
        _medUnlocked.value = true;
      }
      if (world == 1 && score > UNLOCK_HARD_POINTS) {
        if (gpsSupported) gps.unlockAchievement(ids[UNLOCK_HARD]);
        _hardUnlocked.value = true;
      }
    }

    public void bumpSkinCoinPrice() {
      _skinCoinPrice.value += skinPriceStep;
    }

    public void showHighscores(int world) {
      gps.showLeaderboard(leaderboardIds[world]);
    }
    
    public void showAchievements() {
      gps.showAchievements();
    }

    public bool highscoresSupported { get { return gpsSupported; } }
    /// <summary>
    /// Leaderboard and unlock calls that check this are skipped off Android or when the client
    /// reports no support.
    /// </summary>
    bool gpsSupported { get { 
      return Application.platform == RuntimePlatform.Android && gps.supported; 
    } }

    /// <summary>
    /// Single shared instance; the constructor is private.
    /// </summary>
    public static readonly DexLand i = new DexLand();
  }
}
