/*
 * A popup that shows the level's current name once Setup links it to a LevelMenu, and closes only
 * when the menu accepts the new name.
 */
using UnityEngine;
using UnityEngine.UI;

public class RenameLevelPage : MonoBehaviour
{
    public void Setup(LevelMenu parent)
    {
        this.parent = parent;
    }

    public void Activate(string levelName)
    {
        this.gameObject.SetActive(true);
        input.text = levelName;
    }

    public void TryRename()
    {
        if(parent.RenameLevel(input.text))
        this.gameObject.SetActive(false);
    }

    [SerializeField]
    private InputField input;

    private LevelMenu parent;
}
