using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A circle around the position; its radius grows with the normalized time.
/// </summary>
[System.Serializable]
public class CircularSearchArea : ISearchArea
{
    [SerializeField]
    private float radius;

    public CircularSearchArea(float radius)
    {
        this.radius = radius;
    }

    public List<Unit> GetTargets(Vector3 position, Vector3 direction, float normalizedTime)
    {
        List<Unit> targets = Main.FilterEnemies(U => Contains(U, position, normalizedTime));
        if (Contains(Main.player, position, normalizedTime))
        {
            targets.Add(Main.player);
        }
        return targets;
    }

    private bool Contains(Unit U, Vector3 position, float normalizedTime)
    {
        Vector3 offset = U.GetPosition() - position;
        offset.y = 0f;
        return U.LoadedForPlay && !U.dead && offset.magnitude <= radius * normalizedTime + U.GetCollisionAgent().GetColliderRadius();
    }

    public void PlaceSplat(Splat splat, Vector3 casterPosition, Vector3 offset, Vector3 direction, Transform follow)
    {
        splat.Place(casterPosition + offset, Quaternion.LookRotation(direction, Vector3.up), radius, follow);
    }
}
