/*
 * Places pooled coins at pattern points around an anchor transform, gives each a random data entry
 * and records it as on screen. Awake creates the random source and the pool, so it must run before
 * either spawn method. OnEnable empties the on-screen list.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

public class CoinSpawner : CollectableSpawner<Coin>, IMB_OnEnable, IMB_Awake {
  private const string POOL_TAG= "Coins";
  public Coin coinPref;
  public List<CollectableData> coinDatas;
  public List<CoinPatternBinding> pilePatterns;
  public int coinSpawnPercentage = 50;
  System.Random rnd;

  public void Awake() {
    rnd = new System.Random();
    initPool(POOL_TAG, coinPref);
  }

  public void OnEnable() {
    onScreenObjects.Clear();
  }
  public void spawnCoinPile(Transform position) {
    // Picks one of the configured pile patterns at random and spawns every point in it.
    int pilePattern = rnd.Next(0, pilePatterns.Count);
    var relativePositions = pilePatterns[pilePattern].positions;
    spawnCoins(position, relativePositions, true);
  }
  

  public void spawnCoins(Transform position, List<Transform> relativePositions, bool spawnAll) {
    foreach (var relativePos in relativePositions) {
      // With spawnAll false, a roll from 0 to 99 above coinSpawnPercentage skips the point, so at
      // 50 the values 0 to 50 spawn, which is 51 of 100.
      if (!spawnAll && rnd.Next(0, 100) > coinSpawnPercentage) continue;
      // A negative x scale on the anchor negates the whole offset vector, mirroring the pattern to
      // match the anchor's facing.
      var spawnPos = position.position + 
        relativePos.localPosition.mapVal(pos => {
          if (position.localScale.x > 0) return pos;
          else return pos * -1;
        });
      var obj = pool.borrow();
      CollectableData data = coinDatas[rnd.Next(0, coinDatas.Count)];
      obj.transform.position = spawnPos;
      obj.init(data, _callback, _playerPosLeft, _playerPosRight, _currentSpeed);
      onScreenObjects.Add(obj);
    }
  }
}
