/*
 * Runs a single-player session of an obstacle game in Unity, from the menus through a run, death,
 * the continue offer and back to the menu. Start wires every button, popup and reactive
 * subscription. The reactive refs _score and _dead are the shared state: the dead flag drives
 * music volume, the magnet mover and the highscore pulse, and the score feeds both the HUD and the
 * menu labels. A run starts in playClicked, optionally through the tutorial. startPlaying then
 * resets the player and the spawner picked by setupWorld, and obstacle triggers from the skin's
 * colliders end the run in die. die offers a paid continue; declining returns to the menu, and
 * watchDeath records the result once the spawner has slowed down.
 */
using System;
using System.Collections;
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Components.Forwarders;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Iter;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Threads;
using com.beltelor.LORVARELLib.Tween;
using com.beltelor.LORVARELLib.Utilities;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Screens;
using static PowerUpPrefab;
using Code;
using Code.Gameplay;
using Dependencies;
using Assets.Code.UI.SkinsUI.Model;
using _Build;
using TypeSafe;

[RequireComponent(typeof(MoveTowardsMagnet))]
public class PlayerState : MonoBehaviour, IMB_Start, IMB_Awake, IMB_Update {
  public const float tweenTime = .35f;
  public const string PP_TUTORIAL_PASSED = "tutorial_passed";

  [SerializeField]
  DexlandIAPs iaps;

  /// <summary>
  /// Indexed by worldId; setupWorld copies the chosen entry into spawner, which Update and every
  /// run step use.
  /// </summary>
  public ObstacleSpawner[] spawners;
  [NonSerialized]
  public ObstacleSpawner spawner;
  public HUDFPS hudFPS;
  public Text menuScoreLabel, menuCoinLabel, highScoreLabel, highScoreTextLabel, difficultyLabel;
  public Button moreGamesButton, highscoresButton, achievementsButton, noAdsButton;
  public Button chooseSkinButton;
  public Button settingsButton, coinButton, legendButton, playAgainButton;
  public InGamePanel inGamePanel;
  public CanvasGroup menuPanel, worldSelectPanel, unlockedMedPopup, unlockedHardPopup, inGamePanelParent;
  public SkinSelectScreen skinSelectScreen;
  public PopupPanel popupPanel;
  public SettingsPopup settingsPanel;
  public ContinuePopup continuePopup;
  [SerializeField]
  LegendPopup legendPopup;
  [SerializeField]
  BuyCoinsPanel buyCoinsPanel;

  public Camera mainCamera;
  public AudioSource music, startSound, deathSound, levelMarkerPassedSound, grindSound, powerupSound, coinSound;
  public FRange levelMarkerPassedPitch;
  public float deathSpeedThreshold, deathSmashForce, menuMusicVolume, inGameMusicVolume;
  public PulseConfig pulseConfig;

  public WorldButton worldA;
  public WorldButton worldB;
  public WorldButton worldC;

  public UIBinding uiBinding;

  public GameObject player;
  public GameObject loadingScreen;
  public GameObject coinPlusIcon;

  [SerializeField]
  public MoveTowardsMagnet mover;

  GoTweenFlow highscorePulseFlow;
  protected Subject<Unit> _collidedWithObstacle = new Subject<Unit>();
  protected Subject<Unit> _died = new Subject<Unit>();
  /// <summary>
  /// Pushes on every obstacle contact, including while invulnerable, before the death check in
  /// onTrigger.
  /// </summary>
  public com.beltelor.LORVARELLib.Reactive.IObservable<Unit> collidedWithObstacle { get { return _collidedWithObstacle; } }
  public com.beltelor.LORVARELLib.Reactive.IObservable<Unit> died { get { return _died; } }
  /// <summary>
  /// Holds at most one pending unlock popup; watchDeath shows it after the next finished run and
  /// clears it.
  /// </summary>
  Option<CanvasGroup> unlockedScreen = F.none<CanvasGroup>();
  bool highFps;

  /// <summary>
  /// Starts with dead set to true, so the game opens in the menu and score and coins cannot change
  /// until a run begins.
  /// </summary>
  public readonly IRxRef<int> _score = RxRef.a(0);
  public int score {
    get { return _score.value; }
    // Writes are dropped while dead, which freezes the final score for watchDeath; setupWorld
    // writes _score directly so the score can still be cleared from the menu.
    set { if (!dead) _score.value = value; }
  }
  public readonly IRxRef<int> _coins = RxRef.a(0);
  public readonly IRxRef<bool> _dead = RxRef.a(true);
  public int coins {
    get { return _coins.value; }
    set { if (!dead) _coins.value = value; }
  }
  public bool dead {
    get { return _dead.value; }
    set { _dead.value = value; }
  }
  public int worldId = 0;
  public Difficulty difficulty {
    // Maps world 0 to Easy and 1 to Medium; any other id, such as 2, falls through to Hard.
    get { return worldId == 0 ? Difficulty.Easy : worldId == 1 ? Difficulty.Medium : Difficulty.Hard; }
  }

