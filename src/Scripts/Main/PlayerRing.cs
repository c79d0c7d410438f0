/*
 * Moves a ring toward the player on each LateUpdate, or toward a transfer target while one is set,
 * and completes the transfer when the ring arrives.
 */
using UnityEngine;

public class PlayerRing : MonoBehaviour
{
    [SerializeField] private float speed;

    public static PlayerRing instance;

    public Unit transferTarget;

    void Awake() {
        instance = this;
    }

    void Start() {
    }

    public void UpdateRingPosition()
    {
        if (Main.player == null || Main.player.Equals(null)) {
            return;
        }
        Vector3 targetPosition = (transferTarget != null) ? transferTarget.GetPosition() : Main.player.GetPosition();
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
        // Within 0.25 units the target's FinishTransfer runs and the ring goes back to following
        // the player; at speed 10 with a 0.02 s frame, the ring closes 0.2 units per frame.
        if (transferTarget != null && Vector3.Distance(transform.position, targetPosition) < 0.25f)
        {
            transferTarget.FinishTransfer();
            transferTarget = null;
        }
    }

    public void StartTransfer(Unit newTarget) {
        transferTarget = newTarget;
    }
}
