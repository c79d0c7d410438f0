using UnityEngine;

// Holds the units in the attack on the line through source: along the axes of frame's space that are set,
// each touch closes that share (strength) of the gap to source.
public class PersistentMagnetEffect : ActionEffect{
    public PersistentMagnetEffect(float strength, Transform source, Transform frame, Vector3 axes){
        this.strength = strength;
        this.source = source;
        this.frame = frame;
        this.axes = axes;
    }
    public override void OnImpact(Unit caster, Unit target, Vector3 abilityLocation, Vector3 targetLocation){
        Pull(target);
    }
    public override void OnStay(float timeDelta, Unit caster, Unit target, Vector3 abilityLocation, Vector3 targetLocation){
        Pull(target);
    }
    private void Pull(Unit target){
        Vector3 gap = Vector3.Scale(frame.InverseTransformDirection(target.transform.position - source.position), axes);
        target.transform.position -= frame.TransformDirection(gap) * strength;
    }
    float strength;
    Transform source;
    Transform frame;
    Vector3 axes;
}
