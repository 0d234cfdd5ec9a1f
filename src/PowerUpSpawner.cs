/*
 * Spawns pooled powerups at given positions, with a chance of spawning nothing, and picks random
 * data while avoiding the previous pick; spawned items are tracked in onScreenObjects, which is
 * cleared on enable.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using System;
using UnityEngine;

public class PowerUpSpawner : CollectableSpawner<Powerup>, IMB_OnEnable, IMB_Awake {

  const string POOL_TAG = "PowerUps";

  private System.Random rnd;
  private int lastPowerupIndex = -1;

  public Powerup powerUpPref;

  public List<CollectableData> powerUpDatas;

  [SerializeField]
  int spawnNothingPercentage;

  public void Awake() {
    rnd = new System.Random();
    initPool(POOL_TAG, powerUpPref);
  }

  public void OnEnable() {
    onScreenObjects.Clear();
  }

  public void trySpawn(Vector3 position) {
    if (powerUpDatas.isEmpty()) return;
    // Next(0,100) yields 0 to 99 and only values above spawnNothingPercentage spawn, so a setting
    // of 30 leaves 69 chances in 100.
    if (!(rnd.Next(0,100) > spawnNothingPercentage)) return;
    int rnum = rnd.Next(0, powerUpDatas.Count);
    // If the last index comes up again, the pick steps to the next one and wraps around; with a
    // single entry it stays 0.
    if (lastPowerupIndex == rnum) rnum = (rnum+1) % powerUpDatas.Count;
    lastPowerupIndex = rnum;
    var powerup = pool.borrow();
    powerup.transform.position = position;
    powerup.init(powerUpDatas[rnum],_callback);
    onScreenObjects.Add(powerup);
  }
}