  [NonSerialized]
  public bool invulnerable;
  [NonSerialized]
  public bool shielded = false;

  /// <summary>
  /// Persists the SKU of the last chosen skin; Start uses it to restore that skin on the next
  /// launch.
  /// </summary>
  PrefVal<string> lastSkin { get { return PrefVal.player.str("skin-last", "", true); } }
  /// <summary>
  /// Compares against the stored best for the current world only, so the same score can be a record
  /// in one world and not in another.
  /// </summary>
  private bool newHighScore { get { return score > DexLand.i.highscores[worldId].value; } }
  /// <summary>
  /// Once showContinue sets stopSpeed, the spawner slows down, and watchDeath polls this until the
  /// speed drops to the threshold or below.
  /// </summary>
  private bool moving { get { return spawner.calculatedSpeed.value > deathSpeedThreshold; } }
  private PrefVal<bool> hasFinishedTutorial { get { return PrefVal.player.boolean(PP_TUTORIAL_PASSED, false, true); } }
  const int continuePrice = 100;
  /// <summary>
  /// Doubles on each paid continue and returns to continuePrice when a new run starts in
  /// playClicked.
  /// </summary>
  int currentPrice = continuePrice;

  public CircleCollider2D coinMagnet;
  public PlayerSkinBinding currentSkin;
  private PlayerSkinBinding currentButtonSkin;
  UIStyleInitializer uiInitializer;
  IAPInitializer iap;

  /// <summary>
  /// Counts runs that ended by declining the continue; showLoadingInitAds uses it to hold back ad
  /// initialisation.
  /// </summary>
  int sessionGameCount = 0;
  /// <summary>
  /// Set by the difficulty callback; watchDeath reads its name for the score analytics event.
  /// </summary>
  DifficultyData currentDifficulty;

  public void Awake() {
    OnMainThread.init();
  }

