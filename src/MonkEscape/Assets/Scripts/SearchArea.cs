using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the search areas share: the live units (Main's enemies and the player) whose collider circle the area reaches.
/// </summary>
public abstract class SearchArea : ISearchArea
{
    public List<Unit> GetTargets(Vector3 position, Vector3 direction, float normalizedTime)
    {
        List<Unit> targets = Main.FilterEnemies(U => Reaches(U, position, direction, normalizedTime));
        if (Reaches(Main.player, position, direction, normalizedTime))
        {
            targets.Add(Main.player);
        }
        return targets;
    }

    private bool Reaches(Unit U, Vector3 position, Vector3 direction, float normalizedTime)
    {
        Vector3 offset = U.GetPosition() - position;
        offset.y = 0f;
        return U.LoadedForPlay && !U.dead && Contains(offset, direction, normalizedTime, U.GetCollisionAgent().GetColliderRadius());
    }

    /// <summary>Whether a unit of that radius, at that offset from the area's position, lies in the area.</summary>
    protected abstract bool Contains(Vector3 offset, Vector3 direction, float normalizedTime, float unitRadius);

    public abstract void PlaceSplat(Splat splat, Vector3 casterPosition, Vector3 offset, Vector3 direction, Transform follow);
}
