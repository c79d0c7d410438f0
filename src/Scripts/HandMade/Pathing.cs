/*
 * Builds a grid of points spaced an eighth of a unit apart over a loaded level and answers path
 * and walkability queries on it. Load measures the level's bounds, turns wall tiles and the empty
 * tiles beside terrain into 2×2 blockers, and hands them to LoadInternal. LoadInternal links
 * neighboring points, stamps each blocker and its distance falloff into the grid, then blocks
 * every point not reachable from the player's start. Queries snap world positions to grid points
 * and run a best-first search whose bookkeeping lives on the shared points, so each search
 * overwrites the last one's state. Static helpers reach the grid through the instance that Load
 * registered.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pathing : MonoBehaviour
{
    /// <summary>
    /// Set by the first Load call only; every static query goes through it, so a Load must run
    /// before any of them.
    /// </summary>
    public static Pathing instance;
    /// <summary>
    /// Spacing between grid points in world units; 0.125 gives 8 points per unit, so a span of 12
    /// units becomes 96 points.
    /// </summary>
    public static float pointDistance = .125f;
    [SerializeField] private Transform canvas;
    [SerializeField] private GameObject pointPrefab;
    [SerializeField] private bool pointVisualsActive;

    /// <summary>
    /// Grid origin: point [i, j] sits at baseCorner plus (i, j) times pointDistance. Load
    /// overwrites the serialized value.
    /// </summary>
    [SerializeField] private Vector3Int baseCorner;
    private Vector3Int maxCorner;

    [SerializeField] private PathingDebugDisplay debugDisplay;

    [SerializeField] private bool debugMiddleClick;

    /// <summary>
    /// Distance falloff around blockers is written only out to 3 units (24 points), so a point
    /// farther than that from every blocker keeps the distance values it was created with.
    /// </summary>
    public const float maxRadiusSupported = 3;

    private int xSize;
    private int zSize;
    private PathingPoint[,] grid;

    /// <summary>
    /// Axis-aligned rectangle centered at (xPos, zPos); xSize and zSize are full widths, and
    /// RegisterWall spans half of each on either side of the center.
    /// </summary>
    public struct Blocker
    {
        public float xPos;
        public float zPos;
        public float xSize;
        public float zSize;
        public Blocker(float xPos, float zPos, float xSize, float zSize)
        {
            this.xPos = xPos;
            this.zPos = zPos;
            this.xSize = xSize;
            this.zSize = zSize;
        }
    }

    /// <summary>
    /// Order matters: the bounds come first because TryAddEmptySpaceBlocker reads baseCorner and
    /// maxCorner, and the blockers are collected before LoadInternal stamps them.
    /// </summary>
    public void Load(Level level)
    {
        if(instance == null)
        {
            instance = this;
        }

        // Bounds of all keys across every layer, widened by 1 on each side to cover the 2-wide
        // tile around each key.
        int minX = int.MaxValue;
        int maxX = int.MinValue;
        int minZ = int.MaxValue;
        int maxZ = int.MinValue;

        for (int i = 0; i < level.layers.Length; i++)
        {
            foreach (Vector3Int V in level.layers[i].Keys)
            {
                if (minX > V.x - 1)
                {
                    minX = V.x - 1;
                }
                if (maxX < V.x + 1)
                {
                    maxX = V.x + 1;
                }
                if (minZ > V.z - 1)
                {
                    minZ = V.z - 1;
                }
                if (maxZ < V.z + 1)
                {
                    maxZ = V.z + 1;
                }
            }
        }

        // A further 3-unit margin, matching maxRadiusSupported, keeps falloff from edge blockers
        // inside the grid. Example: keys from x=0 to x=4 give minX=-1 and maxX=5, so
        // baseCorner.x=-4 and maxCorner.x=8.
        baseCorner = new Vector3Int(minX - 3, 0, minZ - 3);
        maxCorner = new Vector3Int(maxX + 3, 0, maxZ + 3);

        // With the example above the span is 8 - (-4) = 12 units, and 12 / 0.125 = 96 points along
        // x.
        xSize = Mathf.CeilToInt((maxX + 3 - (minX - 3))/pointDistance);
        zSize = Mathf.CeilToInt((maxZ + 3 - (minZ - 3))/pointDistance);

        List<Blocker> walls = new List<Blocker>();
        HashSet<Vector3Int> emptySpacesAdded = new HashSet<Vector3Int>();

        foreach (Vector3Int V in level.layers[(int)Level.Layer.Walls].Keys)
        {
            walls.Add(new Blocker(V.x, V.z, 2, 2));
        }

        // Checks the four tiles 2 units from each terrain tile; any without terrain is blocked
        // like a wall. emptySpacesAdded stops a gap beside several terrain tiles from being added
        // twice.
        foreach (Vector3Int V in level.layers[(int)Level.Layer.Terrain].Keys)
        {
            TryAddEmptySpaceBlocker(level, new Vector3Int(V.x + 2, V.y, V.z), walls, emptySpacesAdded);
            TryAddEmptySpaceBlocker(level, new Vector3Int(V.x - 2, V.y, V.z), walls, emptySpacesAdded);
            TryAddEmptySpaceBlocker(level, new Vector3Int(V.x, V.y, V.z + 2), walls, emptySpacesAdded);
            TryAddEmptySpaceBlocker(level, new Vector3Int(V.x, V.y, V.z - 2), walls, emptySpacesAdded);
        }

        // Start of the reachability flood is the Units key whose option is 0. If several match,
        // the last one enumerated wins, and if none matches the origin is used.
        Vector3Int playerPos = Vector3Int.zero;
        foreach (Vector3Int V in level.layers[(int)Level.Layer.Units].Keys)
        {
            if (((ILevelLayerOptions)level.layers[(int)Level.Layer.Units][V]).GetCurrentOption() == 0)
            {
                playerPos = V;
            }
        }

        LoadInternal(walls, playerPos);
    }

    /// <summary>
    /// Skips positions that hold terrain, were already added, or lie on or outside the corner
    /// bounds, which keeps the blocker inside the grid.
    /// </summary>
    private void TryAddEmptySpaceBlocker(Level level, Vector3Int V, List<Blocker> walls, HashSet<Vector3Int> emptySpacesAdded)
    {
        if (!level.layers[(int)Level.Layer.Terrain].ContainsKey(V) && !emptySpacesAdded.Contains(V))
        {
            if(V.x > baseCorner.x && V.z > baseCorner.z && V.x < maxCorner.x && V.z < maxCorner.z)
            {
                emptySpacesAdded.Add(V);
                walls.Add(new Blocker(V.x, V.z, 2, 2));
            }
        }
    }

    private void LoadInternal(List<Blocker> walls, Vector3Int playerPos)
    {
        grid = new PathingPoint[xSize, zSize];

        for(int i = 0; i < xSize; i++)
        {
            for(int j = 0; j < zSize; j++)
            {
                grid[i, j] = new PathingPoint(new Vector3(baseCorner.x + (i * pointDistance), 0, baseCorner.z + (j * pointDistance)), i, j);
            }
        }

        // Orthogonal and diagonal neighbors are stored apart because the reachability flood uses
        // only orthogonal ones while path search uses both. Edge points get fewer entries; a
        // corner point has 2 orthogonal and 1 diagonal.
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < zSize; j++)
            {
                List<PathingPoint> neighbors = new List<PathingPoint>();
                List<PathingPoint> diagonalNeighbors = new List<PathingPoint>();

                if(i > 0)
                {
                    neighbors.Add(grid[i - 1, j]);
                    if(j > 0)
                    {
                        diagonalNeighbors.Add(grid[i - 1, j - 1]);
                    }
                    if (j < zSize - 1)
                    {
                        diagonalNeighbors.Add(grid[i - 1, j + 1]);
                    }
                }
                if (i < xSize - 1)
                {
                    neighbors.Add(grid[i + 1, j]);
                    if (j > 0)
                    {
                        diagonalNeighbors.Add(grid[i + 1, j - 1]);
                    }
                    if (j < zSize - 1)
                    {
                        diagonalNeighbors.Add(grid[i + 1, j + 1]);
                    }
                }
                if (j > 0)
                {
                    neighbors.Add(grid[i, j - 1]);
                }
                if (j < zSize - 1)
                {
                    neighbors.Add(grid[i, j + 1]);
                }

                grid[i, j].SetupNeighbors(neighbors, diagonalNeighbors);
            }
        }

        if (pointVisualsActive)
        {
            debugDisplay.SetBoundingBox(baseCorner.x, baseCorner.z, xSize, zSize);
            debugDisplay.Checker();
            debugDisplay.gameObject.SetActive(true);
        }

        foreach (Blocker B in walls)
        {
            RegisterWall(B);
        }

        SetConnectedPoints(playerPos);

        if (pointVisualsActive)
        {
            debugDisplay.UpdateAllPointColors(grid);
        }

    }

    /// <summary>
    /// Depth-first flood from the player's point over orthogonal neighbors pathable at radius 0.1,
    /// taking points off the end of frontier like a stack. A point can be pushed twice before it is
    /// popped and marked visited, which only repeats work. Every point the flood never reaches is
    /// then blocked, so searches cannot route into sealed-off areas.
    /// </summary>
    private void SetConnectedPoints(Vector3Int playerPos)
    {
        PathingPoint centerPoint = GetClosestPoint(playerPos, 0.1f);

        List<PathingPoint> frontier = new List<PathingPoint>();
        frontier.Add(centerPoint);

        HashSet<PathingPoint> visited = new HashSet<PathingPoint>();

        while (frontier.Count > 0)
        {
            PathingPoint ppCurrent = frontier[frontier.Count - 1];
            ppCurrent.connected = true;
            visited.Add(ppCurrent);
            frontier.RemoveAt(frontier.Count - 1);

            for (int i = 0; i < ppCurrent.neighbors.Length; i++)
            {
                if (!visited.Contains(ppCurrent.neighbors[i]) && ppCurrent.neighbors[i].Pathable(0.1f))
                {
                    frontier.Add(ppCurrent.neighbors[i]);
                }
            }
        }

        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < zSize; j++)
            {
                if (!grid[i, j].connected)
                {
                    grid[i, j].blocked = true;
                }
            }
        }
    }

    public void Update()
    {
        if(debugMiddleClick && Input.GetMouseButtonDown(2))
        {
            GetPath(Main.player.transform.position, InputLibrary.MouseGroundPosition(), Main.player.GetCollisionAgent().GetColliderRadius(), null, false, true);
        }
    }

    /// <summary>
    /// Snaps both ends to the nearest grid point pathable for the radius, then searches. The result
    /// runs source to target, or target to source when reverse is set; a validSet stops the search
    /// on reaching any point in it. An unreachable target yields a path to the reached point
    /// nearest it.
    /// </summary>
    public List<PathingPoint> GetPath(Vector3 source, Vector3 target, float radius, HashSet<PathingPoint> validSet = null, bool reverse = false, bool highlight = false)
    {
        PathingPoint ppSource = GetClosestPoint(source, radius);
        PathingPoint ppTarget = GetClosestPoint(target, radius);

        List<PathingPoint> path = GetPath(ppSource, ppTarget, radius, reverse, validSet);

        // Drops the source-end point when the source already lies between it and the next point,
        // so the agent is not sent backward. With reverse the source end is the last element, and
        // its next point is the one before it.
        if (path.Count > 1)
        {
            int first = reverse ? path.Count - 1 : 0;
            if (path[first].PositionIsBetween(source, path[reverse ? first - 1 : 1]))
            {
                path.RemoveAt(first);
            }
        }

        if (highlight)
        {
            HighlightPath(path);
        }

        if (Main.debug)
        {
            HashSet<PathingPoint> visited = new HashSet<PathingPoint>();
            foreach (PathingPoint pp in path)
            {
                if (visited.Contains(pp))
                {
                    Debug.LogError("Duplicate point in path!");
                    break;
                }
                visited.Add(pp);
            }
        }
        return path;
    }

    /// <summary>
    /// Orange flags set by GetClosestPoint are cleared only after the colors are redrawn, so each
    /// highlight shows the snap points used since the previous one.
    /// </summary>
    public void HighlightPath(List<PathingPoint> path)
    {
        UnhighlightAll();
        foreach (PathingPoint pp in path)
        {
            pp.highlighted = true;
        }
        debugDisplay.ApplyPointUpdates();
        debugDisplay.UpdateAllPointColors(grid);

        foreach (PathingPoint pp in grid)
        {
            pp.orange = false;
        }
    }

    /// <summary>
    /// The route is searched with radius -1 rather than the caller's radius. Each point on it is
    /// then tested against walls only at the given radius, and the method returns false at the
    /// first failure. The two methods below differ only in the test they apply.
    /// </summary>
    public static bool DirectPathHasNoWalls(Vector3 source, Vector3 target, float radius)
    {
        foreach (PathingPoint pp in instance.GetPath(source, target, -1))
        {
            if (!pp.PathableWallsOnly(radius))
            {
                return false;
            }
        }
        return true;
    }

    public static bool DirectPathHasNoHoles(Vector3 source, Vector3 target, float radius)
    {
        foreach (PathingPoint pp in instance.GetPath(source, target, -1))
        {
            if (!pp.PathableHolesOnly(radius))
            {
                return false;
            }
        }
        return true;
    }

    public static bool DirectPathIsPathable(Vector3 source, Vector3 target, float radius)
    {
        foreach (PathingPoint pp in instance.GetPath(source, target, -1))
        {
            if (!pp.Pathable(radius))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Tests the single grid point nearest the target, snapped with radius -1, against the given
    /// radius.
    /// </summary>
    public static bool IsPathable(Vector3 target, float radius)
    {
        PathingPoint source = instance.GetClosestPoint(target, -1);
        return source.Pathable(radius);
    }
    public static bool IsPathableWallsOnly(Vector3 target, float radius)
    {
        PathingPoint source = instance.GetClosestPoint(target, -1);
        return source.PathableWallsOnly(radius);
    }

    public static bool IsPathableHolesOnly(Vector3 target, float radius)
    {
        PathingPoint source = instance.GetClosestPoint(target, -1);
        return source.PathableHolesOnly(radius);
    }

    /// <summary>
    /// Best-first search. Each newly reached point is queued with its straight-line distance from
    /// the source plus its straight-line distance to the target, not an accumulated path length.
    /// Points are marked visited on discovery, so each previous link is set once. The loop ends
    /// when the frontier empties, the target is reached, or the nearest-to-target point is in
    /// validSet.
    /// </summary>
    private List<PathingPoint> GetPath(PathingPoint source, PathingPoint target, float radius, bool reverse, HashSet<PathingPoint> validSet = null)
    {
        HashSet<PathingPoint> visited = new HashSet<PathingPoint>();
        PriorityQueue<PathingPoint> frontier = new PriorityQueue<PathingPoint>();

        visited.Add(source);
        frontier.Add(source, 0);

        // previous links persist on the shared points between searches. Clearing the source's link
        // stops the walk back below from running past the source into a stale chain.
        source.distFromSource = 0;
        source.distToTarget = source.Dist(target);
        source.previous = null;

        // Reached point with the smallest distToTarget; the walk back starts here, so an
        // unreachable target still gives a path to the closest reachable point.
        PathingPoint closestTarget = source;
        PathingPoint current;

        while (frontier.Count > 0 && closestTarget != target && (validSet == null || !validSet.Contains(closestTarget)))
        {
            current = frontier.Pop();

            for (int i = 0; i < current.neighbors.Length; i++)
            {
                TryAddPoint(source, visited, frontier, current, current.neighbors[i], ref closestTarget, target, radius);
            }

            for (int i = 0; i < current.diagonalNeighbors.Length; i++)
            {
                TryAddPoint(source, visited, frontier, current, current.diagonalNeighbors[i], ref closestTarget, target, radius);
            }
        }

        List<PathingPoint> path = new List<PathingPoint>();
        current = closestTarget;
        while (current != null)
        {
            path.Add(current);
            current = current.previous;
        }

        if (!reverse)
        {
            path.Reverse();
        }

        return path;
    }

    private void TryAddPoint(PathingPoint source, HashSet<PathingPoint> visited, PriorityQueue<PathingPoint> frontier, PathingPoint current, PathingPoint neighbor, ref PathingPoint closestTarget, PathingPoint target, float radius)
    {
        if (!visited.Contains(neighbor) && neighbor.Pathable(radius))
        {
            visited.Add(neighbor);
            neighbor.distFromSource = neighbor.Dist(source);
            neighbor.distToTarget = neighbor.Dist(target);
            if (neighbor.distToTarget < closestTarget.distToTarget)
            {
                closestTarget = neighbor;
            }
            neighbor.previous = current;
            frontier.Add(neighbor, neighbor.distFromSource + neighbor.distToTarget);
        }
    }

    /// <summary>
    /// Rounds to the nearest index, clamped so off-grid positions snap to the edge. Example: 1.3
    /// units past baseCorner.x gives 1.3 / 0.125 = 10.4, which becomes column 10. If that point is
    /// not pathable, a breadth-first search over orthogonal neighbors returns the first pathable
    /// point, nearest in grid steps. Returned points are flagged orange for the debug display, and
    /// null comes back if nothing qualifies.
    /// </summary>
    public PathingPoint GetClosestPoint(Vector3 input, float radius)
    {
        int xMid = Mathf.RoundToInt(GetXFloat(input.x));
        int zMid = Mathf.RoundToInt(GetZFloat(input.z));

        PathingPoint closestPoint = grid[Mathf.Clamp(xMid, 0, xSize - 1), Mathf.Clamp(zMid, 0, zSize - 1)];

        if (closestPoint.Pathable(radius))
        {
            closestPoint.orange = true;
            return closestPoint;
        }

        List<PathingPoint> neighbors = new List<PathingPoint>();
        HashSet<PathingPoint> visited = new HashSet<PathingPoint>();

        neighbors.Add(closestPoint);
        visited.Add(closestPoint);

        List<PathingPoint> nextNeighbors = new List<PathingPoint>();
        while(neighbors.Count > 0)
        {
            foreach (PathingPoint pp in neighbors)
            {
                foreach (PathingPoint neighbor in pp.neighbors)
                {
                    if (neighbor.Pathable(radius))
                    {
                        neighbor.orange = true;
                        return neighbor;
                    }
                    else if(!visited.Contains(neighbor))
                    {
                        visited.Add(neighbor);
                        nextNeighbors.Add(neighbor);
                    }
                }
            }

            neighbors = nextNeighbors;
            nextNeighbors = new List<PathingPoint>();
        }

        Debug.LogError("No pathable closest point was found! Is a pathing agent too large for this level?");
        return null;
    }

    private float GetXFloat(float input)
    {
        return (input - baseCorner.x) / pointDistance;
    }

    private float GetZFloat(float input)
    {
        return (input - baseCorner.z) / pointDistance;
    }

    /// <summary>
    /// Row j lying zBump steps beyond startZ, across columns startX..endX, gets zBump ×
    /// pointDistance; 8 steps past the edge gives 1.0. The loop stops at the grid edge or after 24
    /// steps. Min keeps the smaller value where blockers overlap. The horizontal version mirrors
    /// this along x.
    /// </summary>
    private void RegisterDistanceFromSideVertical(int startX, int endX, int startZ, int zStep, bool isHole)
    {
        for (int zBump = 1, j = startZ + zStep; j >= 0 && j < zSize && zBump * pointDistance <= maxRadiusSupported; j += zStep, zBump++)
        {
            for (int i = startX; i <= endX; i++)
            {
                grid[i, j].distToBlocked = Mathf.Min(grid[i, j].distToBlocked, zBump * pointDistance);
                if (isHole)
                {
                    grid[i, j].distToHole = Mathf.Min(grid[i, j].distToHole, zBump * pointDistance);
                }
                else
                {
                    grid[i, j].distToWall = Mathf.Min(grid[i, j].distToWall, zBump * pointDistance);
                }
            }
        }
    }

    private void RegisterDistanceFromSideHorizontal(int startZ, int endZ, int startX, int xStep, bool isHole)
    {
        for (int xBump = 1, i = startX + xStep; i >= 0 && i < xSize && xBump * pointDistance <= maxRadiusSupported; i += xStep, xBump++)
        {
            for (int j = startZ; j <= endZ; j++)
            {
                grid[i, j].distToBlocked = Mathf.Min(grid[i, j].distToBlocked, xBump * pointDistance);
                if (isHole)
                {
                    grid[i, j].distToHole = Mathf.Min(grid[i, j].distToHole, xBump * pointDistance);
                }
                else
                {
                    grid[i, j].distToWall = Mathf.Min(grid[i, j].distToWall, xBump * pointDistance);
                }
            }
        }
    }

    /// <summary>
    /// Covers the diagonal quadrant beyond one corner, which the side passes miss. Points within
    /// maxRadiusSupported get their straight-line distance to the corner point; 3 steps across and
    /// 4 out gives sqrt(0.375² + 0.5²) = 0.625. Pink marks the corner for the debug display.
    /// </summary>
    private void RegisterDistanceFromCorner(int startX, int startZ, int xStep, int zStep, bool isHole)
    {
        grid[startX, startZ].pink = true;
        for (int i = startX + xStep; i >= 0 && i < xSize; i += xStep)
        {
            for(int j = startZ + zStep; j >= 0 && j < zSize; j += zStep)
            {
                if(Hypotenuse(Mathf.Abs(i - startX) * pointDistance, Mathf.Abs(j - startZ) * pointDistance) <= maxRadiusSupported)
                {
                    float distance = Vector3.Distance(grid[i, j].pos, grid[startX, startZ].pos);
                    grid[i, j].distToBlocked = Mathf.Min(distance, grid[i, j].distToBlocked);
                    if (isHole)
                    {
                        grid[i, j].distToHole = Mathf.Min(distance, grid[i, j].distToHole);
                    }
                    else
                    {
                        grid[i, j].distToWall = Mathf.Min(distance, grid[i, j].distToWall);
                    }
                }
            }
        }
    }

    private float Hypotenuse(float side1, float side2)
    {
        return Mathf.Sqrt((side1 * side1) + (side2 * side2));
    }

    /// <summary>
    /// Blocks every point in the rectangle, with bounds rounded outward and inclusive, then spreads
    /// distances from the four sides and four corners. Example: a 2×2 blocker at x=4 with
    /// baseCorner.x=-4 spans (3+4)/0.125 = 56 to (5+4)/0.125 = 72. Indices are used unclamped, so
    /// the blocker must lie inside the grid; Load's margin keeps its blockers there.
    /// </summary>
    private void RegisterWall(Blocker B, bool isHole = false)
    {
        int xMin = Mathf.FloorToInt(GetXFloat(B.xPos - B.xSize / 2));
        int zMin = Mathf.FloorToInt(GetZFloat(B.zPos - B.zSize / 2));

        int xMax = Mathf.CeilToInt(GetXFloat(B.xPos + B.xSize / 2));
        int zMax = Mathf.CeilToInt(GetZFloat(B.zPos + B.zSize / 2));

        for(int i = xMin; i <= xMax; i++)
        {
            for(int j = zMin; j <= zMax; j++)
            {
                grid[i, j].blocked = true;
                if (isHole)
                {
                    grid[i, j].hole = true;
                }
            }
        }

        RegisterDistanceFromSideVertical(xMin, xMax, zMax, 1, isHole);
        RegisterDistanceFromSideVertical(xMin, xMax, zMin, -1, isHole);

        RegisterDistanceFromSideHorizontal(zMin, zMax, xMax, 1, isHole);
        RegisterDistanceFromSideHorizontal(zMin, zMax, xMin, -1, isHole);

        RegisterDistanceFromCorner(xMin, zMin, -1, -1, isHole);
        RegisterDistanceFromCorner(xMin, zMax, -1, 1, isHole);
        RegisterDistanceFromCorner(xMax, zMin, 1, -1, isHole);
        RegisterDistanceFromCorner(xMax, zMax, 1, 1, isHole);
    }

    public void UnhighlightAll()
    {
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < zSize; j++)
            {
                grid[i, j].highlighted = false;
            }
        }
    }

    public void DisableDebugDisplay()
    {
        debugDisplay.gameObject.SetActive(false);
    }
}
