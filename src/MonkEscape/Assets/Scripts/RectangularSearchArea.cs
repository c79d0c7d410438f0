using UnityEngine;

/// <summary>
/// A rectangle of the given width reaching length along the direction from the position;
/// its reach grows with the normalized time.
/// </summary>
public class RectangularSearchArea : SearchArea
{
    private float width;
    private float length;

    public RectangularSearchArea(float width, float length)
    {
        this.width = width;
        this.length = length;
    }

    protected override bool Contains(Vector3 offset, Vector3 direction, float normalizedTime, float unitRadius)
    {
        float along = Vector3.Dot(offset, direction);
        float across = Mathf.Abs(Vector3.Dot(offset, Vector3.Cross(Vector3.up, direction)));
        return along >= -unitRadius && along <= length * normalizedTime + unitRadius && across <= width / 2f + unitRadius;
    }

    public override void PlaceSplat(Splat splat, Vector3 casterPosition, Vector3 offset, Vector3 direction, Transform follow)
    {
        splat.Place(casterPosition + offset, Quaternion.LookRotation(direction, Vector3.up), 1f, follow);
        splat.SetSize(width, length);
    }
}
