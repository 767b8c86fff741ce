/*
 * Keeps deactivated effect objects in per-id lists so they can be reused instead of rebuilt.
 * InitForScene fills those lists from the children of a scene pool object, and the first child of
 * each id becomes the template that createInstance clones when a list runs dry. spawn moves an
 * object from its inactive list into activePool and enables it, while store and StoreAll disable
 * it and parent it back under _root. clearPools and poolReset empty both dictionaries, so
 * InitForScene must run again before spawn returns anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class VFXPoolManager : Singleton<VFXPoolManager>
{
	#region VFXPoolManager

	private const string c_VFXPoolTag = "VFXPool";
	private const string c_VFXPoolNewInstancesTag = "newInstancesVFXPool";

	[System.Serializable]
	public class GOPool
	{
		public int size;
		public GameObject prefab;
	}
	
	public List<GOPool> Pools;
	public int defaultSize = 10;
	
	[HideInInspector]
	public List<GameObject> activePool = new List<GameObject>();
	
	
	[HideInInspector]
	public GameObject _root;
	
	private Dictionary<VFXId, List<GameObject>> inactivePool = new Dictionary<VFXId, List<GameObject>>();
	private Dictionary<VFXId, GameObject> VFXDefinitions = new Dictionary<VFXId, GameObject>();
	
	#endregion
	
	#region SceneLogic
	
	public void InitForScene(GameObject sceneVfxPool)
	{
		// Creates one empty list for each VFXId cast from 0 through 10, so the indexers in
		// InitForScene, spawn and store find a list for those ids.
		for (int i = 0; i < 11; i++)
		{
			inactivePool.Add((VFXId)i, new List<GameObject>());
		}
		
		// get pool from scene for init
		_root = sceneVfxPool;
		
		if (_root == null)
		{
			return;
		}
		
		// Every child of the root must carry a VFX component, and the first child seen for an id
		// also becomes that id's clone template.
		foreach (Transform sceneVfx in _root.transform)
		{
			VFX vfx = sceneVfx.GetComponent<VFX>();
			inactivePool[vfx.vfxId].Add(vfx.gameObject);
			
			//create system prefabs
			if (!VFXDefinitions.ContainsKey(vfx.vfxId))
			{
				VFXDefinitions.Add(vfx.vfxId, vfx.gameObject);
			}
		}
		
		activePool.Clear();
	}
	
	public void addPool(GameObject go)
	{
		GOPool pool = new GOPool();
		pool.size = defaultSize;
		pool.prefab = go;
		Pools.Add(pool);
	}
	
	#endregion
	
	#region External
	
	public void clearPools()
	{
		_root = GameObject.FindGameObjectWithTag(c_VFXPoolTag);
		if (_root)
		{
			DestroyImmediate(_root);
		}
		// In any case clean the 'newInstancesVFXPool' if exists
		GameObject goPoolNewInstances = GameObject.FindGameObjectWithTag(c_VFXPoolNewInstancesTag);
		if (goPoolNewInstances)
		{
			DestroyImmediate(goPoolNewInstances);
		}

		_root = new GameObject();
		_root.transform.position = Vector3.zero;
		_root.name = c_VFXPoolTag;
		_root.tag = c_VFXPoolTag;

		inactivePool.Clear();
		VFXDefinitions.Clear();
	}

	public GameObject spawn(VFXId id)
	{
		// An empty dictionary means InitForScene has not run since the last clearPools or
		// poolReset, so nothing is spawned.
		if (inactivePool.Count == 0)
		{
			return null;
		}
		List<GameObject> pool = inactivePool[id];
		
		//if no instances are in the pool instatiate a new instance
		if (pool.Count == 0)
		{
			GameLog.LogWarning("VFXPoolManager: Not enough instances of " + id.ToString() + ", cloning a new instance.");
			return createInstance(id);
		}
		
		// Takes the last entry, so the most recently stored object is reused first.
		GameObject go = pool[pool.Count - 1];
		pool.Remove(go);
		
		
		// Add to the pool of active VFXs
		activePool.Add(go);
		
		go.SetActive(true);
		return go;
	}

	public void store(GameObject go)
	{
		// Expects go to carry a VFX whose id has a list, and expects _root to exist.
		go.SetActive(false);
		VFX vfx = go.GetComponent<VFX>();
		activePool.Remove(go);
		inactivePool[vfx.vfxId].Add(go);

		go.transform.parent = _root.transform;
	}
	
	public void StoreAll()
	{
		// Walks backwards so that removing the current entry leaves the indices still to be
		// visited unchanged; objects without a VFX stay in activePool.
		for (int i = activePool.Count - 1; i >= 0; --i)
		{
			if (activePool[i] == null)
			{
				// Already destroyed due to unloading another level, skip.
				continue;
			}

			GameObject go = activePool[i];

			VFX vfx = go.GetComponent<VFX>();

			if (vfx != null)
			{
				go.SetActive(false);
				activePool.Remove(go);
				inactivePool[vfx.vfxId].Add(go);

				go.transform.parent = _root.transform;
			}
		}
	}
	
	#endregion

	#region Internal

	private GameObject createInstance(VFXId id)
	{
		GameObject toInstantiate = null;

		if (VFXDefinitions.TryGetValue(id, out toInstantiate))
		{
			GameObject clone = Object.Instantiate(toInstantiate);
			clone.transform.parent = _root.transform;
			activePool.Add(clone);
			return clone;
		}

		GameLog.LogError("couldnt create instance of " + id.ToString());
		return null;
	}
	
	public void poolReset()
	{
		for (int i = activePool.Count - 1; i >= 0; --i)
		{
			if (activePool[i] == null)
			{
				// Already destroyed due to unloading another level, skip.
				continue;
			}

			GameObject go = activePool[i];

			VFX vfx = go.GetComponent<VFX>();

			if (vfx != null)
			{
				go.SetActive(false);
				inactivePool[vfx.vfxId].Add(go);
	
				go.transform.parent = _root.transform;
			}
		}
		
		// All three collections are emptied, so spawn returns null until InitForScene runs again,
		// and the deactivated objects stay under _root.
		activePool.Clear();
		
		inactivePool.Clear();
		VFXDefinitions.Clear();
	}
	
	#endregion
}
