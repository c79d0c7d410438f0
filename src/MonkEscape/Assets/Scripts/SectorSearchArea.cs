using UnityEngine;

/// <summary>
/// A sector of a circle around the position, centred on the direction, angle in radians.
/// Over the normalized time it sweeps open from its right edge to its left.
/// </summary>
public class SectorSearchArea : SearchArea
{
    private float radius;
    private float angle;

    public SectorSearchArea(float radius, float angle)
    {
        this.radius = radius;
        this.angle = angle;
    }

    protected override bool Contains(Vector3 offset, Vector3 direction, float normalizedTime, float unitRadius)
    {
        float distance = offset.magnitude;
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

    public override void PlaceSplat(Splat splat, Vector3 casterPosition, Vector3 offset, Vector3 direction, Transform follow)
    {
        splat.Place(casterPosition + offset, Quaternion.LookRotation(direction, Vector3.up), radius, follow);
    }
}
