/*
 * Collectable data for a coin, carrying a serializable CoinData struct whose value field holds an
 * integer amount.
 */
using System;
using UnityEngine;

public class CoinPrefab : CollectableData {
  [Serializable] public struct CoinData {
    public int value;

    public CoinData(int value) {
      this.value = value;
    }
  }
  public CoinData data;
}
