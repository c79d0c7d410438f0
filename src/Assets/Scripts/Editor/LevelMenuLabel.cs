/*
 * A pooled menu label showing a level name on a colored background, with Show and Hide toggling
 * its object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMenuLabel : PooledObject
{
    public void SetColor(Color newColor)
    {
        bg.color = newColor;

        // An exactly white background gets black text; any other color, even near-white, gets
        // white text.
        nameText.color = newColor == new Color(1, 1, 1) ? new Color(0, 0, 0) : new Color(1, 1, 1);
    }

    public void SetUIPosition(Vector3 pos)
    {
        this.transform.position = pos;
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void SetName(string name)
    {        
        nameText.text = name;
    }

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Image bg;

}
