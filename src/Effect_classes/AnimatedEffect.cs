using UnityEngine;
/// <summary>
/// An effect with animations that is recycled whenever it finishes animationg.
/// </summary>
public class AnimatedEffect : PooledObject
{
    /// <summary>
    /// The animator of this object.
    /// </summary>
    [SerializeField]
    Animator anim;
    /// <summary>
    /// The name of the animation that to play first upon give.
    /// </summary>
    [SerializeField]
    string startingAnimation;

    public override void OnGive()
    {
        base.OnGive();
        // Pooled effects restart from the starting state every time they are handed out.
        anim.Play(startingAnimation);
    }

    public void Update()
    {
        // normalizedTime above 1 means the layer-0 state has passed its first full play. Waiting
        // until no transition is running avoids recycling mid-blend. Looping clips recycle after
        // their first pass.
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && !anim.IsInTransition(0))
            Recycle();
    }
}
