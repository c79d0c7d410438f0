using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A rectangle of the given width reaching length along the direction from the position;
/// its reach grows with the normalized time.
/// </summary>
public class RectangularSearchArea : ISearchArea
{
    private float width;
    private float length;

    public RectangularSearchArea(float width, float length)
    {
        this.width = width;
        this.length = length;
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
        float unitRadius = U.GetCollisionAgent().GetColliderRadius();
        float along = Vector3.Dot(offset, direction);
        float across = Mathf.Abs(Vector3.Dot(offset, Vector3.Cross(Vector3.up, direction)));
        return along >= -unitRadius && along <= length * normalizedTime + unitRadius && across <= width / 2f + unitRadius;
    }

    public void PlaceSplat(Splat splat, Vector3 casterPosition, Vector3 offset, Vector3 direction, Transform follow)
    {
        splat.Place(casterPosition + offset, Quaternion.LookRotation(direction, Vector3.up), 1f, follow);
        splat.SetSize(width, length);
    }
}
