using UnityEngine;

// Sets a trigger on the caster's animations at the stage's start (time -1) or once time seconds of the stage have passed.
public class AnimationTriggerComponent : ActionComponent{
    public AnimationTriggerComponent(Unit caster, string trigger, bool arms, float time){
        this.caster = caster;
        this.trigger = trigger;
        this.arms = arms;
        this.time = time;
    }
    public override void OnStart(){
        triggered = false;
        if(time < 0){
            Trigger();
        }
    }
    public override void Update(float timeDelta, float currentTime, float maxTime){
        if(!triggered && maxTime - currentTime >= time){
            Trigger();
        }
    }
    private void Trigger(){
        triggered = true;
        if(caster.animations != null){
            caster.animations.SetTrigger(trigger, arms);
        }
    }
    Unit caster;
    string trigger;
    bool arms;
    float time;
    bool triggered;
}
