/*
 * Plays the level editor end to end in a separate program through Host, typing commands and
 * reading the printed screens. It checks the block palette, layers, unit options, camera moves and
 * the saved level file.
 */
using Xunit;

/// <summary>The level editor, as the player's level menu opens it.</summary>
public class EditorTests
{
    [Fact]
    public void EditorPlacesAndRemovesBlocksOnEachLayerSetsOptionsSavesAndLeaves()
    {
        Host host = new Host();
        string[] screens = Host.Screens(host.Run("button Add", "button Edit", "frames 2",
            "point 0 0", "click 0", "point 2 0", "click 0", "scroll 10", "point 4 0", "click 0", "point 2 0", "click 1", "print",
            "press Tab", "point 6 0", "click 0", "point 6 2", "click 0", "click 1",
            "press Tab", "point 0 0", "click 0", "point 4 0", "click 0", "click 1", "point 0 0", "press LeftShift", "print",
            "choose Options Player", "press S", "print",
            "screen 960 540", "mousedown 2", "frames 1", "screen 1060 540", "frames 1", "mouseup 2", "print", "press Space", "print",
            "press Escape", "print"));

        Assert.Contains("LevelEditorBlock: Sand  <selected>", screens[0]);
        Assert.Contains("   0 g s", screens[0]);
        Assert.Contains("UnitsBlocks", screens[1]);
        Assert.Contains("Options  [dropdown] Player | Dead | >Training", screens[1]);
        Assert.Contains("unit Apple (player) at (0.0, 0.0)", screens[2]);
        Assert.NotEqual(Host.Line(screens[2], "camera"), Host.Line(screens[3], "camera"));
        Assert.NotEqual(Host.Line(screens[3], "camera"), Host.Line(screens[4], "camera"));
        Assert.Contains("LevelMenu  [page]", screens[5]);
        string name = System.Text.RegularExpressions.Regex.Match(screens[5], @"Level\d{5}").Value;
        // Trace of the save: on the ground layer, button 0 places Grass at (0,0) and (2,0), and
        // after the scroll it places Sand at (4,0); button 1 at (2,0) then removes a block,
        // leaving Grass,0,0|Sand,4,0. Each Tab moves to the next layer, where the same
        // place-then-remove pattern leaves Wall,6,0 and then Apple,0,0,0.
        Assert.Equal("Grass,0,0|Sand,4,0\nWall,6,0\nApple,0,0,0\n-1|-1|-1|-1\n-1\n", host.Saved(name));
    }
}
