// One test a job (GUIDE jobs 9-17), played through the example's host on the game's own code, with the
// harmless mistake each job checks for.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Xunit;

namespace Dexland.Tests {
  /// <summary>
  /// Plays the menus, the store, ads, analytics, the debug console, the worlds and the back key on
  /// the game's own code. Each session starts with the tutorial saved as passed and the random
  /// generator seeded. Tests reach results through the screen dump's button line, the ints saved to
  /// the prefs file, console output captured while an action runs, and session calls that expose
  /// the store, the bridge and Firebase stubs. finishGame plays one whole run to its end, so the
  /// first game's effects can be counted: the config and ad work that start after it, and
  /// interstitials.
  /// </summary>
  public class JobTests9To17 {
    // A session on PlayerPrefs that start with the given ints (JSON members); the tutorial is passed.
    static GameSession start(string ints = "") {
      var prefs = Path.Combine(Path.GetTempPath(), $"dexland-{Guid.NewGuid():N}.prefs");
      // Extra ints are joined after tutorial_passed with a comma only when given: start() writes
      // {"ints":{"tutorial_passed":1}}.
      File.WriteAllText(prefs, $"{{\"ints\":{{\"tutorial_passed\":1{(ints == "" ? "" : "," + ints)}}}}}");
      var s = new GameSession(prefs);
      s.call("UnityEngine.Random", "InitState", 1);
      return s;
    }

    /// <summary>
    /// Reads the saved int from disk on each call; a key never saved makes GetProperty throw
    /// KeyNotFoundException.
    /// </summary>
    static int saved(GameSession s, string key) =>
      JsonDocument.Parse(File.ReadAllText(s.prefs)).RootElement.GetProperty("ints").GetProperty(key).GetInt32();

    static dynamic dexLand(GameSession s) => s.call("Dependencies.DexLand", "i");
    static void pay(GameSession s) => s.call("AppStore.Store", "payNextPurchase");
    static bool shown(GameSession s, string button) =>
      (s.run("show").Split('\n').First(l => l.StartsWith("  buttons:")) + " ").Contains($" {button} ");

    static bool until(GameSession s, Func<bool> cond, float max = 20) {
      // Checks the condition before each 0.1 s wait, up to max / 0.1 waits (200 for 20 s), then
      // reports the final check.
      for (var t = 0f; t < max && !cond(); t += 0.1f) s.run("wait 0.1");
      return cond();
    }

    // Plays a run with the halves split until an obstacle kills, lets the continue popup time out and
    // steps the frame after it (the loading screen's ads and config work).
    static void finishGame(GameSession s) {
      dynamic g = s.host.game;
      s.run("click Play", "hold left", "hold right");
      // Up to 40 s for the split halves to hit an obstacle.
      Assert.True(until(s, () => g.dead, 40));
      s.run("release left", "release right");
      // Waits for the continue popup to time out; the extra 0.1 s below steps the frame after it.
      Assert.True(until(s, () => !g.continuePopup.gameObject.activeSelf));
      s.run("wait 0.1");
    }

    // The component of the named type on a scene object found by name.
    static dynamic component(GameSession s, string obj, string type) {
      var go = s.call("UnityEngine.GameObject", "Find", obj);
      // The component type comes from the game's assembly through s.type, so GetComponent is made
      // generic at run time.
      return go.GetType().GetMethod("GetComponent").MakeGenericMethod(s.type(type)).Invoke(go, null);
    }

    // What the game logs (Log writes to the console) while act runs.
    static string logOf(Action act) {
      var old = Console.Out;
      var log = new StringWriter();
      Console.SetOut(log);
      // The previous writer is restored in finally, so a failing act does not leave later output
      // going into this log.
      try { act(); } finally { Console.SetOut(old); }
      return log.ToString();
    }

