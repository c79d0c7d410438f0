/*
 * A pooled level object with hooks for entering play. LoadForPlay runs OnFirstTimeLoadForPlay only
 * on its first call for an instance, runs OnLoadForPlay on every call, and sets LoadedForPlay
 * until UnloadForPlay clears it.
 */
using UnityEngine;

public class LevelLayerObject : PooledObject
{
    public bool LoadedForPlay { get; private set; } = false;

    [System.NonSerialized]
    public Vector3Int key;

    private bool firstTimeLoad = true;

    protected virtual void OnFirstTimeLoadForPlay() { }

    protected virtual void OnLoadForPlay() { }

    public virtual void LoadForPlay()
    {
        if (firstTimeLoad)
        {
            OnFirstTimeLoadForPlay();
            firstTimeLoad = false;
        }

        OnLoadForPlay();

        LoadedForPlay = true;
    }

    public virtual void UnloadForPlay()
    {
        LoadedForPlay = false;
    }
}