  public void Start() {
    iap = new IAPInitializer(iaps);
    mover = GetComponent<MoveTowardsMagnet>();
    invulnerable = false;
    uiInitializer = new UIStyleInitializer(uiBinding);

    DexLand.i.savedCoins.subscribe(amount => menuCoinLabel.text = amount.ToString());

    coinButton.onClick.AddListener(() => buyCoinsPanel.gameObject.SetActive(true));
    buyCoinsPanel.init(iap, coinsBought => DexLand.i.savedCoins.value += coinsBought);

    chooseSkinButton.onClick.AddListener(() => {
      skinSelectScreen.gameObject.SetActive(true);
      chooseSkinButton.gameObject.SetActive(false);
    });

    // The three callbacks handle a confirmed pick, a preview that only restyles the UI, and a
    // cancel that puts back the current skin's style.
    skinSelectScreen.init(skin => {
      skinSelectScreen.gameObject.SetActive(false);
      chooseSkinButton.gameObject.SetActive(true);
      iap.tlpGame.analytics.report(
        new AE_SkinSelected(
          skin: skin.purchaseData.skuForPlatform(Application.platform),
          unlockedCount: PlayerSkinModel.cache.Count(s => s.Value.isUnlocked.value)
        )
      );
      setUpPlayer(skin);
    }, skin => {
      uiInitializer.applyStyle(skin.uiStyle);
    },_ => {
      uiInitializer.applyStyle(currentSkin.uiStyle);
      skinSelectScreen.gameObject.SetActive(false);
      chooseSkinButton.gameObject.SetActive(true);
    }, iap);

    // Uses the last-played skin when one matches the saved SKU; otherwise the serialized
    // currentSkin is kept.
    foreach (var skin in skinSelectScreen.lastPlayedBySku(lastSkin.value)) currentSkin = skin;
    setUpPlayer(currentSkin);

    settingsPanel.init(dif => {
      iap.tlpGame.analytics.report(new AE_DifficultySelected(difficulty: dif.name));
      currentDifficulty = dif;
      // Choosing a difficulty also switches the world, because difficulty id and world index are
      // the same number.
      setupWorld(dif.id);
      difficultyLabel.text = dif.name;
    }, iap);
    // World i follows the unlock of difficulty i; an unlocked world is confirmed as the settings do.
    var worlds = new[] { worldA, worldB, worldC };
    for (var i = 0; i < worlds.Length; i++) {
      var world = worlds[i];
      var dif = settingsPanel.difficulties[i];
      dif.unlocked.subscribe(unlocked => world.setLocked(!unlocked));
      world.button.onClick.AddListener(() => {
        if (world.isLocked()) return;
        settingsPanel.confirmDifficulty(dif);
        tweenPanelVisibility(worldSelectPanel, false);
        tweenPanelVisibility(menuPanel, true);
      });
    }
    settingsButton.onClick.AddListener(() => settingsPanel.gameObject.SetActive(true));
    difficultyLabel.GetComponent<Button>().onClick.AddListener(() => settingsPanel.gameObject.SetActive(true));

    legendButton.onClick.AddListener(() => legendPopup.gameObject.SetActive(true));
    legendPopup.init(_ => playClicked(true));

    moreGamesButton.onClick.AddListener(() => {
      foreach (var config in iap.cfgOpt) {
        var url = config.links.moreGames;
        Application.OpenURL(url);
        iap.tlpGame.analytics.report(new AE_LinkClicked(url));
      }
    });

    DexLand.i.medNewlyUnlocked.subscribe(unlocked => {
      if(unlocked) unlockedScreen = F.some(unlockedMedPopup);
    });
    DexLand.i.hardNewlyUnlocked.subscribe(unlocked => {
      if(unlocked) unlockedScreen = F.some(unlockedHardPopup);
    });

    var fps_enabled = PrefVal.player.boolean("fps_enabled", false, true).toRxRef();
    fps_enabled.subscribe(isOn => hudFPS.enabled = isOn);

    DConsole.instance.onShow += dc => {
      var r = dc.registrarFor("Dexland");
      r.register("Fps toggle", () => fps_enabled.value = !fps_enabled.value);
      r.register("Delete coins", () => DexLand.i.savedCoins.value = 0);
      r.register("Tutorial toggle", () => hasFinishedTutorial.value = !hasFinishedTutorial.value);
      r.register("Coins", () => DexLand.i.savedCoins.value = 501337);
      r.register("Unlock difficulties", () => {
        foreach (var dif in settingsPanel.difficulties) {
          dif.unlocked.value = true;
        }
      });
    };

    // Averages frame rate over a 2 second real-time window, then unsubscribes, so the check runs
    // once per launch. With no samples the average is 0, which leaves highFps false and the trails
    // off.
    FPS.fps.timeBuffer(Duration.fromSeconds(2), TimeScale.Realtime).subscribe((fps, fpsSubscription) => { // per 2 seconds
      var avgFps = fps.iter().avg(a => a._1).getOrElse(0);
      if (Log.isDebug) Log.rdebug("Avg. FPS: " + avgFps);
      // Trail particles are only shown on devices that averaged 50 fps or more; reset and the
      // continue path check this flag again.
      highFps = avgFps >= 50;
      iap.tlpGame.analytics.report(new AE_FpsAvg((int)avgFps));
      if (highFps) playTrailParticleSystems(true);
      fpsSubscription.unsubscribe();
    });

    highscorePulseFlow = new GoTweenFlow(
      new GoTweenCollectionConfig().setIterations(-1, GoLoopType.PingPong)
    );

    if (DexLand.i.highscoresSupported) {
      highscoresButton.onClick.AddListener(() => DexLand.i.showHighscores(worldId));
      achievementsButton.onClick.AddListener(() => DexLand.i.showAchievements());
      if (Log.isDebug) Log.rdebug("Highscores supported");
    }
    else {
      highscoresButton.gameObject.SetActive(false);
      achievementsButton.gameObject.SetActive(false);
      if (Log.isDebug) Log.rdebug("Highscores not supported");
    }

    playAgainButton.onClick.AddListener(() => playClicked());

    _dead.subscribe(v => {
      var musicVolume = v ? menuMusicVolume : inGameMusicVolume;
      // Fades the music to the menu or in-game level over tweenTime whenever the dead flag is set.
      Go.to(TF.a(() => music.volume, vol => music.volume = vol), tweenTime, new GoTweenConfig().setEaseType(GoEaseType.Linear).floatProp("value", musicVolume));
      // The magnet mover only steers while a run is live.
      mover.enabled = !v;
      controlSharing();
    });

    _dead.changedValues().subscribe(v => {
      if (v) registerMenuScreen();
    });

    _score.subscribe(v => {
      inGamePanel.setScore(v);
      menuScoreLabel.text = v.ToString();
    });

    tweenPanelVisibility(menuPanel, true);
    tweenPanelVisibility(inGamePanel.canvasGroup, false);
  }

