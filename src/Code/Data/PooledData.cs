/*
 * Per-instance data for a pooled object: its pool, prefab, renderer bounds and theme.
 */
using UnityEngine;
using Smooth.Pools;

namespace Code.Data {
    public class PooledData : MonoBehaviour {
        public Pool<PooledData> pool;
        public ObstacleBinding prefab;
        public Bounds rendererBounds;
        public ObstacleTheme obstacleTheme;


    }
}
