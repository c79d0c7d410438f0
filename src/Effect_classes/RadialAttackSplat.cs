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
        // The old block is cleared before the material swap so properties from an earlier use do
        // not carry over.
        sr.SetPropertyBlock(null);
        sr.material = circularFillMaterial;
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        mpb.SetFloat("_FillAmount", 0);
        mpb.SetTexture("_MainTex", phaseSprites[0].texture);
        sr.SetPropertyBlock(mpb);
    }

    protected override void OnAdvancePhase()
    {
        base.OnAdvancePhase();
        // Only entering phase 1 switches to the radial material. Phase 2 keeps it, and wrapping
        // back to phase 0 does not restore the circular material.
        if (PhaseIndex == 1)
        {
            sr.SetPropertyBlock(null);
            sr.material = radialFillMaterial;
            MaterialPropertyBlock mpb = new MaterialPropertyBlock();
            // An angle of 90 gives 45.
            mpb.SetFloat("_Angle", (180 - angle)/2);
            mpb.SetFloat("_Arc1", 360);
            mpb.SetTexture("_MainTex", phaseSprites[PhaseIndex].texture);
            sr.SetPropertyBlock(mpb);
        }
    }

    public override void PhaseUpdate(float current, float max)
    {
        switch(PhaseIndex)
        {
            case 0:
                MaterialPropertyBlock mpb = new MaterialPropertyBlock();
                // The existing block is read first, so only this float changes and the _MainTex
                // set earlier is kept. max must be nonzero.
                sr.GetPropertyBlock(mpb);
                mpb.SetFloat("_FillAmount", current/max);
                sr.SetPropertyBlock(mpb);
                break;
            case 1:
            case 2:
                MaterialPropertyBlock mpb2 = new MaterialPropertyBlock();
                sr.GetPropertyBlock(mpb2);
                // Shrinks from 360 by up to angle degrees. With angle 90 at the halfway point, the
                // value is 315.
                mpb2.SetFloat("_Arc1", 360 - (angle * (current/max)));
                sr.SetPropertyBlock(mpb2);
                break;
        }
    }
}
