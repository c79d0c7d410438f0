/*
 * Provides an abstract base of empty virtual hooks for activation, per-frame update with elapsed,
 * current and maximum time, start, cancel, finish and parry.
 */
using UnityEngine;

public abstract class ActionComponent{
    protected Action CastingAction{get; private set;}
    public virtual void Activate(Vector3 position, Vector3 direction){}
    public virtual void Update(float timeDelta, float currentTime, float maxTime){}
    public virtual void OnStart(){}
    public virtual void OnCancel(){}
    public virtual void OnFinish(){}
    public virtual void OnParry(){}
    public virtual void SetCastingAction(Action action){
        CastingAction = action;
    }
    // Go from single object to array.
    public static implicit operator ActionComponent[](ActionComponent  a){
        return new[] { a };
    }
}
