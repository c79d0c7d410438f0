/*
 * Initialize maps each GameObject under Resources/PooledPrefabs by name. It must run before any
 * ObjectPool is created by name, and a repeated name makes Add throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabLibrary
{
	public static Dictionary<string, GameObject> prefabs;

	public static void Initialize(){
		prefabs = new Dictionary<string, GameObject>();
		GameObject[] allPrefabs = Resources.LoadAll<GameObject>("PooledPrefabs");
		for (int i = 0; i < allPrefabs.Length; i++)
		{
			prefabs.Add(allPrefabs[i].name, allPrefabs[i]);
		}
	}
}
