/*
 * Serves as the base for action effects: every hook is an empty virtual for subclasses to
 * override, and the casting action is stored through SetCastingAction.
 */
using UnityEngine;

public class ActionEffect{
    protected Action CastingAction{get; private set;}
    public virtual void OnStart(){}
    public virtual void OnFinish(){}
    public virtual void OnCancel(){}
    public virtual void OnImpact(Unit caster, Unit target, Vector3 abilityLocation, Vector3 targetLocation){}
    public virtual void OnStay(float timeDelta, Unit caster, Unit target, Vector3 abilityLocation, Vector3 targetLocation){}
    public void SetCastingAction(Action action){
        CastingAction = action;
    }
    // Go from single object to array.
    public static implicit operator ActionEffect[](ActionEffect  a){
        return new[] { a };
    }
}
