/*
 * Sizes and swaps a cursor sprite. SetSize scales a 100×100 base, so a ratio of 0.5 gives 50×50
 * with the dark sprite and 1 or more gives the light one; SetCombo shows full size with the combo
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class MouseTarget : MonoBehaviour
{
    [SerializeField] RectTransform front;
    [SerializeField] Image frontImage;
    [SerializeField] Sprite darkSprite;
    [SerializeField] Sprite lightSprite;
    [SerializeField] Sprite comboSprite;
    
    public void SetSize(float ratio) {
        front.sizeDelta = new Vector2(100, 100) * ratio;
        frontImage.sprite = (ratio >= 1) ? lightSprite : darkSprite;
    }

    public void SetCombo() {
        front.sizeDelta = new Vector2(100, 100);
        frontImage.sprite = comboSprite;
    }
}
