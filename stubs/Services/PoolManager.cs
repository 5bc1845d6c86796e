// Stand-in for PathologicalGames' PoolManager: named pools that reuse despawned instances, despawning now or after a delay.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
        internal static void Reset() => Pools.Clear();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string name] => TryGetValue(name, out var pool) ? pool : throw new KeyNotFoundException("No pool named " + name);

        // A pool whose GameObject was destroyed (scene change) is dropped.
        public bool TryGetValue(string name, out SpawnPool pool)
        {
            if (_pools.TryGetValue(name, out pool) && pool) return true;
            _pools.Remove(name);
            pool = null;
            return false;
        }

        public SpawnPool Create(string name) => _pools[name] = new GameObject(name + "Pool").AddComponent<SpawnPool>();

        internal void Clear() => _pools.Clear();
    }

    public class SpawnPool : MonoBehaviour
    {
        readonly Dictionary<Transform, Transform> _prefabOf = new Dictionary<Transform, Transform>();
        readonly List<Transform> _despawned = new List<Transform>();
        readonly List<(Transform item, float left)> _timers = new List<(Transform, float)>();

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            _despawned.RemoveAll(t => !t);
            var item = _despawned.Find(t => _prefabOf.TryGetValue(t, out var p) && p == prefab);
            if (item)
            {
                _despawned.Remove(item);
                item.position = pos;
                item.rotation = rot;
            }
            else
            {
                item = Instantiate(prefab, pos, rot);
                _prefabOf[item] = prefab;
            }
            // No OnSpawned message is sent and the instance is not parented under the pool, unlike
            // the real PoolManager, which does both.
            item.gameObject.SetActive(true);
            return item;
        }

        public void Despawn(Transform item)
        {
            _timers.RemoveAll(t => t.item == item);
            if (!item || _despawned.Contains(item)) return;
            // No OnDespawned message is sent here, unlike the real PoolManager.
            item.gameObject.SetActive(false);
            _despawned.Add(item);
        }

        public void Despawn(Transform item, float seconds) => _timers.Add((item, seconds));

        void Update()
        {
            for (int i = 0; i < _timers.Count; i++) _timers[i] = (_timers[i].item, _timers[i].left - Time.deltaTime);
            foreach (var t in _timers.FindAll(t => t.left <= 0)) Despawn(t.item);
        }
    }
}
