/*
 * Moves a pooled projectile in a straight line and forwards its lifecycle events to the attached
 * components. Launch resets it. Update moves it and recycles it once its travel exceeds its range.
 * Trigger contacts give each unit at most one impact before optionally stopping the missile.
 * SetProperties must come before Launch, since Launch seeds the hit set with the caster.
 */
using System.Collections.Generic;
using UnityEngine;

public class Missile : PooledObject, IParryable
{
    private float speed;
    private float distance;
    private float currentDistanceTraveled;
    private bool stopOnUnits;
    private bool stopOnWalls;
    private MissileComponent[] components;

    public Vector3 direction;
    /// <summary>
    /// Units already struck this flight; seeded with the caster so it is never struck by its own
    /// missile.
    /// </summary>
    private HashSet<Unit> hits;

    private Unit caster;

    public void SetProperties(Unit caster, MissileComponent[] components, float speed, float distance, bool stopOnUnits = true, bool stopOnWalls = true)
    {
        this.caster = caster;
        this.components = components;
        this.speed = speed;
        this.distance = distance;
        this.stopOnUnits = stopOnUnits;
        this.stopOnWalls = stopOnWalls;
    }

    private void Update()
    {
        transform.position += direction * speed * Time.deltaTime;
        // Range is tracked as accumulated speed × time: at speed 10 with distance 5 the missile is
        // recycled on the first frame past 0.5 s, after components get that frame's update.
        currentDistanceTraveled += speed * Time.deltaTime;

        OnUpdate();

        if (currentDistanceTraveled > distance)
        {
            Recycle();
        }
    }

    public void Launch(Vector3 position, Vector3 direction)
    {
        currentDistanceTraveled = 0;

        transform.position = position;
        this.direction = direction.normalized;
        hits = new HashSet<Unit>();
        hits.Add(caster);

        OnLaunch();
    }

    private void OnTriggerEnter(Collider other)
    {
        Unit unit = other.GetComponent<Unit>();

        if (unit && !hits.Contains(unit))
        {
            hits.Add(unit);
            OnImpact(unit);
            if(stopOnUnits)
            {
                Recycle();
            }
        }
        else if (stopOnWalls && ((1 << other.gameObject.layer) & LayerLibrary.wallLayer) != 0)
        {
            // Reached only for a collider that is not a new unit and whose layer bit is in the
            // wall layer mask.
            Recycle();
        }
    }
    private void OnLaunch()
    {
        if(components != null)
        {
            foreach (MissileComponent component in components)
            {
                component.OnLaunch();
            }
        }
    }

    private void OnUpdate()
    {
        if(components != null)
        {
            foreach (MissileComponent component in components)
            {
                component.OnUpdate();
            }
        }
    }

    private void OnImpact(Unit U)
    {
        if(components != null)
        {
            foreach(MissileComponent component in components)
            {
                component.OnImpact(U, this);
            }
        }
    }

    public Vector3 GetParryDirection()
    {
        return direction;
    }

    public void GetParried(Vector3 direction)
    {
        if(components != null)
        {
            foreach (MissileComponent component in components)
            {
                component.OnGetParried();
            }
        }
        Recycle();
    }
}
