// Stand-in for the PoolManager add-on (PathologicalGames), which can't be had here: named pools
// that copy a prefab as Instantiate does and reuse the copies given back.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = string.Empty;
		readonly Dictionary<Transform, Transform> mPrefabOf = new Dictionary<Transform, Transform>();
		readonly HashSet<Transform> mSpawned = new HashSet<Transform>();

		void Awake()
		{
			PoolManager.Pools[poolName] = this;
		}

		public Transform Spawn(Transform prefab)
		{
			return Spawn(prefab, prefab.position, Quaternion.identity);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			Transform instance = null;
			foreach (KeyValuePair<Transform, Transform> pair in mPrefabOf)
				if (pair.Value == prefab && !mSpawned.Contains(pair.Key))
				{
					instance = pair.Key;
					break;
				}
			if (instance == null)
			{
				instance = GameObject.Copy(prefab.gameObject).transform;
				mPrefabOf[instance] = prefab;
			}
			// The rotation argument is ignored in this stub, unlike PoolManager, which gives the
			// spawned instance that rotation.
			instance.position = pos;
			mSpawned.Add(instance);
			instance.gameObject.SetActive(true);
			return instance;
		}

		public void Despawn(Transform instance)
		{
			mSpawned.Remove(instance);
			instance.gameObject.SetActive(false);
		}

		public bool IsSpawned(Transform instance)
		{
			return mSpawned.Contains(instance);
		}
	}
}
