/*
 * Lifts the caster along a parabola during the stage and puts it back at its starting height on
 * finish or cancel. canFall stays false from OnStart until Land runs.
 */
using UnityEngine;

// Lifts the caster in an arc of the given height over the stage; it cannot fall until it lands.
public class JumpComponent : ActionComponent{
    public JumpComponent(Unit caster, float height){
        this.caster = caster;
        this.height = height;
    }
    public override void OnStart(){
        jumping = true;
        groundHeight = caster.transform.position.y;
        caster.canFall = false;
    }
    public override void Update(float timeDelta, float currentTime, float maxTime){
        // t is the elapsed fraction, because currentTime counts down from maxTime.
        // 4·height·t·(1−t) is 0 at both ends and peaks at height: with height 2, t = 0.5 gives
        // 4·2·0.25 = 2.
        float t = 1f - currentTime / maxTime;
        SetHeight(groundHeight + 4f * height * t * (1f - t));
    }
    public override void OnFinish(){
        Land();
    }
    public override void OnCancel(){
        Land();
    }
    private void Land(){
        // The jumping flag makes a second call to Land do nothing, so canFall and the height are
        // restored only once.
        if(jumping){
            jumping = false;
            SetHeight(groundHeight);
            caster.canFall = true;
        }
    }
    private void SetHeight(float y){
        caster.transform.position = caster.GetPosition() + Vector3.up * y;
    }
    Unit caster;
    float height;
    float groundHeight;
    bool jumping;
}
