using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animation wrapper for animations that are controlled in deluded end's world-space.
/// </summary>
public class UnitAnimations : MonoBehaviour
{
    /// <summary>
    /// The animation controller for the leg animations.
    /// </summary>
    [SerializeField]
    Animator legsAnimator;
    /// <summary>
    /// The animation controller for the arm animations.
    /// </summary>
    [SerializeField]
    Animator armsAnimator;

    /// <summary>
    /// Used to quickly RESET all triggers.
    /// </summary>
    List<AnimatorControllerParameter> legTriggers = new List<AnimatorControllerParameter>();
    /// <summary>
    /// Used to quickly RESET all triggers.
    /// </summary>
    List<AnimatorControllerParameter> armTriggers = new List<AnimatorControllerParameter>();

    private void Start()
    {
        // Trigger parameters are gathered once here. Both animators must already be assigned, and
        // triggers added to a controller later are never reset.
        foreach (var param in armsAnimator.parameters)
        {
            if (param.type == AnimatorControllerParameterType.Trigger)
                armTriggers.Add(param);
        }
        foreach (var param in legsAnimator.parameters)
        {
            if (param.type == AnimatorControllerParameterType.Trigger)
                legTriggers.Add(param);
        }
    }

    private void Update()
    {

    }

    private void ResetTriggers(bool arms = true)
    {
        List<AnimatorControllerParameter> triggers = arms ? armTriggers : legTriggers;
        Animator playing = arms ? armsAnimator : legsAnimator;
        for (int i = 0; i < triggers.Count; i++)
        {
            playing.ResetTrigger(triggers[i].name);
        }
    }

    /// <summary>
    /// Updates the walking and running animation speed according to the inputted values.
    /// </summary>
    public void SetWalkSpeed(float speed)
    {
        legsAnimator.SetFloat("WalkSpeed", speed);
        armsAnimator.SetFloat("WalkSpeed", speed);
    }

    /// <summary>
    /// time is a duration and is stored as its reciprocal playback speed. A time of 0.5 sets 2, and
    /// a time of 0 gives infinity.
    /// </summary>
    public void SetAnimationTime(string name, float time, bool arms = true)
    {
        Animator playing = arms ? armsAnimator : legsAnimator;
        playing.SetFloat(name, 1f/time);
    }

    /// <summary>
    /// Sets the trigger of the mentioned name, and resets all other triggers.
    /// </summary>
    public void SetTrigger(string name, bool arms = true)
    {
        Animator playing = arms ? armsAnimator : legsAnimator;
        // Pending triggers are cleared first so an older trigger cannot fire after this one.
        ResetTriggers(arms);
        playing.SetTrigger(name);
    }

    /// <summary>
    /// Moves to the provided state over a fixed time on the arms or legs animator.
    /// </summary>
    public void SwitchTo(string name, bool arms = true)
    {
        Animator playing = arms ? armsAnimator : legsAnimator;
        // The blend always lasts 0.1 seconds of real time, whatever the clip length.
        playing.CrossFadeInFixedTime(name, .1f);
    }
}
