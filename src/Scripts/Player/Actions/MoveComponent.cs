using UnityEngine;

// Moves the transform along the action's direction at speed for time seconds, starting delay seconds into the stage.
public class MoveComponent : ActionComponent{
    public MoveComponent(Transform transform, float speed, float time, float delay, bool stopAtWalls, bool stopAtHoles){
        this.transform = transform;
        this.speed = speed;
        this.time = time;
        this.delay = delay;
        this.stopAtWalls = stopAtWalls;
        this.stopAtHoles = stopAtHoles;
    }
    public override void Activate(Vector3 position, Vector3 direction){
        this.direction = direction;
    }
    public override void Update(float timeDelta, float currentTime, float maxTime){
        float end = maxTime - currentTime;
        float moveTime = Mathf.Min(end, delay + time) - Mathf.Max(end - timeDelta, delay);
        if(moveTime <= 0){
            return;
        }
        // The caster's centre may not enter a wall (or a hole) that stops it; it waits there instead.
        Vector3 target = transform.position + direction * speed * moveTime;
        if((stopAtWalls && !Pathing.IsPathableWallsOnly(target, 0)) || (stopAtHoles && !Pathing.IsPathableHolesOnly(target, 0))){
            return;
        }
        transform.position = target;
    }
    Transform transform;
    float speed;
    float time;
    float delay;
    bool stopAtWalls;
    bool stopAtHoles;
    Vector3 direction;
}
