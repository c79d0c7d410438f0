/*
 * A generic pool hands out copies of a prefab and takes them back, keeping idle copies inactive
 * under a scene object named PooledObjectDump. Queues live in a static dictionary keyed by name.
 * Every ObjectPool<T> built with the same name and T therefore shares one queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool<T> : IObjectPool where T : PooledObject
{
	/// <summary>
	/// The field is static per closed generic type, so ObjectPool&lt;A&gt; and ObjectPool&lt;B&gt;
	/// keep separate dictionaries even for equal names.
	/// </summary>
	private static Dictionary<string, Queue<T>> pools = new Dictionary<string, Queue<T>>();

	private static Transform pooledObjectDump = null;

	private Queue<T> pool;
	private GameObject prefab;

	public ObjectPool(GameObject prefab, int startingAmount = 5)
	{
		Initialize(prefab, prefab.name, startingAmount);
	}

	public ObjectPool(string name, int startingAmount = 5)
	{
		Initialize(PrefabLibrary.prefabs[name], name, startingAmount);
	}

	private void Initialize(GameObject prefab, string name, int startingAmount){
		if (pooledObjectDump == null)
		{
			pooledObjectDump = GameObject.Find("PooledObjectDump").transform;
		}

		this.prefab = prefab;
		// Only the first pool created for a name fills the queue. Later pools reuse that queue and
		// ignore startingAmount.
		if (pools.ContainsKey(name))
		{
			pool = pools[name];
		}
		else
		{
			pools[name] = new Queue<T>();
			pool = pools[name];
			for (int i = 0; i < startingAmount; i++)
			{
				pool.Enqueue(CreateElement());
			}
		}
	}

	T CreateElement()
	{
		T newElement = GameObject.Instantiate(prefab).GetComponent<T>();
		newElement.gameObject.name = prefab.name;
		newElement.Setup(this);
		newElement.gameObject.SetActive(false);
		newElement.transform.SetParent(pooledObjectDump, false);
		return newElement;
	}

	public T Give()
	{
		T newElement;
		if (pool.Count > 0)
		{
			newElement = pool.Dequeue();
		}
		else
		{
			newElement = CreateElement();
		}
		newElement.gameObject.SetActive(true);
		newElement.OnGive();
		return newElement;
	}

	public void Take(PooledObject element)
	{
		element.gameObject.SetActive(false);
		element.transform.SetParent(pooledObjectDump, false);
		// The cast throws if element is not a T.
		pool.Enqueue((T) element);
	}

	public GameObject GetPrefab()
	{
		return prefab;
	}
}
