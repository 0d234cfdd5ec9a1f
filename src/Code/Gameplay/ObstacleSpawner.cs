/*
 * Spawns pooled obstacles and level separators at a start point, scrolls them down each frame at a
 * reactive speed, and scores the player as each passes. Start builds the speed stream and a Markov
 * chain of five states, each owning a pre-filled pool. doUpdate moves everything, spawns the
 * current state's entity once enough distance has built up, and retires entities from the queue
 * front once they drop below the camera. Every obstaclesInLevel obstacles the chain jumps to the
 * separator, spacing shrinks and speed grows, both clamped; reset hands all live entities back to
 * their pools.
 */
using System;
using System.Collections.Generic;
using Code.Data;
using Utils.WeightedRandom;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Iter;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Smooth.Pools;
using UnityEngine;
using Random = UnityEngine.Random;
namespace Code.Gameplay {
  public class ObstacleSpawner : MonoBehaviour, IMB_Start {
    public Transform startPoint;
    public PlayerState player;
    public ObstacleBinding leftObstaclePrefab;
    public ObstacleBinding rightObstaclePrefab;
    public ObstacleBinding centerObstaclePrefab;
    public ObstacleBinding edgesObstaclePrefab;
    public ObstacleBinding levelSeparatorPrefab;

    public CollectableManager collectableManager;
    
    [SerializeField] private ObstacleSpawnerParams sParams;

    /// <summary>
    /// Live entities in spawn order; all spawn at the same y and move equally, so the front is
    /// always the lowest, which the culling loop in doUpdate relies on.
    /// </summary>
    private readonly Queue<PooledData> obstacles = new Queue<PooledData>();

    [NonSerialized] public bool maxSpeedReached;
    [NonSerialized] public bool playing;

    private readonly RxRef<float> currentSpeed = new RxRef<float>(0.0f);

    public readonly RxRef<float> speedMultiplier = new RxRef<float>(1.0f);
    public readonly RxRef<bool> stopSpeed = new RxRef<bool>(false);

    private float cameraMinY;
    private float currentSpawnEvery;
    private float moved;
    public int obstaclesSpawned { get; private set; }

    /// <summary>
    /// currentSpeed times speedMultiplier, forced to 0 while stopSpeed is true; e.g. 5 × 1.5 = 7.5.
    /// Built in Start, so null before it runs.
    /// </summary>
    public IRxVal<float> calculatedSpeed;

    /// <summary>
    /// Integer division: with obstaclesInLevel = 10, counts 0–9 are level 0 and 10 starts level 1;
    /// obstaclesInLevel must be nonzero.
    /// </summary>
    private int level => obstaclesSpawned / sParams.obstaclesInLevel;


    [NonSerialized]
    public int theme;
    
    public void reset() {
      if (Log.isDebug) Log.rdebug($"Reset: speed={sParams.speed}, spawnEvery={sParams.spawnEvery}");
      maxSpeedReached = false;
      currentSpeed.value = sParams.speed;
      currentSpawnEvery = sParams.spawnEvery;
      obstaclesSpawned = 0;
      moved = 0.0f;

      // The queue is cleared only after the loop because it cannot change while being enumerated.
      foreach (var obstacle in obstacles) obstacle.pool.Release(obstacle);
      obstacles.Clear();
      collectableManager.disposeAll();

      // Cleared so a reused pooled instance can score again.
      lastPassedEntity = null;

      // A random successor of the separator, so a run begins with an obstacle rather than a
      // separator.
      state = levelSeparatorState.next;
    }

    public void Start() {
      // Recomputes whenever any of the three sources changes.
      calculatedSpeed = 
        currentSpeed
        .zip(speedMultiplier)
        .map(t => t._1 * t._2)
        .zip(stopSpeed)
        .map(t => t._2 ? 0f : t._1);

      initChain();

      collectableManager.init(player.transform, currentSpeed);
      
      // World y of the bottom-left screen corner; entities whose top edge falls below it are
      // treated as off screen.
      cameraMinY = Camera.main.ScreenToWorldPoint(Vector3.zero).y;
    }

