/*
 * Untyped view of a pool that returns its prefab and takes back a pooled object.
 */
using UnityEngine;

public interface IObjectPool
{
	GameObject GetPrefab();
	void Take(PooledObject element);
}