  /// <summary>
  /// Stops and resets the previous spawner before switching, so the old world does not keep
  /// spawning in the background.
  /// </summary>
  void setupWorld(int world) {
    if (spawner != null) {
      spawner.playing = false;
      spawner.reset();
    }
    spawner = spawners[world];
    spawner.theme = world;
    spawner.playing = false;
    worldId = world;
    highScoreLabel.text = DexLand.i.highscores[world].value.ToString();
    menuCoinLabel.text = DexLand.i.savedCoins.value.ToString();
    setupHighScoreLabel();
    _score.value = 0;
  }

  public void Update() {
    // On Android the system back button arrives as KeyCode.Escape, so it reaches the same handler.
    if (Input.GetKeyDown(KeyCode.Escape)) backClicked();
    // Depends on spawner having been assigned by setupWorld.
    spawner.doUpdate();
  }

  #region Menu

  void backClicked() {
    // Checked in order: an open popup first, then world select (offers quit), then the main menu
    // (goes back to world select).
    if (popupPanel.panel.gameObject.activeSelf) {
      // Ignores back presses while the popup is still fading, so a half-shown popup is not hidden.
      if (popupPanel.panel.alpha == 1f) hidePopup();
    }
    else if (worldSelectPanel.gameObject.activeSelf) {
      showQuit();
    }
    else if (menuPanel.gameObject.activeSelf) {
      tweenPanelVisibility(menuPanel, false);
      tweenPanelVisibility(worldSelectPanel, true);
    }
  }

  void showQuit() {
    showPopup(
      "Quit?", "Yes", "No", () => {
        if (Log.isDebug) Log.rdebug("Quitting.");
        Application.Quit();
      }, hidePopup
    );
  }

  #endregion

  #region Continue game

  /// <summary>
  /// The price is captured before the popup opens, so the paid callback charges the shown amount
  /// even though currentPrice is doubled first: the first continue costs 100 coins, the next 200,
  /// then 400.
  /// </summary>
  void showContinue() {
    var price = currentPrice;
    // Makes the spawner decelerate while the player decides; watchDeath waits for this slowdown on
    // the decline path.
    spawner.stopSpeed.value = true;

    continuePopup.show(
      price,
      DexLand.i.savedCoins.value >= price,
      iap.incentivizedAvailable(),
      () => {
        currentPrice = currentPrice * 2;
        DexLand.i.savedCoins.value -= price;
        continueGame();
      }, () => {
        // Declining ends the run: back to the menu, count the run, possibly show an ad, then let
        // watchDeath finish the bookkeeping.
        player.SetActive(false);
        continuePopup.gameObject.SetActive(false);
        tweenPanelVisibility(menuPanel, true);
        tweenPanelVisibility(inGamePanel.canvasGroup, false);
        menuCoinLabel.text = DexLand.i.savedCoins.value.ToString();
        sessionGameCount++;
        showLoadingInitAds();
        StartCoroutine(watchDeath());
      }, () => {
        // Pauses the countdown while the rewarded ad is requested. If no ad can be shown, the
        // timer is reset; if the ad is not watched to the end, the popup returns with a fresh
        // timer.
        continuePopup.timerPaused = true;
        iap.showIncentivized().voidFold(
          () => continuePopup.resetTimer(),
          show => {
            continuePopup.gameObject.SetActive(false);
            show.onComplete(watched => {
              if(watched) continueGame();
              else {
                continuePopup.gameObject.SetActive(true);
                continuePopup.resetTimer();
              }
            });
          }
        );
      }
    );
    continuePopup.gameObject.SetActive(true);
  }



  void continueGame() {
    // The blinking invulnerability power-up is activated before dead is cleared and the spawner
    // resumes.
    spawner.collectableManager.activatePowerUp(PowerUpRuntimeData.invulnerabilityBlinking);
    dead = false;
    continuePopup.gameObject.SetActive(false);
    spawner.playing = true;
    spawner.stopSpeed.value = false;
    playTrailParticleSystems(true);
  }