    private void initChain() {
      // Declared first so the lazy transition lists can close over states assigned afterwards; the
      // lists are built only when first read.
      MarkovState<GameData> leftState = null, centerState = null, rightState = null, edgesState = null;

      // Builds one state's payload: a pool whose factory instantiates the prefab and records its
      // prefab, pool, renderer bounds and, for obstacles, theme; it then borrows `instances`
      // objects, parents them to the spawner and releases them so the pool starts pre-filled.
      Fn<ObstacleBinding, bool, float, int, bool, GameData> f = (prefab, isObstacle, spawnEveryMultiplier, instances, enableScaling) => {
        // Set to null first so the factory lambda can capture the variable that holds the pool it
        // belongs to.
        Pool<PooledData> pool = null;
        pool = new Pool<PooledData>(
          () => {
            var go = Instantiate(prefab).gameObject;
            var data = go.AddComponent<PooledData>();
            data.prefab = prefab;
            data.pool = pool;
            data.rendererBounds = go.GetComponentInChildren<SpriteRenderer>().bounds;
            if (isObstacle) {
              data.obstacleTheme = go.GetComponentInChildren<ObstacleTheme>();
            }
            return data;
          },
          pd => pd.gameObject.SetActive(false)
        );
        F.listFill(instances, _ => {
          var pooledData = pool.Borrow();
          pooledData.transform.parent = transform;
          return pooledData;
        }).iter().each(pool.Release);
        return new GameData(pool, spawnEveryMultiplier, isObstacle, enableScaling);
      };

      {
        // Each obstacle state repeats itself with lowProbability weight and moves to each other
        // obstacle with highProbability weight.
        leftState = MarkovState.a(
          f(leftObstaclePrefab, true, 1, 4, true),
          F.lazy(() => new[] {
            MarkovTransition.a(leftState, sParams.lowProbability),
            MarkovTransition.a(centerState, sParams.highProbability),
            MarkovTransition.a(rightState, sParams.highProbability),
            MarkovTransition.a(edgesState, sParams.highProbability)
          })
        );
        rightState = MarkovState.a(
          f(rightObstaclePrefab, true, 1, 4, true),
          F.lazy(() => new[] {
            MarkovTransition.a(leftState, sParams.highProbability),
            MarkovTransition.a(centerState, sParams.highProbability),
            MarkovTransition.a(rightState, sParams.lowProbability),
            MarkovTransition.a(edgesState, sParams.highProbability)
          })
        );
        centerState = MarkovState.a(
          f(centerObstaclePrefab, true, 1, 4, true),
          F.lazy(() => new[] {
            MarkovTransition.a(leftState, sParams.highProbability),
            MarkovTransition.a(centerState, sParams.lowProbability),
            MarkovTransition.a(rightState, sParams.highProbability),
            MarkovTransition.a(edgesState, sParams.highProbability)
          })
        );
        edgesState = MarkovState.a(
          f(edgesObstaclePrefab, true, 1, 4, true),
          F.lazy(() => new[] {
            MarkovTransition.a(leftState, sParams.highProbability),
            MarkovTransition.a(centerState, sParams.highProbability),
            MarkovTransition.a(rightState, sParams.highProbability),
            MarkovTransition.a(edgesState, sParams.lowProbability)
          })
        );
        // No transition leads here; doSpawn enters it directly on a level change. Its spacing is
        // scaled by levelSeparatorSpawnEveryMultiplier, and its four successors share one weight,
        // so each is equally likely.
        levelSeparatorState = MarkovState.a(
          f(levelSeparatorPrefab, false, sParams.levelSeparatorSpawnEveryMultiplier, 1, false),
          F.lazy(() => new[] {
            MarkovTransition.a(leftState, sParams.lowProbability),
            MarkovTransition.a(centerState, sParams.lowProbability),
            MarkovTransition.a(rightState, sParams.lowProbability),
            MarkovTransition.a(edgesState, sParams.lowProbability)
          })
        );
      }
      state = levelSeparatorState.next;
    }

    private MarkovState<GameData> state;
    private MarkovState<GameData> levelSeparatorState;
    private PooledData lastPassedEntity;

