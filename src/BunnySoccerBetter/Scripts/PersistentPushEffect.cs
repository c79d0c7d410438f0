using UnityEngine;

// Moves the units that stay in the attack at speed along direction, given in frame's space.
public class PersistentPushEffect : ActionEffect{
    public PersistentPushEffect(float speed, Vector3 direction, Transform frame){
        this.speed = speed;
        this.direction = direction;
        this.frame = frame;
    }
    public override void OnStay(float timeDelta, Unit caster, Unit target, Vector3 abilityLocation, Vector3 targetLocation){
        target.transform.position += frame.TransformDirection(direction) * speed * timeDelta;
    }
    float speed;
    Vector3 direction;
    Transform frame;
}
