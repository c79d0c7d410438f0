/*
 * Collects the units an attack stage reaches and stuns each one still alive when the stage
 * finishes. Start, finish and cancel all empty the list, so a cancelled stage stuns nobody.
 */
using System.Collections.Generic;
using UnityEngine;

// Stuns the units the attack reached once its stage ends.
public class StunOnFinish : ActionEffect{
    public StunOnFinish(float time){
        this.time = time;
    }
    public override void OnStart(){
        hit.Clear();
    }
    public override void OnImpact(Unit caster, Unit target, Vector3 abilityLocation, Vector3 targetLocation){
        // A unit impacted twice is listed twice, so AddStun runs twice for it.
        hit.Add(target);
    }
    public override void OnFinish(){
        foreach(Unit target in hit){
            if(!target.dead){
                target.AddStun(time);
            }
        }
        hit.Clear();
    }
    public override void OnCancel(){
        hit.Clear();
    }
    float time;
    List<Unit> hit = new List<Unit>();
}
