/*
 * Resolves agent movement each frame in three passes over the registered agents, skipping disabled
 * ones. First every agent moves, then transforms are synced to physics, and only then are
 * collisions detected and spacing applied. Main calls this from LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionManager : MonoBehaviour
{
    public static CollisionManager instance;

    List<CollisionAgent> agents = new List<CollisionAgent>();

    void Awake() {
        instance = this;
    }

    public void RegisterAgent(CollisionAgent A) {
        agents.Add(A);
    }

    public void UnregisterAgent(CollisionAgent A) {
        agents.Remove(A);
    }
    
    public void UpdateCollisions()
    {
        for (int i = 0; i < agents.Count; i++) {
            if (agents[i].disabled) continue;
            agents[i].MoveUsingVelocity();
        }
        // Pushes the moved transforms to the physics engine so the detection pass queries this
        // frame's positions.
        Physics.SyncTransforms();
        for (int i = 0; i < agents.Count; i++) {
            if (agents[i].disabled) continue;
            agents[i].DetectAgentCollisions();
        }
        for (int i = 0; i < agents.Count; i++) {
            if (agents[i].disabled) continue;
            agents[i].CollisionSpacing();
        }
    }
}
