/*
 * Obstacle settings; the inspector shows spawn positions only while coinSpawn is set.
 */
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;

public class ObstacleBinding : MonoBehaviour {
    
	public bool coinSpawn;

  bool coinSpawnOn => coinSpawn;

  [Inspect(nameof(coinSpawnOn))]
	public List<Transform> spawnPos;
}
