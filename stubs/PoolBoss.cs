// Stands in for Core GameKit's PoolBoss (DarkTonic.CoreGameKit): Spawn reuses an inactive clone of the
// prefab or instantiates one, places and activates it; Despawn deactivates it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DarkTonic.CoreGameKit
{
    public static class PoolBoss
    {
        static readonly Dictionary<Transform, List<Transform>> pools = new Dictionary<Transform, List<Transform>>();

        static PoolBoss() => Engine.OnReset += pools.Clear;

        public static Transform Spawn(Transform transToSpawn, Vector3 position, Quaternion rotation, Transform parentTransform = null)
        {
            if (!pools.TryGetValue(transToSpawn, out var pool)) pools[transToSpawn] = pool = new List<Transform>();
            Transform clone = pool.FirstOrDefault(t => t && !t.gameObject.activeSelf);
            if (clone == null) pool.Add(clone = Object.Instantiate(transToSpawn));
            clone.SetParent(parentTransform);
            clone.position = position;
            clone.rotation = rotation;
            clone.gameObject.SetActive(true);
            return clone;
        }

        /// <summary>
        /// No despawn event is sent and skipDespawnedEvent is ignored, unlike Core GameKit's
        /// PoolBoss, which notifies the despawned object unless that flag is set.
        /// </summary>
        public static void Despawn(Transform transToDespawn, bool skipDespawnedEvent = false) => transToDespawn.gameObject.SetActive(false);

        public static void DespawnAllPrefabs()
        {
            foreach (var clone in pools.Values.SelectMany(p => p).ToList()) clone.gameObject.SetActive(false);
        }
    }
}
