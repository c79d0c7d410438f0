/*
 * Plays saved levels from the level menu through Host, scripting keys, mouse points, button
 * presses and frame counts. It reads the printed screens for each unit's position, hearts, pose
 * and action, and for effects, pages and debug displays.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Playing a level from the player's level menu: control, AI, combat, transfer, win and lose.</summary>
public class PlayTests
{
    static string Ground(int fromX, int toX, int fromZ, int toZ)
    {
        // Both ranges are inclusive and step by 2. For example, Ground(-2, 4, 0, 2) gives x -2, 0,
        // 2, 4 and z 0, 2, which is eight blocks.
        return string.Join("|", Enumerable.Range(0, (toX - fromX) / 2 + 1).SelectMany(i => Enumerable.Range(0, (toZ - fromZ) / 2 + 1)
            .Select(j => "Grass," + (fromX + 2 * i) + "," + (fromZ + 2 * j))));
    }

    /// <summary>The player's Apple beside a standing Apple, two blocks from the edge behind it.</summary>
    static Host Duel(string times = "-1|-1|-1|-1")
    {
        Host host = new Host();
        host.Save("Duel", Ground(-2, 4, 0, 2), "==", "Apple,0,0,0|Apple,2,0,1", times, "-1");
        return host;
    }

    /// <summary>
    /// Aims at the AI Apple's block and holds the primary button for 20 frames before releasing it.
    /// </summary>
    static readonly string[] attack = { "point 2 0", "mousedown 0", "frames 20", "mouseup 0" };

    static string Unit(string screen, string who)
    {
        return Host.Line(screen, "unit " + who);
    }

    static float X(string screen, string who)
    {
        // Takes the first number after "at (" in the unit's line, parsed with the invariant
        // culture so the decimal point reads the same everywhere.
        return float.Parse(Regex.Match(Unit(screen, who), @"at \((-?[\d.]+),").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    [Fact]
    public void PlayNeedsOnePlayerThenWasdMovesAndTheMouseButtonsAttackAndRoll()
    {
        Host host = new Host();
        host.Save("Crowd", Ground(0, 4, 0, 2), "==", "Apple,0,0,0|Apple,2,0,0", "-1|-1|-1|-1", "-1");
        // Two units with last field 0 make two players, so Play shows the refusal over the level
        // menu, and Close removes it.
        string[] refused = Host.Screens(host.Run("button Play", "frames 1", "print", "button Close", "print"));
        Assert.Contains("A level must have exactly one player.", refused[0]);
        Assert.Contains("LevelMenu  [page]", refused[0]);
        Assert.DoesNotContain("MustHaveOnePlayer", refused[1]);

        host = Duel();
        // W is held 20 frames, then the player idles 20 frames, holds the primary for 10, and
        // finally right-clicks toward (0, 2).
        string[] screens = Host.Screens(host.Run("button Play", "frames 2", "hold W", "frames 20", "print", "release W", "frames 20", "print",
            "point 2 0", "mousedown 0", "frames 10", "print", "mouseup 0", "frames 60",
            "point 0 2", "mousedown 1", "frames 1", "mouseup 1", "frames 5", "print"));
        Assert.Contains("GameUI  [page]", screens[0]);
        Assert.Contains("legs 45", Unit(screens[0], "Apple (player)"));
        // After W is released, the player stands between 1 and 2 on both axes.
        Assert.Matches(@"unit Apple \(player\) at \(1\.\d, 1\.\d\)", screens[1]);
        Assert.Contains("action primary (Channel)", Unit(screens[2], "Apple (player)"));
        Assert.Contains("effect AppleAttackSplat", screens[2]);
        Assert.Contains("action secondary (Execute)", Unit(screens[3], "Apple (player)"));
    }

    [Fact]
    public void EnemiesComeRoundAWallForThePlayerAndAttack()
    {
        Host host = new Host();
        host.Save("Ambush", Ground(-4, 8, -6, 6), "Wall,2,-2|Wall,2,0|Wall,2,2", "Apple,0,0,0|Apple,4,0,2|Pear,4,2,1", "-1|-1|-1|-1", "-1");
        // Both AI units start at x 4, behind the wall at x 2, and must path round it.
        string screen = Host.Screens(host.Run("button Play", "frames 300", "print"))[0];

        foreach (string enemy in new[] { "Apple (AI)", "Pear (AI)" })
        {
            // After 300 frames, each enemy must be on the player's side of x 2.
            Assert.True(X(screen, enemy) < 2f, enemy + " stayed behind the wall: " + Unit(screen, enemy));
        }
        Assert.DoesNotContain("hearts 3/3", Unit(screen, "Apple (player)"));
    }

    [Fact]
    public void AHitDamagesStunsAndPushesTillTheEnemyFallsOffTheEdge()
    {
        string[] screens = Host.Screens(Duel().Run(new[] { "button Play", "frames 2" }.Concat(attack).Concat(new[] { "frames 25", "print", "frames 90", "print" }).ToArray()));

        // One hit takes a heart, stuns, and pushes the AI Apple past x 2.3. After 90 more frames
        // it is off the edge and the level is won.
        Assert.Contains("hearts 2/3 Mallet stunned", Unit(screens[0], "Apple (AI)"));
        Assert.True(X(screens[0], "Apple (AI)") > 2.3f, Unit(screens[0], "Apple (AI)"));
        Assert.Contains("Charge1", screens[0]);
        Assert.Contains("WinScreen  [page]", screens[1]);
    }

    [Fact]
    public void TheSecondaryDuringThePrimaryStrikesTheStabCombo()
    {
        // The right click comes right after the primary's release, while the front shows Combo.
        string[] screens = Host.Screens(Duel().Run(new[] { "button Play", "frames 2" }.Concat(attack)
            .Concat(new[] { "frames 3", "print", "mousedown 1", "frames 3", "mouseup 1", "frames 25", "print", "frames 20", "print" }).ToArray()));

        Assert.Contains("Front: Combo", screens[0]);
        Assert.Contains("action secondary combo (Execute)", Unit(screens[1], "Apple (player)"));
        Assert.Contains("effect RectangularAttackSplat", screens[1]);
        // The primary and the combo together take two hearts.
        Assert.Contains("hearts 1/3", Unit(screens[2], "Apple (AI)"));
    }

    [Fact]
    public void AnAppleParriesAnAttackFromTheFront()
    {
        Host host = new Host();
        host.Save("Guard", Ground(-4, 6, 0, 2), "==", "Apple,0,0,0|Apple,2,0,6", "-1|-1|-1|-1", "-1");
        string screen = Host.Screens(host.Run(new[] { "button Play", "frames 2" }.Concat(attack).Concat(new[] { "frames 30", "print" }).ToArray()))[0];

        // The AI Apple parries and keeps full hearts, and the player's Apple is put in GetParried.
        Assert.Matches("hearts 3/3 .* pose Parry", Unit(screen, "Apple (AI)"));
        Assert.Contains("pose GetParried", Unit(screen, "Apple (player)"));
    }

    [Fact]
    public void ThePearsMissileBlastsAnEnemyAway()
    {
        Host host = new Host();
        host.Save("Volley", Ground(-2, 10, 0, 2), "==", "Pear,0,0,0|Apple,6,0,1", "-1|-1|-1|-1", "-1");
        // The Pear's right click at (6, 0) launches a missile: 23 frames later it is in flight, 30
        // after that it has hit and pushed the Apple past 6.3, and 30 more clear every Pear
        // effect.
        string[] screens = Host.Screens(host.Run("button Play", "frames 2", "point 6 0", "mousedown 1", "frames 1", "mouseup 1", "frames 22", "print", "frames 30", "print", "frames 30", "print"));

        Assert.Contains("effect PearSecondaryMissile", screens[0]);
        Assert.Contains("effect PearSecondaryMissileImpact", screens[1]);
        Assert.True(X(screens[1], "Apple (AI)") > 6.3f, Unit(screens[1], "Apple (AI)"));
        Assert.DoesNotContain("effect Pear", screens[2]);

        Host cover = new Host();
        // A wall at x 4 between them means no missile appears and the Apple stays at 6.
        cover.Save("Cover", Ground(-2, 10, 0, 2), "Wall,4,0", "Pear,0,0,0|Apple,6,0,1", "-1|-1|-1|-1", "-1");
        string behindWall = Host.Screens(cover.Run("button Play", "frames 2", "point 6 0", "mousedown 1", "frames 1", "mouseup 1", "frames 52", "print"))[0];
        Assert.DoesNotContain("effect PearSecondaryMissile", behindWall);
        Assert.Equal(6f, X(behindWall, "Apple (AI)"));
    }

    [Fact]
    public void AFullChargeAndSpaceOverAnEnemyTransfersThePlayerIntoIt()
    {
        Host host = new Host();
        host.Save("Swap", Ground(-2, 8, -2, 2), "==", "Pear,0,0,0|Apple,4,0,1|Apple,6,0,1", "-1|-1|-1|-1", "-1");
        // Two full swings at (5, 0), each held 35 frames, build the charge to Charge4. Pointing at
        // the second Apple then marks it as the transfer target.
        string[] swing = { "mousedown 0", "frames 35", "mouseup 0", "frames 60" };
        string[] screens = Host.Screens(host.Run(new[] { "button Play", "frames 2", "point 5 0" }.Concat(swing).Concat(swing)
            .Concat(new[] { "point 6 0", "frames 2", "print", "hold Space", "frames 30", "print", "release Space", "frames 60", "print" }).ToArray()));

        Assert.Contains("Charge4", screens[0]);
        Assert.Contains("TransferTarget  on Apple at (6.0, 0.0)", screens[0]);
        Assert.Contains("TransferTimeFreeze", screens[1]);
        Assert.Contains("unit Apple (player) at (6.0, 0.0)", screens[2]);
        Assert.Contains("unit Pear (AI)", screens[2]);
        Assert.DoesNotContain("Charge1", screens[2]);
    }

    [Fact]
    public void KillingTheLastEnemyShowsTheWinScreenAndSavesTheBestTime()
    {
        // The limit is 60, with medal bounds 10, 20 and 30.
        Host host = Duel("60|10|20|30");
        string screen = Host.Screens(host.Run(new[] { "button Play", "frames 2" }.Concat(attack).Concat(new[] { "frames 90", "print" }).ToArray()))[0];

        Assert.Contains("WinScreen  [page]", screen);
        // The fifth saved line is the best time. The win screen shows it in gold as both your time
        // and best time, so it lies between 1 and the gold bound 10.
        string best = host.Saved("Duel").Trim().Split('\n')[4];
        Assert.Contains("yourTimeText: \"Your Time: " + best + "\" (gold)", screen);
        Assert.Contains("bestTimeText: \"Best Time: " + best + "\" (gold)", screen);
        Assert.Contains("goldTimeText: \"Gold Time: 10\" (gold)", screen);
        Assert.Contains("bronzeTimeText: \"Bronze Time: 30\" (bronze)", screen);
        Assert.InRange(int.Parse(best), 1, 10);
        Assert.DoesNotContain("PathingDebugDisplay", screen);
    }

    [Fact]
    public void DeathAFallAndTheTimeRunningOutEachLoseWithTheirCause()
    {
        Host host = new Host();
        host.Save("Brawl", Ground(-2, 6, 0, 2), "==", "Apple,0,0,0|Pear,4,0,1", "-1|-1|-1|-1", "-1");
        // The player idles 480 frames beside a Pear, whose kill names it in its colour with one of
        // four action phrases.
        string[] death = Host.Screens(host.Run("button Play", "frames 480", "print"));
        Assert.Contains("LoseScreen  [page]", death[0]);
        Assert.Contains("CauseOfDeathCaster: \"The Pear\" (#BFD833)", death[0]);
        Assert.Matches("CauseOfDeathAction: \"(crushed you|blasted you|swept you off your feet|landed on you)\" \\(#724C26\\)", death[0]);

        // A limit of 2 with no medals lets 150 idle frames run the time out. After Menu and Play
        // again, holding S takes the player off the edge, which gives the fall message.
        host = Duel("2|-1|-1|-1");
        string[] screens = Host.Screens(host.Run("button Play", "frames 150", "print", "button Menu", "button Play", "frames 2", "hold S", "frames 90", "print"));
        Assert.Contains("LoseScreen  [page]", screens[0]);
        Assert.Contains("LoseScreen  [page]", screens[1]);
        Assert.Contains("CauseOfDeathCaster: \"You didn't\" (white)", screens[1]);
        Assert.Contains("CauseOfDeathAction: \"fall far from the tree.\" (white)", screens[1]);
    }

    [Fact]
    public void RetryReplaysTheLevelAndMenuGoesBackToTheLevelMenu()
    {
        // A limit of 1 loses within 90 frames. Retry restarts with the player at the origin with
        // full hearts, and Menu returns to the list with Duel on it.
        string[] screens = Host.Screens(Duel("1|-1|-1|-1").Run("button Play", "frames 90", "print", "button Retry", "frames 2", "print",
            "frames 90", "button Menu", "frames 1", "print"));

        Assert.Contains("LoseScreen  [page]", screens[0]);
        Assert.Contains("GameUI  [page]", screens[1]);
        Assert.Contains("unit Apple (player) at (0.0, 0.0) hearts 3/3", screens[1]);
        Assert.Contains("LevelMenu  [page]", screens[2]);
        Assert.Contains("LevelLabel: Duel", screens[2]);
    }

    [Fact]
    public void TheAITrackerShowsTheScoresOfTheEnemyUnderTheMouse()
    {
        Host host = new Host();
        host.Save("Watch", Ground(-2, 8, 0, 2), "==", "Apple,0,0,0|Apple,6,0,2", "-1|-1|-1|-1", "-1");
        // Pointing at the AI Apple fills the tracker with its strategy titles and two-decimal
        // scores.
        string screen = Host.Screens(host.Run("button Play", "frames 2", "point 6 0", "frames 10", "print"))[0];

        Assert.Matches("Title: \"Attack\"", screen);
        Assert.Matches("Title: \"MoveToPlayer\"", screen);
        Assert.Matches("Title: \"AlwaysHoldAttack\"", screen);
        Assert.Matches("Value: \"-?\\d\\.\\d\\d\"", screen);
    }

    [Fact]
    public void DebugSquaresFollowThePrimaryInputAndThePathingDisplayShowsTheGrid()
    {
        string[] screens = Host.Screens(Duel().Run("button Play", "frames 2", "point 0 2", "print", "mousedown 0", "frames 2", "print"));

        // The squares are red before the left button goes down and green while it is held.
        Assert.Contains("MousePressed: #FF0000", screens[0]);
        Assert.Contains("PrimaryInput: #FF0000", screens[0]);
        Assert.Contains("MousePressed: #00FF00", screens[1]);
        Assert.Contains("PrimaryInput: #00FF00", screens[1]);
        // Only the start of the pathing display's line is checked.
        Assert.Matches(@"PathingDebugDisplay: 112x80 points: ", screens[0]);
    }
}