  void showLoadingInitAds(){
    chooseSkinButton.gameObject.SetActive(false);
    loadingScreen.SetActive(true);
    // Deferred by one frame so the loading screen can appear before the config and ad calls run.
    ASync.NextFrame(() => {
      iap.tryInitCfg();
      // sessionGameCount is increased before this call, so ads are first initialised after the
      // second declined continue.
      if (sessionGameCount >= 2){
        iap.tryInitAds();
      }
      chooseSkinButton.gameObject.SetActive(true);
      iap.tryShowAd();
      loadingScreen.SetActive(false);
    });
  }
  #endregion
  #region Popup

  void showPopup(string title, string left, string right, Action onLeft, Action onRight) {
    popupPanel.setup(title, left, right, onLeft, onRight);
    UIUtil.tweenShow(popupPanel.panel, tweenTime, null, GoEaseType.Linear);
  }

  void hidePopup() {
    controlSharing();
    UIUtil.tweenHide(popupPanel.panel, tweenTime, null, GoEaseType.Linear);
  }

  #endregion

  /// <summary>
  /// Restarts the endless ping-pong highscore pulse; it runs on every dead change and when a popup
  /// closes, and playClicked pauses it.
  /// </summary>
  void controlSharing() {
    highscorePulseFlow.restart();
  }

  /// <summary>
  /// The legend popup passes forceTutorial to replay the tutorial even after it has been passed
  /// once; calls made during a live run are ignored.
  /// </summary>
  void playClicked(bool forceTutorial = false) {
    if(!dead) return;
    coinPlusIcon.SetActive(false);
    coinButton.interactable = false;
    coinMagnet.gameObject.SetActive(false);
    player.SetActive(true);
    score = 0;
    currentPrice = continuePrice;

    highscorePulseFlow.pause();

    dead = false;
    spawner.stopSpeed.value = false;

    tweenPanelVisibility(menuPanel, false);
    tweenPanelVisibility(inGamePanel.canvasGroup, true);

    // While the tutorial runs, the spawner stays stopped and the in-game panel hidden;
    // tutorialFinished later starts the real run.
    if (!hasFinishedTutorial.value || forceTutorial) {
      inGamePanelParent.gameObject.SetActive(false);
      spawner.playing = false;
      var tutorial = gameObject.GetComponent<Tutorial>();
      tutorial.enabled = true;
      tutorial.startTutorial();
    } else {
      inGamePanelParent.gameObject.SetActive(true);
      startPlaying();
    }
  }

  /// <summary>
  /// Completes the tutorial branch of playClicked: it stores the passed flag so later runs skip the
  /// tutorial, restores the HUD and starts playing.
  /// </summary>
  public void tutorialFinished() {
    hasFinishedTutorial.value = true;
    inGamePanelParent.gameObject.SetActive(true);
    tweenPanelVisibility(inGamePanel.canvasGroup, true);
    startPlaying();
  }

  /// <summary>
  /// reset comes after dead is cleared in playClicked, so its score write takes effect.
  /// </summary>
  void startPlaying() {
    spawner.playing = true;
    reset();
    spawner.reset();
    fireLevelMarkerParticles();
    startSound.Play();
  }

  void tweenPanelVisibility(CanvasGroup control, bool show) {
    // Fades from fully hidden to fully shown, or the reverse, over tweenTime.
    UIUtil.tweenOpacity(control, tweenTime, show ? 0 : 1, show ? 1 : 0, GoEaseType.ExpoIn);
  }

  #region Handling obstacles and level markers

  /// <summary>
  /// go is the skin part whose forwarder fired, so particles play on the piece that was hit.
  /// </summary>
  void onTrigger(GameObject go, Collider2D other) {
    if (other.CompareTag("Obstacle")) {
      _collidedWithObstacle.push(F.unit);
      if (invulnerable) return;
      // The smash effect and trail shutdown only happen when every sprite of the piece is visible.
      var phisicalPieces = go.GetComponentsInChildren<SpriteRenderer>().iter().forall(sr => sr.enabled);
      if (phisicalPieces) {
        go.GetComponent<ParticleSystem>().Play();
        playTrailParticleSystems(false);
      }
      _died.push(F.unit);
      die();
    } else if (other.CompareTag("LevelMarker")) {
      fireLevelMarkerParticles(go);
      levelMarkerPassedSound.pitch = levelMarkerPassedPitch.random;
      levelMarkerPassedSound.Play();
    }
  }

  private void fireLevelMarkerParticles() {
    fireLevelMarkerParticles(mover.binding.leftPart.gameObject);
    fireLevelMarkerParticles(mover.binding.rightPart.gameObject);
  }

