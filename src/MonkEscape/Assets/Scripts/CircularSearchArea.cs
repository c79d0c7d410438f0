/*
 * Tests whether a unit lies within a circle around the search position whose radius grows in step
 * with the normalized time. It places the splat at the circle's full radius.
 */
using UnityEngine;

/// <summary>
/// A circle around the position; its radius grows with the normalized time.
/// </summary>
[System.Serializable]
public class CircularSearchArea : SearchArea
{
    [SerializeField]
    private float radius;

    public CircularSearchArea(float radius)
    {
        this.radius = radius;
    }

    protected override bool Contains(Vector3 offset, Vector3 direction, float normalizedTime, float unitRadius)
    {
        // A unit counts once its edge touches the circle: with radius 4, normalizedTime 0.5 and
        // unit radius 0.5, offsets up to 2.5 pass.
        return offset.magnitude <= radius * normalizedTime + unitRadius;
    }

    public override void PlaceSplat(Splat splat, Vector3 casterPosition, Vector3 offset, Vector3 direction, Transform follow)
    {
        splat.Place(casterPosition + offset, Quaternion.LookRotation(direction, Vector3.up), radius, follow);
    }
}
