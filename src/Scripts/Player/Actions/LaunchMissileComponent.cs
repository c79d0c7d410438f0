using UnityEngine;

// Launches a missile from the pool at the stage's start, from the caster plus the action's offset, along its direction.
// It flies through units: its components (a delayed explosion) end it after an impact.
public class LaunchMissileComponent : ActionComponent{
    public LaunchMissileComponent(Unit caster, ObjectPool<Missile> pool, MissileComponent[] components, float speed, float distance){
        this.caster = caster;
        this.pool = pool;
        this.components = components;
        this.speed = speed;
        this.distance = distance;
    }
    public override void Activate(Vector3 position, Vector3 direction){
        offset = position;
        this.direction = direction;
    }
    public override void OnStart(){
        Missile missile = pool.Give();
        missile.SetProperties(caster, components, speed, distance, false);
        missile.Launch(caster.transform.position + offset, direction);
    }
    public override void SetCastingAction(Action action){
        base.SetCastingAction(action);
        foreach(MissileComponent component in components){
            component.SetCastingAction(action);
        }
    }
    Unit caster;
    ObjectPool<Missile> pool;
    MissileComponent[] components;
    float speed;
    float distance;
    Vector3 offset;
    Vector3 direction;
}
