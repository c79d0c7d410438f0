/*
 * Handles an object's life in a pool. Setup binds it to its pool once. OnGive marks it given and
 * resets every transform in its hierarchy to the prefab's local values. Recycle sends it back to
 * the pool.
 */
using UnityEngine;

abstract public class PooledObject : MonoBehaviour
{
	bool hasBeenSetup = false;
	bool given = false;

	private IObjectPool pool;

	private GameObject prefab;

	public virtual void Setup(IObjectPool pool)
	{
		if (hasBeenSetup)
		{
			return;
		}
		hasBeenSetup = true;
		this.pool = pool;
		gameObject.SetActive(false);
		prefab = pool.GetPrefab();
	}
	public void Recycle()
	{
		// Returns early if the object is not currently given, so a second Recycle cannot queue the
		// same object twice.
		if (!given)
		{
			return;
		}
		gameObject.SetActive(false);
		pool.Take(this);
		given = false;
		OnRecycle();
	}

	public virtual void OnRecycle(){}

	public virtual void OnGive()
	{
		gameObject.SetActive(true);
		given = true;
		ResetTransforms(prefab.transform, transform);
	}

	private void ResetTransforms(Transform prefabTransform, Transform myTransform)
	{
		myTransform.localPosition = prefabTransform.localPosition;
		myTransform.localRotation = prefabTransform.localRotation;
		myTransform.localScale = prefabTransform.localScale;
		// Children are matched by index, so the instance must keep the prefab's child order.
		for (int i = 0; i < prefabTransform.childCount; i++){
			ResetTransforms(prefabTransform.GetChild(i), myTransform.GetChild(i));
		}
	}
}
