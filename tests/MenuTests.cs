/*
 * Drives the level menus through Host, which plays the game on saved level files and returns a
 * text dump of the UI for each print. The tests check labels, the selection marker and the files
 * on disk.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The two level menus: list, add, rename, set times, delete.</summary>
public class MenuTests
{
    /// <summary>
    /// A level's lines are the ground blocks, the wall line ("==" when there are none), and units
    /// as name, x, z and a last field that is 0 for the player. Then come four times and the best
    /// time.
    /// </summary>
    static readonly string[] meadow = { "Grass,0,0|Grass,2,0", "==", "Apple,0,0,0|Apple,2,0,2", "-1|-1|-1|-1", "-1" };

    [Fact]
    public void MenusListSavedAndBuiltInLevelsAndTheWheelMovesTheSelection()
    {
        Host host = new Host();
        host.Save("Meadow", meadow);
        host.Save("Brook", meadow);
        // Each "print" adds one screen, so screens[0] to [3] are the saved list before and after
        // the wheel, then the built-in list before and after scrolling back.
        string[] screens = Host.Screens(host.Run("print", "scroll 10", "print", "button BuiltInLevels", "frames 1", "print", "scroll -10", "print"));

        Assert.Contains("LevelLabel: Meadow", screens[0]);
        Assert.Contains("LevelLabel: Brook", screens[0]);
        Assert.NotEqual(Host.Line(screens[0], "<selected>"), Host.Line(screens[1], "<selected>"));
        Assert.Contains("BuiltInLevelMenu  [page]", screens[2]);
        // The built-in menu opens with Orchard selected, and the upward scroll leaves it selected.
        Assert.Contains("LevelLabel: Orchard (white)  <selected>", screens[2]);
        Assert.Contains("LevelLabel: TwoFronts", screens[2]);
        Assert.DoesNotContain("Meadow", screens[2]);
        Assert.Contains("LevelLabel: Orchard (white)  <selected>", screens[3]);
    }

    [Fact]
    public void TheSelectionStopsAtBothEndsAndTheListScrollsPastItsFiveSlots()
    {
        Host host = new Host();
        for (int i = 1; i <= 7; i++)
        {
            host.Save("Level " + i, meadow);
        }
        // With seven levels saved, only five labels show, and the wheel is pushed far past both
        // ends.
        string[] screens = Host.Screens(host.Run("scroll -10", "print", "scroll 100", "print", "scroll 10", "print", "scroll -100", "print"));

        string[] Labels(string screen) => screen.Split('\n').Where(l => l.Contains("LevelLabel:")).ToArray();
        Assert.EndsWith("<selected>", Labels(screens[0])[0]);
        Assert.Equal(5, Labels(screens[1]).Length);
        Assert.EndsWith("<selected>", Labels(screens[1])[4]);
        // Scrolling further down at the bottom, or far up at the top, leaves the same labels, so
        // the selection clamps at each end.
        Assert.Equal(Labels(screens[1]), Labels(screens[2]));
        Assert.Equal(Labels(screens[0]), Labels(screens[3]));
    }

    [Fact]
    public void AddingALevelListsANewNamedLevel()
    {
        string screen = Host.Screens(new Host().Run("button Add", "frames 1", "print"))[0];

        // A new level is named Level plus five digits and becomes the selection.
        Assert.Matches(new Regex(@"LevelLabel: Level\d{5} \(white\)  <selected>"), screen);
    }

    [Fact]
    public void RenamingMovesTheFileAndRefusesForbiddenOrTakenNames()
    {
        Host host = new Host();
        host.Save("Meadow", meadow);
        host.Save("Brook", meadow);
        string[] screens = Host.Screens(host.Run("scroll 10", "button Rename", "print",
            "type NameInput New Level", "button OK", "type NameInput Brook", "button OK", "print",
            "type NameInput Hill Top", "button OK", "print"));

        // Which level is selected after the scroll is read from the screen rather than assumed.
        string selected = Host.Line(screens[0], "<selected>").Contains("Meadow") ? "Meadow" : "Brook";
        Assert.Contains("NameInput  [input] \"" + selected + "\"", screens[0]);
        // The rename page is still open after New Level and Brook, and it closes only for Hill
        // Top.
        Assert.Contains("RenamePage", screens[1]);
        Assert.DoesNotContain("RenamePage", screens[2]);
        Assert.Contains("LevelLabel: Hill Top", screens[2]);
        Assert.True(File.Exists(Path.Combine(host.data, "Hill Top.frtlvl")));
        // The level file is moved to its new name, not copied.
        Assert.False(File.Exists(Path.Combine(host.data, selected + ".frtlvl")));
    }

    [Fact]
    public void SettingTimesWritesThemAndRefusesANonNumber()
    {
        Host host = new Host();
        host.Save("Meadow", meadow);
        // "soon" is not a number, so the first OK leaves the page open, and the numeric bronze
        // value then lets it close.
        string[] screens = Host.Screens(host.Run("button SetTime",
            "type TimeInput 90", "type GoldInput 30", "type SilverInput 45", "type BronzeInput soon", "button OK", "print",
            "type BronzeInput 60", "button OK", "print"));

        Assert.Contains("SetTimePage", screens[0]);
        Assert.DoesNotContain("SetTimePage", screens[1]);
        // The fourth line holds the times in the order typed: limit, gold, silver, bronze.
        Assert.Equal("90|30|45|60", host.Saved("Meadow").Split('\n')[3]);
    }

    [Fact]
    public void DeletingMarksTheFileAndDropsTheLevelForGood()
    {
        Host host = new Host();
        host.Save("Meadow", meadow);
        string[] screens = Host.Screens(host.Run("button Delete", "print"));

        Assert.DoesNotContain("Meadow", screens[0]);
        // Deleting keeps the file but writes DELETED above its original lines.
        Assert.StartsWith("DELETED\nGrass,0,0|Grass,2,0\n==\nApple,0,0,0|Apple,2,0,2", host.Saved("Meadow"));
        Assert.DoesNotContain("Meadow", host.Run("print"));
    }
}
