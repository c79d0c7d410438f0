using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages multiple FacingPivot objects with a single rotation vector.
/// </summary>
public class FacingPivotManager : MonoBehaviour
{
    /// <summary>
    /// The pivots controlled by this manager.
    /// </summary>
    [SerializeField]
    FacingPivot[] pivots;
    /// <summary>
    /// The leg pivot, which rotates the legs to face the left analog stick.
    /// </summary>
    [SerializeField]
    FacingPivot legPivot;

    List<Quaternion> savedRotations;
    Quaternion savedLegRotation;
    /// <summary>
    /// The direction the arm pivots are set to face.
    /// </summary>
    Vector3 targetDirection;

    private void Start()
    {
    }

    private void Update()
    {

    }

    /// <summary>
    /// Gets the rotation of the facing pivots.
    /// Currently always returns the rotation facing the target direction.
    /// </summary>
    public Quaternion GetRotation() => Quaternion.LookRotation(targetDirection);

    /// <summary>
    /// Sets the arms' target direction.
    /// </summary>
    public void SetTargetDirection(Vector3 direction)
    {
        // Also stored for GetRotation.
        targetDirection = direction;
        for (int i = 0; i < pivots.Length; i++)
        {
            pivots[i].SetTargetDirection(direction);
        }
    }

    /// <summary>
    /// Sets the legs' target direction.
    /// </summary>
    public void SetLegTargetDirection(Vector3 direction)
    {
        legPivot.SetTargetDirection(direction);
    }

    public void SavePivotRotations()
    {
        // Snapshot of world rotations. Each save replaces the previous one.
        savedRotations = new List<Quaternion>();
        for (int i = 0; i < pivots.Length; i++)
        {
            savedRotations.Add(pivots[i].transform.rotation);
        }
        savedLegRotation = legPivot.transform.rotation;
    }

    /// <summary>
    /// Requires an earlier SavePivotRotations, or savedRotations is null. The loop runs over the
    /// saved count, so pivots must not shrink in between.
    /// </summary>
    public void RestorePivotRotations()
    {
        for (int i = 0; i < savedRotations.Count; i++)
        {
            pivots[i].transform.rotation = savedRotations[i];
        }
        legPivot.transform.rotation = savedLegRotation;
    }

    public void SetPivotsEnabled(bool enabled)
    {
        for (int i = 0; i < pivots.Length; i++)
        {
            pivots[i].enabled = enabled;
        }
        // The leg pivot is always toggled together with the arm pivots.
        legPivot.enabled = enabled;
    }
}
