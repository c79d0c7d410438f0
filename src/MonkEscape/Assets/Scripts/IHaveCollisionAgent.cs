/*
 * Lets an object hand out its CollisionAgent through one accessor.
 */
using UnityEngine;

public interface IHaveCollisionAgent
{
    CollisionAgent GetCollisionAgent();
}
