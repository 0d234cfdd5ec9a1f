// One test a job (GUIDE jobs 1-8), played through the example's host on the game's own code, with the
// harmless mistake each job checks for.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Dexland.Tests {
  /// <summary>
  /// Plays the game end to end through a GameSession. Each test writes a fresh PlayerPrefs JSON
  /// file to the temp folder and starts a session on it. It then sends text commands (click, hold,
  /// touch, wait, show) through run and checks three things: the screen dump, live objects reached
  /// through dynamic and reflection, and the prefs file read back from disk. Helpers cover the
  /// recurring moves: stepping time until a condition holds, keeping the player invulnerable,
  /// calling a power-up pickup directly and reading the reactive speed. Every test ends by
  /// asserting that the session recorded no exception text.
  /// </summary>
  public class JobTests1To8 {
    /// <summary>
    /// Instance members that are not public, needed to reach manageCallback and the coin spawner's
    /// onScreenObjects list.
    /// </summary>
    const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    // A session on PlayerPrefs that start with the given ints and strings (JSON members), its spawns
    // seeded so that each run meets the same obstacles and pickups.
    static GameSession start(string ints, string strings = "") {
      // A new Guid in the file name gives every session its own prefs file, so no test reads
      // another's saves.
      var prefs = Path.Combine(Path.GetTempPath(), $"dexland-{Guid.NewGuid():N}.prefs");
      // Doubled braces are literal braces in the interpolated string, so start("\"coins\":5")
      // writes {"ints":{"coins":5},"strings":{}}; empty arguments give empty objects.
      File.WriteAllText(prefs, $"{{\"ints\":{{{ints}}},\"strings\":{{{strings}}}}}");
      var s = new GameSession(prefs);
      s.call("UnityEngine.Random", "InitState", 1);
      return s;
    }

    /// <summary>
    /// Re-reads the whole file on each call, so it sees what the game last wrote to disk;
    /// GetProperty throws KeyNotFoundException for a key that was never saved.
    /// </summary>
    static JsonElement saved(GameSession s, string key, string kind = "ints") =>
      JsonDocument.Parse(File.ReadAllText(s.prefs)).RootElement.GetProperty(kind).GetProperty(key);

    /// <summary>
    /// Reads the static member i of Dependencies.DexLand through the session; the tests then use
    /// its savedCoins and doubleCoinsPurchased.
    /// </summary>
    static dynamic dexLand(GameSession s) => s.call("Dependencies.DexLand", "i");

    // Steps `step` seconds at a time until cond holds (at most max seconds); false if it never did.
    static bool until(GameSession s, Func<bool> cond, float max = 20, float step = 0.05f) {
      // The condition is checked before each step, so one that already holds costs no time; with
      // the defaults that is at most 400 steps of 0.05 s.
      for (var t = 0f; t < max; t += step) {
        if (cond()) return true;
        // Invariant formatting keeps the decimal point a dot in any culture, giving "wait 0.05"
        // and never "wait 0,05".
        s.run(FormattableString.Invariant($"wait {step}"));
      }
      // One last check after the final step, so a condition met during the last wait still counts.
      return cond();
    }

    // Plays until the tutorial's narrator says text.
    static void untilSaid(GameSession s, string text) {
      object game = s.host.game;
      // Tutorial is a type of the game's assembly, known only through s.type, so the generic
      // GetComponent<Tutorial>() is built and invoked by reflection.
      var tutorial = game.GetType().GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(s.type("Tutorial")).Invoke(game, null);
      dynamic narrator = tutorial.GetType().GetField("narrator").GetValue(tutorial);
      // Polls every 0.1 s for up to 20 s and fails the test with the expected text if the narrator
      // never shows it.
      Assert.True(until(s, () => narrator.text == text, 20, 0.1f), $"never said: {text}");
    }

    // Plays on, made invulnerable again every 0.1 s (a power-up's end clears it).
    static void playSafe(GameSession s, float seconds) {
      // Takes ceil(seconds / 0.1) steps; the 0.01 margin stops float drift from adding one, e.g.
      // 3.6 gives 36 steps of 0.1 s.
      for (var t = 0f; t < seconds - 0.01f; t += 0.1f) {
        s.host.game.invulnerable = true;
        s.run("wait 0.1");
      }
    }

    // What a power-up's pickup calls: CollectableManager.manageCallback with the scene's power-up of that name.
    static void pickUp(GameSession s, string name) {
      object manager = s.host.game.spawner.collectableManager;
      object data = null;
      // Scans every power-up data and keeps the last whose name matches; with no match, null is
      // passed to manageCallback.
      foreach (var d in s.host.game.spawner.collectableManager.powerUpSpawner.powerUpDatas) if (d.name == name) data = d;
      // manageCallback is not public, so it is invoked through the hidden flags with the chosen
      // data as its only argument.
      manager.GetType().GetMethod("manageCallback", hidden).Invoke(manager, new[] { data });
    }

    static float x(dynamic rigid) => rigid.transform.position.x;

    // The spawner's speed (an IRxVal, whose value dynamic does not see).
    static float speed(GameSession s) {
      object rx = s.host.game.spawner.calculatedSpeed;
      // The first interface of the value that declares a value property supplies the getter, and
      // the result is unboxed to float.
      return (float) rx.GetType().GetInterfaces().Select(i => i.GetProperty("value")).First(p => p != null).GetValue(rx);
    }

    [Fact]
    public void startShowsSavedCoinsBestOfSavedDifficultyAndLastSkinOrTheDefaultForAnUnknownOne() {
      // Difficulty 1 is Medium, so the menu must show highscoreB (42) rather than highscoreA (7)
      // as the best.
      var s = start("\"coins\":1234,\"highscoreA\":7,\"highscoreB\":42,\"difficulty\":1", "\"skin-last\":\"dexland.skin.lava\"");
      var screen = s.run("wait 0.2", "show");
      foreach (var shown in new[] { "MenuCoins: 1234", "BestScore: 42", "Difficulty: Medium", "skin Lava" }) Assert.Contains(shown, screen);
      Assert.Equal("", s.exceptions);
      // A second session whose last skin names an id no skin has must fall back to Classic.
      s = start("", "\"skin-last\":\"dexland.skin.gone\"");
      Assert.Contains("skin Classic", s.run("wait 0.2", "show"));
    }

    [Fact]
    public void aRunFollowsKeysAndTouchesScoresPassedObstaclesAndSpeedsUpAtTheSeparator() {
      var s = start("\"tutorial_passed\":1");
      s.call("UnityEngine.Random", "InitState", 1);
      dynamic g = s.host.game, cam = s.call("UnityEngine.Camera", "main");
      g.spawner.collectableManager.powerUpSpawner.powerUpDatas.Clear(); // no power-up to change the speed
      s.run("click Play", "hold left", "wait 0.6");
      // Holding left for 0.6 s carries both halves past x = -2 and draws the camera left of -0.2.
      Assert.True(x(g.mover.leftRigid) < -2 && x(g.mover.rightRigid) < -2 && cam.transform.position.x < -0.2f);
      // A touch on the right side (x 1000) overrides the released key and moves the left half past
      // x = 2.
      s.run("release left", "touch 1000 300", "wait 0.6");
      Assert.True(x(g.mover.leftRigid) > 2 && cam.transform.position.x > 0.2f);
      s.run("touch 100 300", "touch 1000 1800", "wait 0.6"); // a touch in the top quarter steers nothing
      // With one touch on each side, the left half comes back to within 0.3 of the centre.
      Assert.True(Math.Abs(x(g.mover.leftRigid)) < 0.3f);
      s.run("untouch");
      var kinds = new System.Collections.Generic.HashSet<string>();
      string screen;
      float speedAt9 = 0;
      // Up to 400 steps of 0.1 s, or 40 s of invulnerable play; each step collects the obstacle
      // kinds named in the dump and stops once the level separator's y is below -3.6.
      for (var t = 0; ; t++) {
        Assert.True(t < 400, "no separator passed");
        playSafe(s, 0.1f);
        // Overwritten on every step while nine obstacles have spawned, so it holds the last speed
        // seen before the tenth.
        if (g.spawner.obstaclesSpawned == 9) speedAt9 = speed(s);
        screen = s.run("show");
        foreach (Match m in Regex.Matches(screen, @"(\w+Obstacle)\[")) kinds.Add(m.Groups[1].Value);
        var sep = Regex.Match(screen, @"LevelSeparator \(0\.00, (-?[\d.]+)\)");
        if (sep.Success && float.Parse(sep.Groups[1].Value) < -3.6f) break;
      }
      Assert.False(g.dead);
      Assert.Equal(10, (int) g.score); // ten obstacles passed; the separator scores nothing
      Assert.Equal(4f, speedAt9);
      // The separator multiplies the speed by 1.08: 4 becomes 4.32, compared to three decimals.
      Assert.Equal(4 * 1.08f, speed(s), 3);
      Assert.True(kinds.Count >= 3, string.Join(",", kinds));
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void aHitOffersAContinueFor100Then200ThenTimesOutWithTooFewCoinsSavingTheBestAndUnlockingMedium() {
      // 350 coins pay the continues at 100 and 200, which leaves 50, too few for the third.
      var s = start("\"tutorial_passed\":1,\"coins\":350");
      dynamic g = s.host.game, coins = dexLand(s).savedCoins;
      s.run("click Play", "hold left", "hold right"); // split: the outer obstacles hit
      foreach (var price in new[] { 100, 200 }) {
        Assert.True(until(s, () => g.dead));
        Assert.Contains($"ContinuePrice: {price}", s.run("show"));
        // Read as an int before the click, so the check below compares it with the value after
        // paying.
        int before = coins.value;
        s.run("click Continue");
        Assert.Equal(before - price, (int) coins.value);
        Assert.False(g.dead);
      }
      // Set directly so that the run ends with the score the best and the Medium unlock below are
      // checked against.
      g.score = 76;
      Assert.True(until(s, () => g.dead));
      // Taken at the moment of death, before the popup times out and the menu shows the best.
      int best = g.score;
      Assert.Contains("ContinuePrice: Not enough coins", s.run("show"));
      // With too few coins, run answers the Continue click with some text instead of resuming the
      // run.
      Assert.NotEqual("", s.run("click Continue"));
      // The 4.5 s wait lets the continue popup time out and the menu come back.
      var screen = s.run("release left", "release right", "wait 4.5", "show");
      foreach (var shown in new[] { $"BestScore: {best}", "Medium unlocked!", "buttons: Difficulty Play" }) Assert.Contains(shown, screen);
      // No difficulty is saved, so the best goes to the Easy key, highscoreA.
      Assert.Equal(best, saved(s, "highscoreA").GetInt32());
      Assert.Equal(1, saved(s, "med_unlocked").GetInt32());
      Assert.Equal(0, saved(s, "hard_unlocked").GetInt32());
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void coinsArePickedUpIntoTheSavedCoinsTwiceWithTheDoublerAndPulledOnlyByTheMagnet() {
      var s = start("\"tutorial_passed\":1");
      dynamic g = s.host.game, d = dexLand(s);
      object spawner = g.spawner.collectableManager.coinSpawner;
      // The coin spawner's private list of live coins; the newest spawn is its last entry.
      var onScreen = (IList) spawner.GetType().GetField("onScreenObjects", hidden).GetValue(spawner);
      // List<Transform> must be built from the game's Transform type, so it is made generically at
      // run time.
      var list = (IList) Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(s.type("UnityEngine.Transform")));
      list.Add(g.mover.centerMagnet); // local (0, 0): a coin right at the position given
      // Spawns one coin (as an obstacle spawns its own) at the magnet point, plays on; returns (value, coins gained).
      (int, int) coinAt(dynamic at) {
        int before = d.savedCoins.value;
        ((dynamic) spawner).spawnCoins(at, (dynamic) list, true);
        // The coin just spawned is taken as the last entry of onScreenObjects.
        dynamic coin = onScreen[onScreen.Count - 1];
        int value = coin._collectable.data.value;
        s.run("wait 0.6");
        return (value, d.savedCoins.value - before);
      }
      s.run("click Play", "hold left", "wait 0.6"); // both halves on the left, before the first obstacle comes
      var (v, gained) = coinAt(g.mover.leftMagnet);
      Assert.Equal(v, gained);
      // Turning the doubler on makes every later pickup worth twice the coin's value.
      d.doubleCoinsPurchased.value = true;
      (v, gained) = coinAt(g.mover.leftMagnet);
      Assert.Equal(2 * v, gained);
      Assert.Equal(0, coinAt(g.mover.centerMagnet).Item2); // out of reach
      // Picking up the Magnet lets the coin at the centre point be pulled in, still doubled.
      pickUp(s, "Magnet");
      (v, gained) = coinAt(g.mover.centerMagnet);
      Assert.Equal(2 * v, gained);
      // The coins written to disk must equal the live value after all pickups.
      Assert.Equal((int) d.savedCoins.value, saved(s, "coins").GetInt32());
      Assert.False(g.dead);
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void powerUpsLastByDifficultyRenewOnTheSameOneFlipTheControlsAndAShieldHitBlinks() {
      var s = start("\"tutorial_passed\":1,\"difficulty\":1"); // Medium: slow motion 6 s, camera flip 6 s
      dynamic g = s.host.game, cam = s.call("UnityEngine.Camera", "main");
      s.run("click Play");
      pickUp(s, "SlowMotion");
      // The first Slow motion pickup; its description shows within 0.4 s.
      Assert.Contains("PowerupDescription: Slow motion", s.run("wait 0.4", "show"));
      playSafe(s, 3.6f);
      // Renewed 4.0 s after the first pickup (0.4 + 3.6 s).
      pickUp(s, "SlowMotion");
      playSafe(s, 4);
      Assert.Equal(0.65f, (float) g.spawner.speedMultiplier.value); // renewed at 4 s, so on past 6 s
      // 10.5 s after the first pickup, 6.5 s after the renewal: Medium's 6 s have passed, so the
      // multiplier is back to 1.
      playSafe(s, 2.5f);
      Assert.Equal(1f, (float) g.spawner.speedMultiplier.value);

      pickUp(s, "CameraFlip");
      playSafe(s, 1.1f);
      s.run("hold left");
      playSafe(s, 0.8f);
      // 1.9 s into the flip, holding left moves the left half to the right, past x = 2.
      Assert.True((bool) s.call("Code.Controls", "inverted") && x(g.mover.leftRigid) > 2);
      // The flipped camera is turned 180 degrees about z, checked to one decimal.
      Assert.Equal(180f, (float) cam.transform.eulerAngles.z, 1);
      playSafe(s, 3.5f); // 5.4 s: Easy's 5 s are over, Medium's 6 not
      Assert.True((bool) s.call("Code.Controls", "inverted"));
      playSafe(s, 1);
      // 6.4 s after pickup the flip has ended and the controls are normal again.
      Assert.False((bool) s.call("Code.Controls", "inverted"));

      pickUp(s, "Shield");
      // With left still held, holding right too splits the halves into the outer obstacles.
      s.run("hold right");
      // A shield hit blinks the left part inactive; the wait allows up to 9 s for it.
      Assert.True(until(s, () => !g.mover.binding.leftPart.gameObject.activeSelf, 9), "no shield hit blinked");
      Assert.True(g.invulnerable && !g.dead);
      s.run("release left", "release right", "wait 2.1");
      // 2.1 s after the hit, with no playSafe renewing it, invulnerability has run out.
      Assert.False(g.invulnerable);
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void theFirstPlayTeachesLeftRightBothAndReleaseIgnoringTheWrongKeyThenTheLegendRepeatsIt() {
      // No saved keys, so tutorial_passed is unset and Play starts the tutorial.
      var s = start("");
      dynamic g = s.host.game;
      s.run("click Play");
      untilSaid(s, "Hold left\nto move left");
      // The wrong key held for 2 s leaves the first instruction on screen; the dump prints its
      // line break as " / ".
      Assert.Contains("Narrator: Hold left / to move left", s.run("hold right", "wait 2", "show"));
      s.run("release right", "hold left");
      untilSaid(s, "Excellent!");
      s.run("release left", "hold right");
      untilSaid(s, "Fantastic!");
      s.run("hold left");
      untilSaid(s, "Nice one!");
      s.run("release left", "release right");
      untilSaid(s, "Great!");
      // After the last praise the spawner waits, then starts within 10 s.
      Assert.False(g.spawner.playing);
      Assert.True(until(s, () => g.spawner.playing, 10));
      Assert.Equal(1, saved(s, "tutorial_passed").GetInt32());

      // A new session on the same prefs file: with the tutorial saved as passed, Play starts the
      // spawner at once.
      s = new GameSession(s.prefs);
      s.run("click Play");
      Assert.True(s.host.game.spawner.playing);
      s = new GameSession(s.prefs);
      // From the Legend panel the tutorial replays from its welcome line, with the spawner
      // stopped.
      s.run("click Legend", "click LegendTutorial");
      untilSaid(s, "Welcome");
      Assert.False(s.host.game.spawner.playing);
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void settingsCloseRestoresOkSavesAndSwitchesTheWorldAndALockedDifficultyIsDimmedWithoutOk() {
      // Medium's best (5) differs from Easy's (80), so the menu shows which best belongs to the
      // saved difficulty.
      var s = start("\"highscoreA\":80,\"highscoreB\":5");
      dynamic g = s.host.game;
      s.run("click Settings", "click Sound", "click Music", "click DifficultyRight");
      Assert.True(g.startSound.mute && g.music.mute);
      // Closing without OK undoes the sound, music and difficulty changes made since Settings
      // opened.
      s.run("click SettingsClose");
      Assert.False(g.startSound.mute || g.music.mute);
      Assert.Contains("Difficulty: Easy", s.run("show"));

      // Two steps right from Easy reach Hard, which is still locked.
      s.run("click Settings", "click DifficultyRight", "click DifficultyRight");
      var screen = s.run("show");
      Assert.Contains("DifficultyLock: Score 100 on Medium to unlock", screen);
      Assert.DoesNotContain("SettingsOK", screen);
      // The locked difficulty's text is dimmed to alpha 0.25 and no OK button is offered.
      Assert.Equal(0.25f, (float) g.settingsPanel.difficultyText.color.a);
      // One step back to Medium and a single Sound toggle (off) before OK, so the saves read
      // difficulty 1, sound-on 0, music-on 1.
      s.run("click DifficultyLeft", "click Sound", "click SettingsOK", "wait 0.4");
      Assert.Equal(1, saved(s, "difficulty").GetInt32());
      Assert.Equal(0, saved(s, "sound-on").GetInt32());
      Assert.Equal(1, saved(s, "music-on").GetInt32());
      screen = s.run("show");
      Assert.Contains("Difficulty: Medium", screen);
      Assert.Contains("BestScore: 5", screen);
      // Choosing Medium makes the active spawner the second entry of spawners.
      Assert.Same(g.spawners[1], g.spawner);
      Assert.Equal("", s.exceptions);
    }

    [Fact]
    public void theSkinListPreviewsTheMiddleItemCoinsBuy2500Then5000TheStoreRefusesUntilPaidAndOkKeepsTheSkin() {
      var s = start("\"coins\":3000,\"tutorial_passed\":1");
      dynamic g = s.host.game;
      s.run("click ChooseSkin", "wait 0.2");
      Assert.Contains("SkinSelectOKText: OK", s.run("show"));
      Assert.Equal("SkinClassic(Clone)", (string) g.skinSelectScreen.selectedParent.GetChild(0).name); // the first item, in the middle
      s.run("scroll 340", "wait 1.1"); // the second item (Neon) to the middle, past the enlarged first
      // Neon is not owned yet, so the OK button reads Unlock, while the background already
      // previews Neon.
      Assert.Contains("SkinSelectOKText: Unlock", s.run("show"));
      Assert.Equal("SkinNeon(Clone)", (string) g.skinSelectScreen.selectedParent.GetChild(0).name);
      Assert.Equal("Neon-background", (string) g.uiBinding.background.sprite.name);
      s.run("click SkinSelectOK", "click BuyWithCoins", "wait 0.3");
      Assert.Contains("SkinCoinPrice: 2500", s.run("show"));
      s.run("click ConfirmLeft", "wait 0.3");
      // Buying Neon for 2500 coins leaves 3000 - 2500 = 500 saved.
      Assert.Equal(500, saved(s, "coins").GetInt32());
      Assert.Contains("SkinSelectOKText: OK", s.run("show"));

      s.run("scroll 400", "wait 0.2", "click SkinSelectOK"); // Lava: 5000 coins now, too many
      var screen = s.run("show");
      Assert.Contains("SkinCoinPrice: 5000", screen);
      Assert.DoesNotContain("BuyWithCoins", screen);
      s.run("click BuyWithCash", "wait 0.3");
      // Without payNextPurchase the store refuses the cash purchase and Lava stays unbought (0).
      Assert.Equal(0, saved(s, "skin_purchased|dexland.skin.lava").GetInt32());
      // Lets the store accept the next purchase, so the second cash click buys Lava.
      s.call("AppStore.Store", "payNextPurchase");
      s.run("click BuyWithCash", "wait 0.3");
      Assert.Contains("SkinSelectOKText: OK", s.run("show"));
      Assert.Contains("skin Lava", s.run("click SkinSelectOK", "show"));
      Assert.Equal("dexland.skin.lava", saved(s, "skin-last", "strings").GetString());
      // The cash purchase leaves the 500 coins untouched.
      Assert.Equal(500, saved(s, "coins").GetInt32());

      // With the second skin, grinding at the left edge brings the grind sound up to its full volume (0.5).
      s.run("click Play", "hold left");
      playSafe(s, 3);
      // After 3 s pressed to the left edge the grind volume lies between 0.45 and its full 0.5.
      Assert.InRange((float) g.grindSound.volume, 0.45f, 0.5f);
      Assert.Equal("", s.exceptions);
    }
  }
}
