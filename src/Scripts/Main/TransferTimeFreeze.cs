/*
 * Fades a tinted overlay in and eases Time.timeScale down to 0 while slowing. After SpeedUp it
 * first fades the overlay out, then restores timeScale to 1, then deactivates itself. It does
 * nothing while no level is in play.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransferTimeFreeze : MonoBehaviour
{
    [SerializeField] Image image;
    [SerializeField] float maxAlpha = 0.25f;
    [SerializeField] float transitionSpeed = 1;
    float alpha;

    bool slowing;

    public void SlowDown() {
        alpha = 0;
        image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        slowing = true;
    }

    public void SpeedUp() {
        slowing = false;
    }

    void Update() {
        if (Main.levelInPlay == null) {
            return;
        }
        if (slowing) {
            if (alpha < maxAlpha) {
                // Unscaled delta is used throughout because timeScale falls to 0. Alpha rises by
                // transitionSpeed/maxAlpha per second, so with the defaults of 1 and 0.25 it
                // reaches full in 0.0625 s, while timeScale drops from 1 to 0 in 1 s.
                alpha = Mathf.Min(maxAlpha, alpha + transitionSpeed / maxAlpha * Time.unscaledDeltaTime);
                image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            }
            if (Time.timeScale > 0) {
                Time.timeScale = Mathf.Max(Time.timeScale - transitionSpeed * Time.unscaledDeltaTime, 0);
            }
        } else {
            if (alpha > 0) {
                alpha = Mathf.Max(0, alpha - transitionSpeed / maxAlpha * Time.unscaledDeltaTime);
                image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            } else if (Time.timeScale < 1) {
                Time.timeScale = Mathf.Min(1, Time.timeScale + transitionSpeed * Time.unscaledDeltaTime);
            } else {
                gameObject.SetActive(false);
            }
        }
    }
}
