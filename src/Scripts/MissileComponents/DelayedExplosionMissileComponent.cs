/*
 * Makes a missile explode over an area when it hits a unit, either at once or after a countdown.
 * With a positive wait, the first impact starts the timer and remembers the missile, and each
 * later missile update advances it with a step of 1. With no wait, the explosion happens on
 * impact. Exploding damages the units the search returns, pushes them, shows an effect and
 * recycles the missile.
 */
using UnityEngine;

public class DelayedExplosionMissileComponent : MissileComponent
{
    private int damage;
    private float push;
    private bool canBeParried;

    private Timer explodeTimer;

    private bool exploding;
    
    private ISearchArea search;
    private ObjectPool<AnimatedEffect> effectPool;

    private Missile parent;

    public DelayedExplosionMissileComponent(ObjectPool<AnimatedEffect> effectPool, int damage, float push, float explodeWaitTime, ISearchArea search, bool canBeParried = true)
    {
        this.damage = damage;
        this.push = push;
        this.canBeParried = canBeParried;
        this.effectPool = effectPool;
        this.search = search;

        if (explodeWaitTime > 0)
        {
            explodeTimer = new Timer(explodeWaitTime, 0);
        }
    }

    public override void OnLaunch()
    {
        // Per-launch reset; exploding stays true after an explosion until this runs again.
        exploding = false;
        if (explodeTimer != null)
        {
            explodeTimer.Complete();
        }
    }

    public override void OnUpdate()
    {
        if (exploding)
        {
            explodeTimer.TimerUpdate(1);
            if (explodeTimer.done)
            {
                Explode(parent);
            }
        }
    }

    public override void OnImpact(Unit U, Missile parent)
    {
        if (explodeTimer != null)
        {
            if (!exploding)
            {
                exploding = true;
                explodeTimer.Activate(false);
                this.parent = parent;
            }
        }
        else
        {
            Explode(parent);
        }
    }

    private void Explode(Missile parent)
    {
        foreach (Unit u in search.GetTargets(parent.transform.position, parent.direction, 1f))
        {
            // Push points from the blast to each unit, scaled by push; the missile is passed as
            // the parry source only when canBeParried.
            u.Damage(damage, CastingAction, null, canBeParried ? parent : null, (u.transform.position - parent.transform.position).normalized * push, false);
        }

        effectPool.Give().transform.position = parent.transform.position;
        parent.Recycle();
    }
}