    /// <summary>
    /// Occurrences are pieces minus one: "a X b X" split on "X" gives three pieces, so 2.
    /// </summary>
    static int count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void coinPacksAndTheDoublerAreGrantedOnlyWhenTheStoreIsPaidAndTheDoublerStaysOwned() {
      var s = start();
      dynamic d = dexLand(s);
      // Without payNextPurchase, the pack and doubler purchases grant nothing: coins stay 0, the
      // doubler off and its button shown.
      s.run("wait 0.5", "click Coins", "wait 0.5", "click PackBuy 2", "click BuyCoinDoubler", "wait 0.1");
      Assert.Equal(0, (int) d.savedCoins.value);
      Assert.False(d.doubleCoinsPurchased.value);
      Assert.True(shown(s, "BuyCoinDoubler"));
      pay(s);
      s.run("click PackBuy 2", "wait 0.1");
      pay(s);
      s.run("click PackBuy 1", "wait 0.1");
      // Two paid packs, pack 2 then pack 1, add up to 6000 saved coins.
      Assert.Equal(6000, saved(s, "coins"));
      Assert.Contains("MenuCoins: 6000", s.run("show"));
      pay(s);
      s.run("click BuyCoinDoubler", "wait 0.1");
      Assert.True(d.doubleCoinsPurchased.value);
      // Once the doubler is owned, its button leaves the Coins panel.
      Assert.False(shown(s, "BuyCoinDoubler"));
      Assert.Equal("", s.exceptions);

      // A new session on the same prefs file still owns the doubler and still hides its button.
      var again = new GameSession(s.prefs);
      again.run("wait 0.5", "click Coins", "wait 0.5");
      Assert.True(dexLand(again).doubleCoinsPurchased.value);
      Assert.False(shown(again, "BuyCoinDoubler"));
      Assert.Equal("", again.exceptions);
    }

