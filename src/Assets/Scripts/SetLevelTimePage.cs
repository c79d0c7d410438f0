/*
 * A popup for a level's four times. Activate fills the fields from the current values, and
 * TrySetLevelTime passes the raw text to the LevelMenu given in Setup. The popup closes only if
 * all four values parse and are saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetLevelTimePage : MonoBehaviour
{
    public void Setup(LevelMenu parent)
    {
        this.parent = parent;
    }

    public void Activate(int levelTime, int levelGoldTime, int levelSilverTime, int levelBronzeTime)
    {
        this.gameObject.SetActive(true);
        input.text = levelTime.ToString();
        goldInput.text = levelGoldTime.ToString();
        silverInput.text = levelSilverTime.ToString();
        bronzeInput.text = levelBronzeTime.ToString();
    }

    public void TrySetLevelTime()
    {
        if (parent.SetLevelTime(input.text, goldInput.text, silverInput.text, bronzeInput.text))
            this.gameObject.SetActive(false);
    }

    [SerializeField]
    private InputField input;

    [SerializeField]
    private InputField goldInput;

    [SerializeField]
    private InputField silverInput;

    [SerializeField]
    private InputField bronzeInput;

    private LevelMenu parent;
}
