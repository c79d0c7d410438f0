/*
 * Shows transfer readiness and charge. UpdateColor, called from Main's LateUpdate, switches the
 * bar and backing sprites to their on state when the player can transfer and a target is
 * highlighted. UpdateVisual shows one front image per charge point.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerTransferBar : MonoBehaviour
{
    public static PlayerTransferBar instance;
    [SerializeField] Image barImage;
    [SerializeField] Image[] backingImages;
    [SerializeField] Image[] frontImages;

    [SerializeField] Sprite barOffSprite;
    [SerializeField] Sprite barOnSprite;
    [SerializeField] Sprite backingOffSprite;
    [SerializeField] Sprite backingOnSprite;
    [SerializeField] Sprite hpSprite;

    public void Initialize() {
        // instance stays null until this runs, which is why Main checks it before calling
        // UpdateColor.
        instance = this;
    }

    public void UpdateColor() {
        if (PlayerTransferTarget.instance == null)
        {
            return;
        }
        if (Main.player.CanTransfer() && PlayerTransferTarget.instance.currentHighlight != null)
        {
            // Comparing against the current sprite avoids reassigning every backing image on
            // frames where nothing changed.
            if (barImage.sprite != barOnSprite) {
                barImage.sprite = barOnSprite;
                for (int i = 0; i < backingImages.Length; i++) {
                    backingImages[i].sprite = backingOnSprite;
                }
            }
        } else {
            if (barImage.sprite != barOffSprite) {
                barImage.sprite = barOffSprite;
                for (int i = 0; i < backingImages.Length; i++) {
                    backingImages[i].sprite = backingOffSprite;
                }
            }
        }
    }

    public void UpdateVisual(int charge) {
        // charge must lie between 0 and frontImages.Length; for example, a charge of 2 out of 5
        // images shows images 0 and 1 and hides 2 to 4.
        for (int i = 0; i < charge; i++)
        {
            frontImages[i].gameObject.SetActive(true);
        }
        for (int i = charge; i < frontImages.Length; i++)
        {
            frontImages[i].gameObject.SetActive(false);
        }
    }
}
