/*
 * Lets an object be parried along a vector and report its parry direction.
 */
using UnityEngine;

public interface IParryable
{
    void GetParried(Vector3 direction);
    Vector3 GetParryDirection();
    
}
