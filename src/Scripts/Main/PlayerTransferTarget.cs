/*
 * Finds the live enemy nearest the mouse's ground point and places this UI marker over it in
 * screen space while the player can transfer.
 */
using UnityEngine;

public class PlayerTransferTarget : MonoBehaviour
{
    public static PlayerTransferTarget instance;
    public Unit currentHighlight;
    [SerializeField] UnityEngine.UI.Image image;

    void Awake() {
        instance = this;
        // Starts hidden; Main's LateUpdate calls HighlightTarget directly, and that call
        // reactivates the marker when a target qualifies.
        gameObject.SetActive(false);
    }

    static public Unit GetNearestEnemyToHighlight()
    {
        Vector3 mousePosition = InputLibrary.MouseGroundPosition();
        Unit nearestEnemy = null;
        foreach (Unit U in Main.allEnemies) {
            if (U.dead) {
                continue;
            }
            // The strict comparison keeps the first-found enemy on ties, and the method returns
            // null when no enemy is alive.
            if (nearestEnemy == null || Vector3.Distance(U.transform.position, mousePosition) < Vector3.Distance(nearestEnemy.transform.position, mousePosition)) {
                nearestEnemy = U;
            }
        }
        return nearestEnemy;
    }

    public void HighlightTarget() {
        // Stored even when the marker ends up hidden, and PlayerTransferBar reads it when choosing
        // its sprite.
        currentHighlight = GetNearestEnemyToHighlight();
        if (Main.player != null && Main.player.CanTransfer() && currentHighlight != null) {
            // Anchors on the enemy's SphereCollider centre, so every enemy needs that component.
            transform.position = Camera.main.WorldToScreenPoint(currentHighlight.transform.position + currentHighlight.GetComponent<SphereCollider>().center);
            gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);
        }
    }

    public void ShowImage() {
        image.enabled = true;
    }

    public void HideImage() {
        image.enabled = false;
    }
}
