/*
 * Places four units in the shared scene and asks each search area shape which live units it
 * reaches from the origin, facing a direction, at a normalized time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The search areas find the live units they reach, growing with the normalized time.</summary>
[Collection("Scene")]
public class SearchAreaTests
{
    static string Found(ISearchArea area, Vector3 direction, float normalizedTime)
    {
        // Sorting makes the comparison independent of the order GetTargets returns.
        return string.Join(" ", area.GetTargets(Vector3.zero, direction, normalizedTime).Select(u => u.name + "@" + u.GetPosition().x + "," + u.GetPosition().z).OrderBy(s => s));
    }

    [Fact]
    public void CirclesSectorsAndRectanglesReachWhatTheirShapeAndTimeCover()
    {
        // Units stand at (0,0), (2,0), (-2,0) and (0,4).
        Level level = Scene.Play("Areas", "Grass,0,0|Grass,2,0|Grass,-2,0|Grass,0,4", "==", "Apple,0,0,0|Apple,2,0,1|Pear,-2,0,1|Apple,0,4,1", "-1|-1|-1|-1", "-1");

        Assert.Equal("Apple@0,0 Apple@2,0 Pear@-2,0", Found(new CircularSearchArea(1.5f), Vector3.right, 1f));
        Assert.Equal("Apple@0,0", Found(new CircularSearchArea(1.5f), Vector3.right, 0.5f));
        // A 136° sector facing right reaches (2,0), but not (-2,0) behind it or (0,4).
        Assert.Equal("Apple@0,0 Apple@2,0", Found(new SectorSearchArea(3f, Mathf.Deg2Rad * 136f), Vector3.right, 1f));
        Assert.Equal("Apple@0,0 Pear@-2,0", Found(new SectorSearchArea(3f, Mathf.PI), Vector3.left, 1f));
        // At time 0, only the unit at the origin is found.
        Assert.Equal("Apple@0,0", Found(new SectorSearchArea(3f, Mathf.PI), Vector3.right, 0f));
        Assert.Equal("Apple@0,0 Apple@0,4", Found(new RectangularSearchArea(0.9f, 3.6f), Vector3.forward, 1f));
        Assert.Equal("Apple@0,0", Found(new RectangularSearchArea(0.9f, 3.6f), Vector3.forward, 0.5f));

        // Five damage from the origin unit drops the Apple at (2,0) from the circle's results.
        Scene.Unit(level, 2, 0).Damage(5, Scene.Unit(level, 0, 0).PrimaryAction, Scene.Unit(level, 0, 0), null, Vector3.zero);
        Assert.Equal("Apple@0,0 Pear@-2,0", Found(new CircularSearchArea(1.5f), Vector3.right, 1f));
        level.UnloadForPlay();
    }
}
