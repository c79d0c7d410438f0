using UnityEngine;

/// <summary>
/// Turns its transform, frame by frame, to face the direction last given to it.
/// </summary>
public class FacingPivot : MonoBehaviour
{
    /// <summary>
    /// Degrees turned per second.
    /// </summary>
    [SerializeField]
    float turnSpeed = 720f;
    /// <summary>
    /// The direction to face, flat on the ground.
    /// </summary>
    Vector3 targetDirection;

    public void SetTargetDirection(Vector3 direction)
    {
        targetDirection = new Vector3(direction.x, 0, direction.z);
    }

    private void Update()
    {
        if (targetDirection.sqrMagnitude > 0)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(targetDirection), turnSpeed * Time.deltaTime);
        }
    }
}