    private void doSpawn() {
      var data = state.data;

      var pos = startPoint.position;

      var pool = data.pool;
      var pd = pool.Borrow();
      if (data.isObstacle) {
        // Level is compared before and after counting this obstacle: with obstaclesInLevel 10, the
        // tenth takes the count 9→10 and level 0→1, so the next spawn is a separator, spacing
        // times levelSpawnEveryRatio (floored at minSpawnEvery) and speed times levelSpeedRatio
        // (capped at maxSpeed).
        var currentLevel = level;
        obstaclesSpawned++;
        var newLevel = level;
        if (newLevel > currentLevel) {
          state = levelSeparatorState;
          currentSpawnEvery = Math.Max(currentSpawnEvery * sParams.levelSpawnEveryRatio, sParams.minSpawnEvery);
          currentSpeed.value = Math.Min(currentSpeed.value * sParams.levelSpeedRatio, sParams.maxSpeed);
        }
        else state = state.next;
      }
      else state = state.next;

      pd.gameObject.SetActive(true);
      // Lane x comes from the prefab; y and z come from startPoint.
      pos.x = pd.prefab.transform.position.x;
      pd.transform.position = pos;
      // Always scaled from the prefab's scale, so reused instances don't compound earlier random
      // scales.
      if (data.enableScaling) pd.transform.localScale = pd.prefab.transform.localScale * sParams.scale.random;
      
      if (data.isObstacle) {
        // Obstacles get coins at the prefab's spawnPos and the current theme; separators get a
        // coin pile and a power-up attempt.
        collectableManager.coinSpawner.spawnCoins(pd.transform, pd.prefab.spawnPos, false);
        pd.obstacleTheme.setTheme(theme);
      } else {
        collectableManager.coinSpawner.spawnCoinPile(pd.transform);
        collectableManager.powerUpSpawner.trySpawn(pos);
      }

      obstacles.Enqueue(pd);
    }

    public void doUpdate() {
      if (!playing) return;
      // An approximate equality test; once set, the flag stays true until reset.
      if (!maxSpeedReached && Mathf.Approximately(calculatedSpeed.value, sParams.maxSpeed)) {
        maxSpeedReached = true;
      }
      // movement update
      var speed = calculatedSpeed.value * Time.deltaTime;
      // Per-frame distance, independent of frame rate; entities and both collectable spawners move
      // down by the same amount.
      foreach (var pd in obstacles) {
        pd.transform.Translate(0, -speed, 0);
      }
      collectableManager.coinSpawner.doUpdate(speed, cameraMinY);
      collectableManager.powerUpSpawner.doUpdate(speed, cameraMinY);

      if (playing) {
        moved += speed;
        // Uses the multiplier of the state about to spawn, so spacing before a separator differs;
        // moved restarts at 0, dropping any overshoot.
        if (moved > currentSpawnEvery * state.data.spawnEveryMultiplier) {
          doSpawn();
          moved = 0.0f;
        }
        
        // Only the front is examined; the loop continues only while front entities keep leaving
        // the screen.
        var ctr = obstacles.Count > 0 ? obstacles.Peek() : null;
        while (ctr != null) {
          var obstacleMaxY = ctr.transform.position.y + ctr.rendererBounds.extents.y;
          // Passed once its top edge is below the player; lastPassedEntity stops the same front
          // entity scoring again on later frames while still on screen.
          if (obstacleMaxY < player.transform.position.y && ctr != lastPassedEntity) {
            entityPassed(ctr);
            lastPassedEntity = ctr;
          }
          if (obstacleMaxY < cameraMinY) {
            entityOffScreen(ctr);
            obstacles.Dequeue();
            ctr = obstacles.Count > 0 ? obstacles.Peek() : null;
          }
          else ctr = null;
        }
      }
    }
    private void entityPassed(PooledData pd) {
      // Separators tagged LevelMarker don't score.
      if (!pd.CompareTag("LevelMarker")) player.score++;
    }

    private void entityOffScreen(PooledData pd) {
      // doUpdate dequeues it right after this.
      pd.pool.Release(pd);
    }
  }
}
