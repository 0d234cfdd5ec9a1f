/*
 * Editor-created asset of obstacle spawning settings: spawn interval and speed, their limits and
 * level ratios, a death slowdown, a separator multiplier, a scale range, a per-level obstacle
 * count and two probability values. Each serialized private field is exposed only through a
 * getter, so code reading the asset cannot change it.
 */
using com.beltelor.LORVARELLib.Data;
using UnityEngine;

[CreateAssetMenu(menuName = "Dexland/Obstacle params")]
public class ObstacleSpawnerParams : ScriptableObject {
	[SerializeField] private float _spawnEvery;
	public float spawnEvery { get{ return _spawnEvery; } }
	[SerializeField] private float _speed;
	public float speed { get{ return _speed; } }
	[SerializeField] private float _minSpawnEvery;
	public float minSpawnEvery { get{ return _minSpawnEvery; } }
	[SerializeField] private float _maxSpeed;
	public float maxSpeed { get{ return _maxSpeed; } }
	[SerializeField] private float _levelSpeedRatio;
	public float levelSpeedRatio { get{ return _levelSpeedRatio; } }
	[SerializeField] private float _levelSpawnEveryRatio;
	public float levelSpawnEveryRatio { get{ return _levelSpawnEveryRatio; } }
	[SerializeField] private float _deathSlowdownRatio;
	public float deathSlowdownRatio { get{ return _deathSlowdownRatio; } }
	[SerializeField] private float _levelSeparatorSpawnEveryMultiplier;
	public float levelSeparatorSpawnEveryMultiplier { get{ return _levelSeparatorSpawnEveryMultiplier; } }
	[SerializeField] private FRange _scale;
	public FRange scale { get{ return _scale; } }
	[SerializeField] private int _obstaclesInLevel;
	public int obstaclesInLevel { get{ return _obstaclesInLevel; } }
	/// <summary>
	/// The defaults 1 and 15 apply only when the asset is first created; values saved in the asset
	/// replace them on load.
	/// </summary>
	[SerializeField] private int _lowProbability = 1;
	public int lowProbability { get{ return _lowProbability; } }
	[SerializeField] private int _highProbability = 15;
	public int highProbability { get{ return _highProbability; } }
}
