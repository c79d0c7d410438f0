/*
 * Forwards each stage hook to one of two components, picked by running the predicate on the caster
 * every time Activate is called. Until the first Activate the pick is ifTrue. Start, update,
 * finish, cancel and parry reach only the picked branch. SetCastingAction reaches both branches,
 * so whichever one is picked already credits the right action.
 */
using UnityEngine;

// Acts as ifTrue or ifFalse, whichever the predicate on the caster picks when the action is activated.
public class ConditionalComponent : ActionComponent{
    public ConditionalComponent(Unit caster, ActionComponent ifTrue, ActionComponent ifFalse, System.Func<Unit, bool> predicate){
        this.caster = caster;
        this.ifTrue = ifTrue;
        this.ifFalse = ifFalse;
        this.predicate = predicate;
        chosen = ifTrue;
    }
    public override void Activate(Vector3 position, Vector3 direction){
        // The pick can change from one cast to the next, and for that cast the other branch gets
        // no hooks at all.
        chosen = predicate(caster) ? ifTrue : ifFalse;
        chosen.Activate(position, direction);
    }
    public override void Update(float timeDelta, float currentTime, float maxTime){
        chosen.Update(timeDelta, currentTime, maxTime);
    }
    public override void OnStart(){
        chosen.OnStart();
    }
    public override void OnCancel(){
        chosen.OnCancel();
    }
    public override void OnFinish(){
        chosen.OnFinish();
    }
    public override void OnParry(){
        chosen.OnParry();
    }
    public override void SetCastingAction(Action action){
        base.SetCastingAction(action);
        ifTrue.SetCastingAction(action);
        ifFalse.SetCastingAction(action);
    }
    Unit caster;
    ActionComponent ifTrue;
    ActionComponent ifFalse;
    System.Func<Unit, bool> predicate;
    ActionComponent chosen;
}
