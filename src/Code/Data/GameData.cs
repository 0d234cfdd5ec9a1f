/*
 * An immutable set of spawn settings: a PooledData pool, a spawn-rate multiplier and obstacle and
 * scaling flags. All values are fixed by the constructor.
 */
using Code.Data;
using Smooth.Pools;
using UnityEngine;

namespace Code.Data {

    public struct GameData {
        public readonly Pool<PooledData> pool;
        public readonly float spawnEveryMultiplier;
        public readonly bool isObstacle;
        public readonly bool enableScaling;

        public GameData(Pool<PooledData> pool, float spawnEveryMultiplier, bool isObstacle, bool enableScaling) {
            this.pool = pool;
            this.spawnEveryMultiplier = spawnEveryMultiplier;
            this.isObstacle = isObstacle;
            this.enableScaling = enableScaling;
        }
    }
}
