// Stand-in for PathologicalGames' PoolManager (plug-in not available here).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        // A new GameObject of that name holding a SpawnPool.
        public SpawnPool Create(string poolName)
        {
            GameObject poolObject = new GameObject(poolName);
            return poolObject.AddComponent<SpawnPool>();
        }
    }

    // Spawned copies come from Instantiate; despawned ones are deactivated and handed out again.
    public class SpawnPool : MonoBehaviour
    {
        // Each live or despawned copy and the prefab it was made from.
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            Transform instance = TakeDespawned(prefab);
            if (instance == null)
            {
                instance = (Transform)Instantiate(prefab, pos, rot);
                prefabOf[instance] = prefab;
            }
            instance.parent = transform;
            instance.position = pos;
            instance.rotation = rot;
            instance.gameObject.SetActive(true);
            instance.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (instance == null) return;
            Transform prefab;
            if (!prefabOf.TryGetValue(instance, out prefab))
            {
                Debug.LogWarning("SpawnPool " + name + ": " + instance.name + " was not spawned by this pool");
                return;
            }
            if (!instance.gameObject.activeSelf) return;
            instance.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
            instance.parent = transform;
            instance.gameObject.SetActive(false);
            List<Transform> list;
            if (!despawned.TryGetValue(prefab, out list))
            {
                list = new List<Transform>();
                despawned[prefab] = list;
            }
            list.Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnLater(instance, seconds));
        }

        IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
        }

        // A despawned copy of the prefab that still exists, or null.
        Transform TakeDespawned(Transform prefab)
        {
            List<Transform> list;
            if (!despawned.TryGetValue(prefab, out list)) return null;
            while (list.Count > 0)
            {
                Transform instance = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                if (instance != null) return instance;
                prefabOf.Remove(instance);
            }
            return null;
        }
    }
}
