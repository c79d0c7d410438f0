/*
 * Drives a level-selection page. On start it loads level names from disk, or from built-in assets
 * when realLevels is set, gives each loaded level a pooled label and fills a SelectableList. The
 * selected entry is the target of edit, play, rename, set-time and delete, which pass the work to
 * LevelEditor, LevelIO, Main and Pathing. levels maps names to Level objects, and levelNames holds
 * names that new or renamed levels may not take. A static field remembers the last menu shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelMenu : UIPage
{
    public override void Initialize()
    {
        base.Initialize();
        levels = new Dictionary<string, Level>();
        // Names a rename may never use, including the empty string.
        forbiddenNames = new HashSet<string>();
        forbiddenNames.Add("LevelNames");
        forbiddenNames.Add("New Level");
        forbiddenNames.Add("");

        // The rename and time pages are set up only for editable levels.
        if (!realLevels)
        {
            renamePage.Setup(this);
            setLevelTimePage.Setup(this);
        }

        if (isStartingPage)
            lastOpenedLevelMenu = this;
    }

    private void Start()
    {
        levelLabelPool = new ObjectPool<LevelMenuLabel>("LevelLabel", 5);

        List<Selectable> selectables = new List<Selectable>();

        levelNames = realLevels ? LevelIO.LoadRealLevelNames() : LevelIO.LoadLevelNames();

        // Iterates a copy because LoadLevel removes names from levelNames. Re-adding the name
        // right after keeps even a level that failed to load, such as a deleted one, reserved.
        foreach (string levelName in levelNames.ToList())
        {
            Level newLevel = LoadLevel(levelName);
            levelNames.Add(levelName);
            if (newLevel != null)
                selectables.Add(newLevel);
        }

        levelLabelList.Setup(selectables);
    }

    private void RegisterLevel(string name, Level newLevel)
    {
        LevelMenuLabel levelLabel = levelLabelPool.Give();
        levelLabel.transform.SetParent(this.transform, false);
        // Places the label first among this object's children.
        levelLabel.transform.SetAsFirstSibling();

        // levels.Add throws if the name is already registered.
        levels.Add(name, newLevel);
        levels[name].SetLabel(levelLabel);
        levels[name].ChangeName(name);
        levelNames.Add(name);
    }

    private Level LoadLevel(string name)
    {
        Level loadedLevel = realLevels ? LevelIO.LoadRealLevel(name) : LevelIO.LoadLevel(name);
        if (loadedLevel == null)
        {
            levelNames.Remove(name);
            return null;
        }

        RegisterLevel(name, loadedLevel);
        // Colors the label from the level's best time.
        loadedLevel.SetLabelColor(loadedLevel.bestTime);

        return loadedLevel;
    }

    private Level CreateLevel(string name)
    {
        RegisterLevel(name, new Level());
        return levels[name];
    }

    /// <summary>
    /// Builds "Level" plus five random digits, e.g. "Level04817", retrying until the name is
    /// unused; the empty check makes the loop run at least once. The new level is inserted at the
    /// selector and selected, but nothing is written to disk here.
    /// </summary>
    public void AddLevel()
    {
        string name = "";
        while (name == "" || levelNames.Contains(name))
        {
            name = "Level";
            for (int i = 0; i < 5; i++)
            {
                name += UnityEngine.Random.Range(0, 10);
            }
        }
        levelLabelList.AddSelectableAtSelectorIndex(CreateLevel(name));
        levelNames.Add(name);
    }

    public bool RenameLevel(string newName)
    {
        if (forbiddenNames.Contains(newName) || levelNames.Contains(newName))
            return false;

        Level oldLevel = (Level)levelLabelList.GetSelected();
        if (oldLevel != null)
        {
            // The old name is read before ChangeName replaces it, and the file is moved under the
            // old name first. After ChangeName, oldLevel.name is the new name, so the last line
            // reserves newName.
            levelNames.Remove(oldLevel.name);

            levels.Remove(oldLevel.name);
            levels.Add(newName, oldLevel);
            LevelIO.RenameLevel(oldLevel.name, newName);
            oldLevel.ChangeName(newName);

            levelNames.Add(oldLevel.name);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Nothing changes unless all four strings parse as ints. The level is reloaded so WriteLevel
    /// sees its objects, then unloaded again.
    /// </summary>
    public bool SetLevelTime(string newTime, string newGoldTime, string newSilverTime, string newBronzeTime)
    {
        Level selected = (Level)levelLabelList.GetSelected();
        if (selected == null)
            return false;

        int parsedNewTime, parsedNewGoldTime, parsedNewSilverTime, parsedNewBronzeTime;

        if (!int.TryParse(newTime, out parsedNewTime) || !int.TryParse(newGoldTime, out parsedNewGoldTime) || !int.TryParse(newSilverTime, out parsedNewSilverTime) || !int.TryParse(newBronzeTime, out parsedNewBronzeTime))
            return false;

        selected.time = parsedNewTime;
        selected.goldTime = parsedNewGoldTime;
        selected.silverTime = parsedNewSilverTime;
        selected.bronzeTime = parsedNewBronzeTime;

        selected.Reload();
        LevelIO.WriteLevel(selected);
        selected.Unload();
        return true;
    }

    /// <summary>
    /// The name stays in levelNames after deletion, so AddLevel and RenameLevel cannot reuse it
    /// this session.
    /// </summary>
    public void DeleteLevel()
    {
        Level level = (Level)levelLabelList.GetSelected();
        if (level != null)
        {
            LevelIO.DeleteLevel(level.name);
            levelLabelList.RemoveSelectable(level);
            level.Delete();
            levelNames.Add(level.name);
            levels.Remove(level.name);
            level = null;
        }
    }

    public void EditLevel()
    {
        Level level = (Level)levelLabelList.GetSelected();
        if (level != null)
        {
            editor.Activate(level);
            editor.SwitchTo();
        }
    }

    /// <summary>
    /// If HasCorrectNumberOfPlayers fails, it shows an error panel instead of starting. Otherwise
    /// it switches to the game UI, starts the timer with the level's times, shows the player ring,
    /// loads the level for play and hands it to pathing.
    /// </summary>
    public void PlayLevel()
    {
        Level level = (Level)levelLabelList.GetSelected();
        if (level != null)
        {
            if (!level.HasCorrectNumberOfPlayers())
            {
                mustHaveOnePlayerErrorPage.SetActive(true);
                return;
            }


            gameUI.SwitchTo();
            Main.instance.StartLevelTimer(level.time, level.goldTime, level.silverTime, level.bronzeTime);
            playerRing.gameObject.SetActive(true);
            level.LoadForPlay();
            pathing.Load(level);
        }
    }

    public void OpenRenamePage()
    {
        Level level = (Level)levelLabelList.GetSelected();
        if (level != null)
        {
            renamePage.Activate(level.name);
        }
    }

    public void OpenSetLevelTimePage()
    {
        Level level = (Level)levelLabelList.GetSelected();
        if (level != null)
        {
            setLevelTimePage.Activate(level.time, level.goldTime, level.silverTime, level.bronzeTime);
        }
    }

    public override void SwitchTo()
    {
        base.SwitchTo();
        lastOpenedLevelMenu = this;
    }

    /// <summary>
    /// Needs a menu to have been shown, or initialized as the starting page, first; until then
    /// lastOpenedLevelMenu is null.
    /// </summary>
    public void SwitchToLastMenu()
    {
        lastOpenedLevelMenu.SwitchTo();
    }

    public void RestartFromLastMenu()
    {
        lastOpenedLevelMenu.SwitchTo();
        lastOpenedLevelMenu.PlayLevel();
    }

    [SerializeField]
    private SelectableList levelLabelList;

    ObjectPool<LevelMenuLabel> levelLabelPool;

    [SerializeField]
    private RenameLevelPage renamePage;

    [SerializeField]
    private SetLevelTimePage setLevelTimePage;
    
    [SerializeField]
    private LevelEditor editor;

    [SerializeField]
    private Pathing pathing;

    [SerializeField]
    private UIPage gameUI;

    [SerializeField]
    private PlayerRing playerRing;

    /// <summary>
    /// True selects built-in Resources levels; false selects the player's files.
    /// </summary>
    [SerializeField]
    private bool realLevels;

    [SerializeField]
    private GameObject mustHaveOnePlayerErrorPage;

    private Dictionary<string, Level> levels;
    private static LevelMenu lastOpenedLevelMenu;

    private HashSet<string> levelNames;
    private HashSet<string> forbiddenNames;
}
