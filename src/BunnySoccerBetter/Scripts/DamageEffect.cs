using UnityEngine;

// Damages a unit once when the attack reaches it and pushes it away from the attack; the caster is what a parry turns back.
public class DamageEffect : ActionEffect{
    public DamageEffect(float push, int damage, bool squish){
        this.push = push;
        this.damage = damage;
        this.squish = squish;
    }
    public override void OnImpact(Unit caster, Unit target, Vector3 abilityLocation, Vector3 targetLocation){
        target.Damage(damage, CastingAction, caster, caster, (targetLocation - abilityLocation).normalized * push, squish);
    }
    float push;
    int damage;
    bool squish;
}
