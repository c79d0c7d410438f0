/*
 * Keeps a moving agent's route to a target current through the shared Pathing grid. Each update
 * first drops path points the agent is about to reach. It then keeps the rest, searches anew, or,
 * when a tracked target has drifted, splices a short search from the target onto the existing
 * route. GetPathingMovement returns the unit direction to the first remaining point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathingAgent
{
    private float radius;
    private CollisionAgent parent;

    private Transform oldTarget;

    private List<PathingPoint> path = new List<PathingPoint>();

    /// <summary>
    /// Points cut from the end of the old route before rejoining, giving the splice room to
    /// approach the moved target.
    /// </summary>
    private int rejoinTrimCount = 15;

    private float maxUpdateDelay = .1f;
    /// <summary>
    /// Refreshed on every UpdatePath(Transform) call, so the full re-path fires only after a gap of
    /// over 0.1 s between calls.
    /// </summary>
    private DateTime lastPathTime;

    public PathingAgent(float radius, CollisionAgent parent)
    {
        this.radius = radius;
        this.parent = parent;

        lastPathTime = DateTime.Now;
    }

    /// <summary>
    /// Only checks that points remain; the target argument is not examined.
    /// </summary>
    private bool PathIsStillValid(Vector3 newTarget)
    {
        if (path == null || path.Count == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True at 3 point spacings (0.375 units) or more from the path's end. It needs a non-empty
    /// path, which callers ensure by checking PathIsStillValid first.
    /// </summary>
    private bool TargetTooFar(Vector3 target)
    {
        return Vector3.Distance(target, path[path.Count - 1].pos) >= Pathing.pointDistance * 3;
    }

    private Vector3 GetPosition(Transform transform)
    {
        return new Vector3(transform.position.x, 0, transform.position.z);
    }

    private void UpdatePath(Vector3 target)
    {
        float speed = parent.GetExpectedSpeed();

        // Points within one frame's expected travel plus 0.1 count as reached.
        while (path != null && path.Count > 0 && Vector3.Distance(parent.transform.position, path[0].pos) < speed + .1f)
        {
            path.RemoveAt(0);
        }

        if (!PathIsStillValid(target) || TargetTooFar(target))
        {
            path = Pathing.instance.GetPath(parent.transform.position, target, radius);
        }
    }

    public void UpdatePath(Transform newTarget)
    {
        if ((DateTime.Now - lastPathTime).TotalSeconds > maxUpdateDelay)
        {
            path = Pathing.instance.GetPath(parent.transform.position, GetPosition(newTarget), radius);
            oldTarget = newTarget;
            lastPathTime = DateTime.Now;
        }
        else
        {
            lastPathTime = DateTime.Now;
            float speed = parent.GetExpectedSpeed();

            while (path != null && path.Count > 0 && Vector3.Distance(parent.transform.position, path[0].pos) < speed + .1f)
            {
                path.RemoveAt(0);
            }

            if (!PathIsStillValid(GetPosition(newTarget)) || oldTarget != newTarget)
            {
                path = Pathing.instance.GetPath(parent.transform.position, GetPosition(newTarget), radius);
            }
            else if (TargetTooFar(GetPosition(newTarget)))
            {
                // Searches backward from the target, with the trimmed path as validSet, so it
                // stops on touching that path. thisSearch starts at the meeting point: e.g. 40
                // points trimmed to 25, meeting at index 20, keeps 0–19 and appends the new
                // segment. With no meeting point, the search replaces the path.
                path.RemoveRange(path.Count - Mathf.Min(path.Count, rejoinTrimCount), Mathf.Min(path.Count, rejoinTrimCount));

                HashSet<PathingPoint> visited = new HashSet<PathingPoint>(path);
                List<PathingPoint> thisSearch = Pathing.instance.GetPath(GetPosition(newTarget), parent.transform.position, radius, visited, true);

                int j;
                bool foundOverlap = false;
                for (j = 0; j < path.Count; j++)
                {
                    if (path[j] == thisSearch[0])
                    {
                        foundOverlap = true;
                        break;
                    }
                }

                if (foundOverlap)
                {
                    path.RemoveRange(j, path.Count - j);
                    path.InsertRange(path.Count, thisSearch);
                }
                else
                {
                    path = thisSearch;
                }

            }
        }
        oldTarget = newTarget;
    }

    /// <summary>
    /// Every branch of UpdatePath leaves a non-empty path or a fresh search result of at least one
    /// point, so path[0] exists.
    /// </summary>
    public Vector3 GetPathingMovement(Transform target)
    {
        UpdatePath(target);
        return (path[0].pos - parent.transform.position).normalized;
    }

    public Vector3 GetPathingMovement(Vector3 target)
    {
        UpdatePath(target);
        return (path[0].pos - parent.transform.position).normalized;
    }
}
