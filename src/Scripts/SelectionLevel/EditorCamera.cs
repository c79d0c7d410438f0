/*
 * Pans and zooms an editor camera that sits at a fixed offset from a ground point, with the offset
 * multiplied by a zoom level that cycles through 1, 2 and 3.
 */
using UnityEngine;

public class EditorCamera : OffsetBasedCamera
{
    private int offsetLevel = 1;

    private Vector3 groundPoint = Vector3.zero;

    [SerializeField] private float translateFactor = 1;

    public override void Start()
    {
        base.Start();
        UpdateCameraPosition();
    }

    public void TranslateCamera(Vector3 translateOffset)
    {
        // Input x and y map to world x and z, rotated 45° about Y and scaled by zoom; at level 3
        // with factor 1, input (1,0) moves 3 units.
        groundPoint += Quaternion.Euler(0, 45, 0) * 
            new Vector3(translateOffset.x, 0, translateOffset.y) * translateFactor * offsetLevel;
        UpdateCameraPosition();
    }

    void UpdateCameraPosition()
    {
        transform.position = groundPoint + this.offset * offsetLevel;
    }

    public void ChangeOffsetLevel()
    {
        offsetLevel = offsetLevel % 3 + 1;
        UpdateCameraPosition();
    }
}
