using UnityEngine;
/// <summary>
/// Speciallized wrapper for a splat that supports animation in wind-up and activation class.
/// </summary>
public class RadialAttackSplat : Splat
{
    /// <summary>
    /// Material that visually represents a fill shader that can be filled based on a radial fill.
    /// </summary>
    [SerializeField]
    Material radialFillMaterial;
    [SerializeField]
    Material circularFillMaterial;
    
    /// <summary>
    /// The visual angle of the attack in degrees.
    /// </summary>
    [SerializeField]
    float angle;

    public override void OnGive()
    {
        base.OnGive();
        sr.SetPropertyBlock(null);
        sr.material = circularFillMaterial;
        MaterialPropertyBlock mbp = new MaterialPropertyBlock();
        mbp.SetFloat("_FillAmount", 0);
        mbp.SetTexture("_MainTex", phaseSprites[0].texture);
        sr.SetPropertyBlock(mbp);
    }

    protected override void OnAdvancePhase()
    {
        base.OnAdvancePhase();
        if (PhaseIndex == 1)
        {
            sr.SetPropertyBlock(null);
            sr.material = radialFillMaterial;
            MaterialPropertyBlock mbp = new MaterialPropertyBlock();
            mbp.SetFloat("_Angle", (180 - angle)/2);
            mbp.SetFloat("_Arc1", 360);
            mbp.SetTexture("_MainTex", phaseSprites[PhaseIndex].texture);
            sr.SetPropertyBlock(mbp);
        }
    }

    public override void PhaseUpdate(float current, float max)
    {
        switch(PhaseIndex)
        {
            case 0:
                MaterialPropertyBlock mpb = new MaterialPropertyBlock();
                sr.GetPropertyBlock(mpb);
                mpb.SetFloat("_FillAmount", current/max);
                sr.SetPropertyBlock(mpb);
                break;
            case 1:
            case 2:
                MaterialPropertyBlock mpb2 = new MaterialPropertyBlock();
                sr.GetPropertyBlock(mpb2);
                mpb2.SetFloat("_Arc1", 360 - (angle * (current/max)));
                sr.SetPropertyBlock(mpb2);
                break;
        }
    }
}
