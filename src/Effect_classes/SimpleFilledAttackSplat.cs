/*
 * Drives a fill shader through property blocks. OnGive and every phase change reset _FillAmount to
 * 0 and set the texture of the current phase sprite, and PhaseUpdate then raises the fill as
 * progress through the phase.
 */
using UnityEngine;
/// <summary>
/// Speciallized wrapper for a splat that supports animation in wind-up and activation class.
/// </summary>
public class SimpleFilledAttackSplat : Splat
{
    public override void OnGive()
    {
        base.OnGive();
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        mpb.SetFloat("_FillAmount", 0);
        mpb.SetTexture("_MainTex", phaseSprites[0].texture);
        sr.SetPropertyBlock(mpb);
    }

    protected override void OnAdvancePhase()
    {
        base.OnAdvancePhase();
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        mpb.SetFloat("_FillAmount", 0);
        mpb.SetTexture("_MainTex", phaseSprites[PhaseIndex].texture);
        sr.SetPropertyBlock(mpb);
    }

    public override void PhaseUpdate(float current, float max)
    {
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        // The fill is the fraction elapsed, so current 0.5 of max 2 gives 0.25.
        mpb.SetFloat("_FillAmount", current/max);
        mpb.SetTexture("_MainTex", phaseSprites[PhaseIndex].texture);
        sr.SetPropertyBlock(mpb);
    }
}