  private static void fireLevelMarkerParticles(GameObject go) {
    var particleSystem =
      go
        .GetComponentsInChildren<ParticleSystem>()
        .iter()
        .find(ps => ps.gameObject.CompareTag("LevelMarker"));
    // find yields at most one match, so at most one particle system with the LevelMarker tag plays
    // per object.
    foreach (var ps in particleSystem) ps.Play();
  }

  #endregion

  void die() {
    // The guard stops repeated obstacle contacts in the same crash from opening the continue popup
    // more than once.
    if (dead) return;
    dead = true;
    deathSound.Play();
    spawner.playing = false;
    showContinue();
  }

  /// <summary>
  /// Runs only after the continue is declined; it waits frame by frame until the spawner has slowed
  /// before recording the result.
  /// </summary>
  IEnumerator watchDeath() {
    while (moving) yield return null;
    if (Log.isDebug) Log.rdebug(
      "score=" + score + " highscore=" + DexLand.i.highscores[worldId].value
    );
    iap.tlpGame.analytics.report(
      new AE_ScoreAchieved(
        difficulty: currentDifficulty.name,
        score: score
      )
    );
    // The label is updated before the highscore is stored, while newHighScore still compares
    // against the old best.
    setupHighScoreLabel();
    coinPlusIcon.SetActive(true);
    coinButton.interactable = true;

    if (spawner.maxSpeedReached) {
      DexLand.i.speedAchievement(worldId);
    }
    spawner.reset();
    if (newHighScore) {
      highScoreLabel.text = score.ToString();
      DexLand.i.registerHighScore(score, worldId);
    }
    // Shows a pending difficulty-unlock popup once and clears it.
    foreach (var unlocked in unlockedScreen) {
      unlocked.gameObject.SetActive(true);
      tweenPanelVisibility(unlocked, true);
      unlockedScreen = F.none<CanvasGroup>();
    }
    if (Log.isDebug) Log.rdebug("DEAD!");
  }

  void setupHighScoreLabel() {
    highScoreTextLabel.text = newHighScore ? pulseConfig.highscoreBestLabel : pulseConfig.nonHighscoreBestLabel;
  }

  void registerMenuScreen() {
  }
  public void reset() {
    score = 0;
    // Shows every child sprite again, so the new run starts fully visible.
    foreach (var o in GetComponentsInChildren<SpriteRenderer>().iter()) o.enabled = true;
    if (highFps) playTrailParticleSystems(true);
  }

  private void playTrailParticleSystems(bool doPLay) {
    currentSkin.leftPart.trail.gameObject.SetActive(doPLay);
    currentSkin.rightPart.trail.gameObject.SetActive(doPLay);
  }

  /// <summary>
  /// Creates two copies of the skin: one under the mover on the Player layer for play, and one
  /// inside the skin button on the UI layer. Only the button copy is destroyed and replaced on
  /// later calls.
  /// </summary>
  void setUpPlayer(PlayerSkinBinding prefab) {
    lastSkin.value = prefab.purchaseData.androidSku;
    uiInitializer.applyStyle(prefab.uiStyle);
    currentSkin = Instantiate(prefab);
    currentSkin.transform.SetParent(mover.transform, false);
    currentSkin.gameObject.setLayerRecursively((int)SRLayers.Player);

    var skinButton = chooseSkinButton.GetComponent<SkinItemBinding>();
    if(currentButtonSkin != null) Destroy(currentButtonSkin.gameObject);
    currentButtonSkin = Instantiate(prefab);
    skinButton.skin = currentButtonSkin;
    skinButton.attachToParent();
    currentButtonSkin.transform.SetParent(skinButton.skinParent);
    currentButtonSkin.transform.localScale = UnityEngine.Vector3.one;
    currentButtonSkin.transform.localPosition = UnityEngine.Vector3.zero;
    currentButtonSkin.gameObject.setLayerRecursively((int)SRLayers.UI);
    
    mover.init(currentSkin);
    // Each handler captures its own forwarder's GameObject, so onTrigger knows which part touched
    // the collider.
    foreach (var tef in GetComponentsInChildren<TriggerEnter2DForwarder>()) {
      var go = tef.gameObject;
      tef.enter += c => onTrigger(go, c);
    }

    // The player stays hidden until playClicked activates it.
    player.SetActive(false);
  }

  public void playSound(AudioSource source, AudioClip clip) {
    source.clip = clip;
    source.Play();
  }
}
