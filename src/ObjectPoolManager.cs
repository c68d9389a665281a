using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of pooled prefabs. A pool is named after its prefab (e.g. "TextFlyUp") and is
/// filled on demand; released objects are deactivated and kept under this manager.
/// </summary>
public class ObjectPoolManager : MonoBehaviourSingleton<ObjectPoolManager>
{
	private Dictionary<string, Queue<GameObject>> m_freeObjects = new Dictionary<string, Queue<GameObject>>();
	private Dictionary<GameObject, string> m_poolNames = new Dictionary<GameObject, string>();

	/// <summary>
	/// A free or new instance from the pool, active, after its IObjectPoolable components have run
	/// PoolAwake and PoolStart; null when the pool's prefab does not exist.
	/// </summary>
	public GameObject Get(string poolName)
	{
		GameObject go = null;
		Queue<GameObject> free;
		if (m_freeObjects.TryGetValue(poolName, out free))
		{
			while (go == null && free.Count > 0)
			{
				go = free.Dequeue();
			}
		}

		if (go == null)
		{
			GameObject prefab = MonoBehaviourSingleton<UnityResourceManager>.instance.GetPrefabResource(poolName);
			if (prefab == null)
			{
				return null;
			}
			go = Instantiate(prefab);
			go.name = poolName;
			m_poolNames[go] = poolName;
		}

		go.SetActive(true);
		IObjectPoolable poolable = go.GetComponent<IObjectPoolable>();
		if (poolable != null)
		{
			poolable.PoolAwake();
			poolable.PoolStart();
		}
		return go;
	}

	public void Release(GameObject go, float delay)
	{
		if (delay > 0f)
		{
			StartCoroutine(ReleaseAfterDelay(go, delay));
		}
		else if (go != null)
		{
			string poolName;
			if (m_poolNames.TryGetValue(go, out poolName))
			{
				go.SetActive(false);
				go.transform.SetParent(transform, false);
				if (!m_freeObjects.ContainsKey(poolName))
				{
					m_freeObjects[poolName] = new Queue<GameObject>();
				}
				m_freeObjects[poolName].Enqueue(go);
			}
			else
			{
				Destroy(go);
			}
		}
	}

	private IEnumerator ReleaseAfterDelay(GameObject go, float delay)
	{
		yield return new WaitForSeconds(delay);
		Release(go, 0f);
	}
}
