using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sector of a circle around the position, centred on the direction, angle in radians.
/// Over the normalized time it sweeps open from its right edge to its left.
/// </summary>
public class SectorSearchArea : ISearchArea
{
    private float radius;
    private float angle;

    public SectorSearchArea(float radius, float angle)
    {
        this.radius = radius;
        this.angle = angle;
    }

    public List<Unit> GetTargets(Vector3 position, Vector3 direction, float normalizedTime)
    {
        List<Unit> targets = Main.FilterEnemies(U => Contains(U, position, direction, normalizedTime));
        if (Contains(Main.player, position, direction, normalizedTime))
        {
            targets.Add(Main.player);
        }
        return targets;
    }

    private bool Contains(Unit U, Vector3 position, Vector3 direction, float normalizedTime)
    {
        if (!U.LoadedForPlay || U.dead)
        {
            return false;
        }
        Vector3 offset = U.GetPosition() - position;
        offset.y = 0f;
        float distance = offset.magnitude;
        float unitRadius = U.GetCollisionAgent().GetColliderRadius();
        if (distance > radius + unitRadius)
        {
            return false;
        }
        if (distance <= unitRadius)
        {
            return true;
        }
        // Signed angle from the direction, positive to the right.
        float offsetAngle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(offset / distance, direction), -1f, 1f));
        if (Vector3.Dot(offset, Vector3.Cross(Vector3.up, direction)) < 0f)
        {
            offsetAngle = -offsetAngle;
        }
        return offsetAngle <= angle / 2f && offsetAngle >= angle / 2f - angle * normalizedTime;
    }

    public void PlaceSplat(Splat splat, Vector3 casterPosition, Vector3 offset, Vector3 direction, Transform follow)
    {
        splat.Place(casterPosition + offset, Quaternion.LookRotation(direction, Vector3.up), radius, follow);
    }
}
