// Replacement for the PoolManager pooling library (PathologicalGames): named pools of spawned
// clones that are reused after they are despawned. Only what the scripts call.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict ();
	}

	/// <summary>The pools by name; a pool the scene does not hold yet is made when first asked for.</summary>
	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool> ();
		public SpawnPool this [string poolName] {
			get {
				if (!pools.TryGetValue (poolName, out SpawnPool pool) || pool == null) {
					pool = new GameObject (poolName).AddComponent<SpawnPool> ();
					pool.poolName = poolName;
					pools [poolName] = pool;
				}
				return pool;
			}
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		readonly List<Transform> spawned = new List<Transform> ();
		readonly Dictionary<Transform, List<Transform>> idle = new Dictionary<Transform, List<Transform>> ();
		readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform> ();

		public Transform Spawn (GameObject prefabObject)
		{
			Transform prefab = prefabObject.transform;
			Transform inst;
			if (idle.TryGetValue (prefab, out List<Transform> free) && free.Count > 0) {
				inst = free [free.Count - 1];
				free.RemoveAt (free.Count - 1);
			} else {
				inst = Instantiate (prefab, transform);
				prefabOf [inst] = prefab;
			}
			spawned.Add (inst);
			inst.gameObject.SetActive (true);
			return inst;
		}

		public void Despawn (Transform inst)
		{
			if (!spawned.Remove (inst))
				return;
			inst.gameObject.SetActive (false);
			Transform prefab = prefabOf [inst];
			if (!idle.ContainsKey (prefab))
				idle [prefab] = new List<Transform> ();
			idle [prefab].Add (inst);
		}

		public void DespawnAll ()
		{
			foreach (Transform t in spawned.ToArray ())
				Despawn (t);
		}
	}
}
