using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point of Pathing's grid: its position, its neighbours, how far it lies from walls and holes, and the marks of a search.
/// </summary>
public class PathingPoint
{
    public Vector3 pos;
    public int i;
    public int j;

    public PathingPoint[] neighbors;
    public PathingPoint[] diagonalNeighbors;

    public bool connected;
    public bool blocked;
    public bool hole;

    public float distToBlocked = float.MaxValue;
    public float distToWall = float.MaxValue;
    public float distToHole = float.MaxValue;

    public float distFromSource;
    public float distToTarget;
    public PathingPoint previous;

    public bool highlighted;
    public bool orange;
    public bool pink;

    public PathingPoint(Vector3 pos, int i, int j)
    {
        this.pos = pos;
        this.i = i;
        this.j = j;
    }

    public void SetupNeighbors(List<PathingPoint> neighbors, List<PathingPoint> diagonalNeighbors)
    {
        this.neighbors = neighbors.ToArray();
        this.diagonalNeighbors = diagonalNeighbors.ToArray();
    }

    public float Dist(PathingPoint other)
    {
        return Vector3.Distance(pos, other.pos);
    }

    /// <summary>
    /// Whether an agent of this radius may stand here; a negative radius accepts every point.
    /// </summary>
    public bool Pathable(float radius)
    {
        return radius < 0 || (!blocked && distToBlocked > radius);
    }

    public bool PathableWallsOnly(float radius)
    {
        return radius < 0 || (!(blocked && !hole) && distToWall > radius);
    }

    public bool PathableHolesOnly(float radius)
    {
        return radius < 0 || (!hole && distToHole > radius);
    }

    /// <summary>
    /// Whether the position already lies past this point on the way to next (on the ground plane).
    /// </summary>
    public bool PositionIsBetween(Vector3 position, PathingPoint next)
    {
        Vector3 toPosition = new Vector3(position.x - pos.x, 0, position.z - pos.z);
        Vector3 toNext = new Vector3(next.pos.x - pos.x, 0, next.pos.z - pos.z);
        return Vector3.Dot(toPosition, toNext) > 0;
    }
}
