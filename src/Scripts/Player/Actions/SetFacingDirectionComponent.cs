using UnityEngine;

// Turns the caster's facing by degrees about the up axis at the stage's start, or at its end when atEnd is set.
public class SetFacingDirectionComponent : ActionComponent{
    public SetFacingDirectionComponent(Unit caster, float degrees, bool atEnd){
        this.caster = caster;
        this.degrees = degrees;
        this.atEnd = atEnd;
    }
    public override void OnStart(){
        if(!atEnd){
            Turn();
        }
    }
    public override void OnFinish(){
        if(atEnd){
            Turn();
        }
    }
    // A cut-short action leaves the caster facing the normal way.
    public override void OnCancel(){
        caster.pivotManagerRotation = Quaternion.identity;
    }
    private void Turn(){
        caster.pivotManagerRotation = Quaternion.AngleAxis(degrees, Vector3.up) * caster.pivotManagerRotation;
    }
    Unit caster;
    float degrees;
    bool atEnd;
}