    [Fact]
    public void noAdsRefusedKeepsTheAdsAndPaidSuicidesThemAndHidesItsButton() {
      var s = start();
      s.run("wait 0.5", "click Settings", "wait 0.5", "click NoAds", "click SettingsClose", "wait 0.5");
      // The refused NoAds leaves ads on, so the two games log an interstitial.
      var log = logOf(() => { finishGame(s); finishGame(s); });
      Assert.Contains("Showing interstitial", log);
      s.run("click Settings", "wait 0.5");
      Assert.True(shown(s, "NoAds"));
      pay(s);
      // Paid, NoAds logs the ads shutting down and hides its own button.
      log = logOf(() => s.run("click NoAds", "wait 0.1"));
      Assert.Contains("ADS Suiciding", log);
      Assert.False(shown(s, "NoAds"));
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void anInterstitialIsShownAfterEachFinishedGameFromTheSecondOn() {
      var s = start();
      s.run("wait 0.5");
      // The first finished game logs no interstitial, the second and third one each.
      Assert.Equal(0, count(logOf(() => finishGame(s)), "Showing interstitial"));
      Assert.Equal(1, count(logOf(() => finishGame(s)), "Showing interstitial"));
      Assert.Equal(1, count(logOf(() => finishGame(s)), "Showing interstitial"));

      // On the fourth continue popup of the session, its ad button starts one ad, not one a popup.
      dynamic g = s.host.game;
      s.run("click Play", "hold left", "hold right");
      Assert.True(until(s, () => g.dead, 40));
      object popup = g.continuePopup;
      // The ad button is a private field of the popup, read through reflection and clicked through
      // its onClick event.
      dynamic watchAd = popup.GetType().GetField("watchAdButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
      Assert.Equal(1, count(logOf(() => watchAd.onClick.Invoke()), "Showing Incentivized View"));
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void moreGamesOpensTheConfigsLinkOnceTheConfigIsLoaded() {
      var s = start();
      s.run("wait 0.5", "click MoreGames");
      Assert.Null(s.call("UnityEngine.EngineHost", "lastOpenedUrl")); // the config loads after the first game
      // One finished game loads the config, after which MoreGames opens its link.
      finishGame(s);
      Assert.Contains("opened https://example.com/more-games\n", s.run("wait 0.5", "click MoreGames"));
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void offAndroidTheGameServiceIsNeverCalledAndItsButtonsAreHidden() {
      var s = start();
      dynamic g = s.host.game;
      s.run("wait 0.5");
      Assert.False(shown(s, "Highscores"));
      Assert.False(shown(s, "Achievements"));
      s.run("click Play");
      // Keeps the player invulnerable until a point is scored, then lets the next hit kill so
      // finishGame can end the run.
      Assert.True(until(s, () => { g.invulnerable = true; return g.score > 0; }));
      g.invulnerable = false;
      finishGame(s);
      Assert.True(saved(s, "highscoreA") > 0); // a new best: registerHighScore submits it
      // No call reached the game-service bridge client, though a new best was submitted.
      Assert.Empty((IEnumerable) s.call("com.beltelor.u3d_gps_bridge.Client", "calls"));
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void eventsReachFirebaseOnlyOnceTheConfigWhitelistsThem() {
      var s = start();
      var events = (IList) s.call("com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics.FirebaseAnalytics", "events");
      // Each recorded event's name is its _1 element, joined with spaces.
      string names() => string.Join(" ", events.Cast<dynamic>().Select(e => (string) e._1));
      s.run("wait 2.5"); // difficulty_selected (at start) and fps_avg (at 2 s) are reported, no whitelist yet
      Assert.Equal("", names());
      finishGame(s); // its score_achieved comes before the config
      finishGame(s);
      Assert.True(until(s, () => (float) s.call("UnityEngine.Time", "time") > 31, 40)); // keep_alive (30 s) is GA's only
      // Only the second game's score_achieved arrives, after the config has whitelisted it.
      Assert.Equal("score_achieved", names());
      dynamic score = events[0];
      // The event's parameters (_2) carry the difficulty name and the final score.
      Assert.Equal("Easy", score._2["difficulty"].ToString());
      Assert.Equal(s.host.game.score.ToString(), score._2["score"].ToString());
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void theDebugSequenceOpensTheConsoleAndItsDexlandEntriesRun() {
      var s = start();
      // Region r maps to x 270 when even and 810 when odd, and to y 1440 when below 2, else 480:
      // region 3 is (810, 480). Each touch is held 0.05 s.
      string touches(params int[] regions) => string.Concat(regions.Select(r =>
        s.run($"touch {(r % 2 == 0 ? 270 : 810)} {(r < 2 ? 1440 : 480)}", "wait 0.05", "untouch", "wait 0.05")));
      s.run("wait 0.5");
      touches(0, 1, 3, 1, 0, 2, 3, 3, 2, 3); // a wrong touch in the sequence
      Assert.False(shown(s, "Dexland/Coins"));
      // The correct nine-touch sequence opens the console with the Dexland entries.
      touches(0, 1, 3, 1, 0, 2, 3, 2, 3);
      foreach (var entry in new[] { "Fps toggle", "Delete coins", "Tutorial toggle", "Coins", "Unlock difficulties" })
        Assert.True(shown(s, "Dexland/" + entry), entry);
      s.run("click Dexland/Coins");
      // The Coins entry saves 501337 coins and the menu shows them.
      Assert.Equal(501337, saved(s, "coins"));
      Assert.Contains("MenuCoins: 501337", s.run("show"));
      s.run("click Dexland/Delete coins");
      Assert.Equal(0, saved(s, "coins"));
      // Closing the console removes its entries from the buttons.
      s.run("click Close", "wait 0.1");
      Assert.False(shown(s, "Dexland/Coins"));
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void eachWorldThemesItsObstaclesAndBackgroundAndEasyFadesTheNightIn() {
      var s = start("\"highscoreA\":80");
      dynamic g = s.host.game, world = component(s, "WorldBackground", "Code.Data.ObstacleTheme");
      dynamic night = component(s, "BackgroundFadedIn", "UnityEngine.SpriteRenderer");
      s.run("wait 0.5", "click Play", "wait 5");
      // On Easy the night background is active and its alpha grows with each spawn.
      Assert.True(night.gameObject.activeSelf);
      Assert.True((int) g.spawner.obstaclesSpawned > 0);
      // Alpha should be spawns / 30, e.g. 6 spawns give 0.2, with one spawn's worth of slack.
      Assert.Equal((float) g.spawner.obstaclesSpawned / 30, (float) night.color.a, 1 / 30.0 + 1e-6); // a spawn may follow the fade in a frame
      Assert.Equal("world-easy", world.renderer.sprite.name);
      finishGame(s);
      s.run("click Settings", "wait 0.5", "click DifficultyRight", "click SettingsOK", "wait 0.5");
      // After switching to Medium the night background is off and both world renderers show the
      // Medium sprite.
      Assert.False(night.gameObject.activeSelf);
      Assert.Equal("world-medium world-medium", $"{world.renderer.sprite.name} {world.renderer2.sprite.name}");
      s.run("click Play", "wait 5");
      // All PooledData objects of the session, through EngineHost.allObjects made generic at run
      // time.
      var obstacles = s.type("UnityEngine.EngineHost").GetMethod("allObjects").MakeGenericMethod(s.type("Code.Data.PooledData"))
        .Invoke(null, null) as IList;
      // Only active obstacles that have a theme count; each must show the Medium spikes on both
      // renderers.
      var themes = obstacles.Cast<dynamic>().Where(o => o.obstacleTheme != null && o.gameObject.activeInHierarchy).ToList();
      Assert.NotEmpty(themes);
      foreach (var o in themes) Assert.Equal("spikes-medium spikes-medium", $"{o.obstacleTheme.renderer.sprite.name} {o.obstacleTheme.renderer2.sprite.name}");
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void theBackKeyGoesToWorldSelectWhereAnOpenWorldIsChosenThenAsksToQuitHidesTheShownPromptAndYesQuits() {
      var s = start("\"highscoreA\":80,\"highscoreB\":33");
      // One back press: escape held for 0.05 s, then released.
      string back() => s.run("hold escape", "wait 0.05", "release escape");
      s.run("wait 0.5");
      back();
      s.run("wait 0.5");
      var worlds = s.run("show");
      Assert.Contains("panels: WorldSelect\n", worlds);
      // With highscoreA 80 and highscoreB 33, Hard is labelled locked and Medium carries no lock
      // label.
      Assert.Contains("WorldHardLockedLabel: Locked", worlds);
      Assert.DoesNotContain("WorldMediumLockedLabel", worlds);
      s.run("click WorldHard", "wait 0.5"); // locked: nothing happens
      // Clicking the locked world changes nothing: the dumps match from the second line on.
      Assert.Equal(worlds.Substring(worlds.IndexOf('\n')), s.run("show").Substring(worlds.IndexOf('\n')));
      s.run("click WorldMedium", "wait 0.5");
      var menu = s.run("show");
      Assert.Contains("panels: Menu\n", menu);
      Assert.Contains("Difficulty: Medium\n", menu);
      Assert.Contains("BestScore: 33\n", menu);
      // Playing in the chosen world draws Medium spikes.
      Assert.Contains("[spikes-medium]", s.run("click Play", "wait 5", "show"));
      s = new GameSession(s.prefs);
      // A new session on the same prefs keeps Medium as the saved difficulty.
      Assert.Contains("Difficulty: Medium\n", s.run("wait 0.5", "show"));
      back();
      s.run("wait 0.5");
      Assert.Contains("panels: WorldSelect\n", s.run("show"));
      back();
      // The second press comes while the quit prompt still fades in, and is ignored.
      back(); // while the prompt still fades in: ignored
      s.run("wait 0.5");
      Assert.Contains("PopupTitle: Quit?", s.run("show"));
      back();
      s.run("wait 0.5");
      // A back press while the prompt is shown hides it.
      Assert.DoesNotContain("Quit?", s.run("show"));
      back();
      s.run("wait 0.5", "click PopupLeft");
      // Yes on the quit prompt sets the host's quit flag.
      Assert.True((bool) s.host.quit); // the start ends
      Assert.Equal("", s.exceptions);
    }
  }
}
