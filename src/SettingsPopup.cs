/*
 * Lets the player choose sound, music and difficulty, and holds each choice as a pair: a stored
 * preference and a live reactive value that the controls edit. OK and confirmDifficulty write the
 * live values to the preferences and report the difficulty. Closing any other way restores the
 * live values from the preferences. init builds the pairs and wires the buttons, unlock rules and
 * no-ads button. OnEnable resets the shown difficulty to the stored one each time the popup opens.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Dependencies;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopup : PopupBase, IMB_OnEnable {
  
  public List<AudioSource> music;
  public List<AudioSource> sounds;

  public Button noAdsButton;
  public Button leftArrow;
  public Button rightArrow;
  public Button soundToggle;
  public Button musicToggle;
  public Button okButton;
  public Text difficultyText;
  public Text lockText;

  /// <summary>
  /// _1 is the stored preference and _2 is the live value the controls change.
  /// </summary>
  private Tpl<PrefVal<bool>, RxRef<bool>> soundOn;
  private Tpl<PrefVal<bool>, RxRef<bool>> musicOn;
  private Tpl<PrefVal<int>, RxRef<DifficultyData>> difficulty;

  private Act<DifficultyData> _onDifficultyChosen;
  private IAPInitializer _iap;

  private float offOpacity = 0.4f;
  public List<DifficultyData> difficulties = new List<DifficultyData>();

  public void init(Act<DifficultyData> onDifficultyChosen, IAPInitializer iap) {
    init(_ => cancelSettings());
    _onDifficultyChosen = onDifficultyChosen;
    _iap = iap;

    soundOn = new Tpl<PrefVal<bool>, RxRef<bool>>(
      PrefVal.player.boolean("sound-on", true),
      new RxRef<bool>(PrefVal.player.boolean("sound-on", true).value)
    );

    musicOn = new Tpl<PrefVal<bool>, RxRef<bool>>(
      PrefVal.player.boolean("music-on", true),
      new RxRef<bool>(PrefVal.player.boolean("music-on", true).value)
    );

    // The stored difficulty is used as an index into difficulties, so it must stay below the
    // list's count.
    var pref = PrefVal.player.integer("difficulty", 0);
    difficulty = new Tpl<PrefVal<int>, RxRef<DifficultyData>>(
      pref,
      new RxRef<DifficultyData>(difficulties[pref.value])
    );

    // Reports the stored difficulty at once, so the game uses it before the popup is ever opened.
    _onDifficultyChosen(difficulties[difficulty._1.value]);

    setSounds(soundToggle, soundOn._2, sounds);
    setSounds(musicToggle, musicOn._2, music);

    // The second difficulty unlocks when the first highscore reaches 75, and the third when the
    // second highscore reaches 100.
    difficultyUnlock(difficulties[0], 0, DexLand.i.highscores[0]);
    difficultyUnlock(difficulties[1], 75, DexLand.i.highscores[0]);
    difficultyUnlock(difficulties[2], 100, DexLand.i.highscores[1]);

    initDifArrow(rightArrow, 1);
    initDifArrow(leftArrow, -1);

    difficulty._2.subscribe(setDifficultyText);

    okButton.onClick.AddListener(() => {
      confirmSettings();
      disableScreen();
    });

    // Hides the no-ads button while the ads flag is true.
    iap.adsSuicided.subscribe(suicided => {
      noAdsButton.gameObject.SetActive(!suicided);
    });

    // The click handler is added only once billing support is known, and it passes that result to
    // the purchase.
    iap.tlpGame.iab.billingSupported.onComplete(supported => {
      noAdsButton.onClick.AddListener(() => _iap.buyNoAds(supported));
    });
  }

  void difficultyUnlock(DifficultyData dif, int scoreToUnlock, IRxVal<int> prevHighScore) {
    // Maps the highscore to whether it meets the threshold and writes that to the difficulty's
    // unlocked flag.
    var highscore = prevHighScore.map(val => val >= scoreToUnlock);
    highscore.subscribe(val => {
      dif.unlocked.value = val;
    });
  }

  void initDifArrow(Button arrow, int iter) {
    int lvlCount = difficulties.Count;
    arrow.onClick.AddListener(() => {
      difficulty._2.value = nextDifficulty(iter, lvlCount);
    });
  }

  /// <summary>
  /// A locked difficulty is dimmed to 0.25 alpha, shows its unlock hint and hides OK, so it cannot
  /// be confirmed.
  /// </summary>
  private void setDifficultyText(DifficultyData dif) {
    difficultyText.text = dif.name;
    difficultyText.applyAlpha(dif.unlocked.value ? 1f : 0.25f);
    lockText.gameObject.SetActive(!dif.unlocked.value);
    lockText.text = dif.unlockDescription;
    okButton.gameObject.SetActive(dif.unlocked.value);
    if (dif.unlocked.value) difficulty._2.value = dif;
  }
  /// <summary>
  /// Wraps around in both directions: with three difficulties, going left from 0 gives index 2 and
  /// going right from 2 gives 0. The current id is used as the position, so ids must match list
  /// indexes.
  /// </summary>
  private DifficultyData nextDifficulty(int iter, int max) {
    int current = difficulty._2.value.id;
    int next = current + iter;
    if (next < 0) return difficulties[max - 1];
    else if (next >= max) return difficulties[0];
    else return difficulties[next];
  }

  /// <summary>
  /// Applies the current state once and again on every change. The button only flips the live
  /// value, so nothing is stored until the settings are confirmed.
  /// </summary>
  private void setSounds(Button button, RxRef<bool> isOn, List<AudioSource> sources) {
    enableSounds(button, sources, isOn.value);

    isOn.subscribe(on => enableSounds(button, sources, on));

    button.onClick.AddListener(() => {
      isOn.value = !isOn.value;
    });
  }

  private void enableSounds(Button button, List<AudioSource> sources, bool isOn) {
    var image = button.GetComponent<Image>();
    var cl = image.color;
    // Off state shows the button at 0.4 alpha and mutes every listed source.
    float opacity = isOn ? 1f : offOpacity;
    image.color = new Color(cl.r, cl.g, cl.b, opacity);
    foreach (var source in sources) {
      source.mute = !isOn;
    }
  }

  public void OnEnable() {
    difficulty._2.value = difficulties[difficulty._1.value];
  }

  /// <summary>
  /// Confirms dif as OK does, for a choice made outside the popup (the world select).
  /// </summary>
  public void confirmDifficulty(DifficultyData dif) {
    difficulty._2.value = dif;
    confirmSettings();
  }

  private void confirmSettings() {
    // Difficulty is stored as its id, which init and cancelSettings read back as a list index.
    confirmSetting(difficulty._1, difficulty._2.value.id);
    confirmSetting(soundOn._1, soundOn._2.value);
    confirmSetting(musicOn._1, musicOn._2.value);
    _onDifficultyChosen(difficulty._2.value);
  }

  /// <summary>
  /// Puts the stored values back into the live refs, which updates the toggles and difficulty text
  /// through their subscriptions.
  /// </summary>
  private void cancelSettings() {
    cancelSetting(difficulties[difficulty._1.value], difficulty._2);
    cancelSetting(soundOn._1.value, soundOn._2);
    cancelSetting(musicOn._1.value, musicOn._2);
  }

  private void confirmSetting<A>(PrefVal<A> pref, A setting) {
    pref.value = setting;
  }

  private void cancelSetting<A>(A value, RxRef<A> setting) {
    setting.value = value;
  }
}
