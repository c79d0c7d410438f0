/*
 * Loads a grass yard with a wall and a hole into the shared scene. It checks Pathing's routes and
 * its straight-line and standability tests, and the AI helpers that read the same level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Pathing's grid round walls and holes, and the AI's rules that read it.</summary>
[Collection("Scene")]
public class PathingTests
{
    static Level Yard()
    {
        // The ground is 7 by 7 blocks two units apart, with x from -4 to 8 and z from -6 to 6, and
        // (6, 4) left out as a hole. The three walls fill x 1 to 3 and z -3 to 3.
        string ground = string.Join("|", Enumerable.Range(-2, 7).SelectMany(i => Enumerable.Range(-3, 7).Select(j => (2 * i, 2 * j)))
            .Where(p => p != (6, 4)).Select(p => "Grass," + p.Item1 + "," + p.Item2));
        return Scene.Play("Yard", ground, "Wall,2,-2|Wall,2,0|Wall,2,2", "Apple,0,0,0|Apple,6,0,2|Pear,4,-6,1", "-1|-1|-1|-1", "-1");
    }

    /// <summary>How far a point lies outside a rectangle of the given centre and half sizes.</summary>
    static float Clearance(Vector3 p, float x, float z, float halfX, float halfZ)
    {
        // For example, point (4, 0) against centre (2, 0) with half sizes 1 and 3 gives dx = 2 - 1
        // = 1 and dz = max(0 - 3, 0) = 0, so the result is 1. Any point inside gives 0.
        float dx = Mathf.Max(Mathf.Abs(p.x - x) - halfX, 0), dz = Mathf.Max(Mathf.Abs(p.z - z) - halfZ, 0);
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    [Fact]
    public void PathsGoRoundWallsAndHolesAndStraightLinesSeeThem()
    {
        Level level = Yard();
        var path = Pathing.instance.GetPath(new Vector3(6, 0, 0), Vector3.zero, 0.5f);

        Assert.True(Vector3.Distance(path.Last().pos, Vector3.zero) < 0.2f);
        // A radius of 0.5 must keep every point that far from the wall, with 0.05 slack.
        Assert.All(path, p => Assert.True(Clearance(p.pos, 2, 0, 1, 3) > 0.45f));
        // The straight route is blocked, so some point must pass beyond the wall's ends at z ±3.
        Assert.Contains(path, p => Mathf.Abs(p.pos.z) >= 3.5f);
        Assert.All(Pathing.instance.GetPath(new Vector3(4, 0, 4), new Vector3(8, 0, 4), 0.5f), p => Assert.True(Clearance(p.pos, 6, 4, 1, 1) > 0.45f));
        Assert.False(Pathing.DirectPathHasNoWalls(new Vector3(6, 0, 0), Vector3.zero, 0.5f));
        // At z = -5 the line runs below the wall's end at z = -3.
        Assert.True(Pathing.DirectPathHasNoWalls(new Vector3(6, 0, -5), new Vector3(0, 0, -5), 0.5f));
        Assert.False(Pathing.IsPathable(new Vector3(6, 0, 4), 0.5f));
        Assert.True(Pathing.IsPathable(new Vector3(6, 0, 0), 0.5f));
        level.UnloadForPlay();
    }

    [Fact]
    public void AnEnemyMayAttackOnlyAlongAClearLineAndWantsToCloseInTheFartherItIs()
    {
        Level level = Yard();
        Unit apple = Scene.Unit(level, 6, 0), pear = Scene.Unit(level, 4, -6);

        Assert.True(AIConditionLibrary.CanAttack(pear, Pear.primaryTravelDistance));
        apple.transform.position = new Vector3(4, 0, 0);
        Assert.False(AIConditionLibrary.CanAttack(apple, Apple.primaryTravelDistance));
        // With the player at the origin, distances 4, 8 and 6 give factors 0, 1 and 0.5 on the
        // 0.66 weight.
        Assert.Equal(0.66f * 0f, ScoreLibrary.MoveToPlayerScore(apple, 0.66f), 3);
        apple.transform.position = new Vector3(8, 0, 0);
        Assert.Equal(0.66f * 1f, ScoreLibrary.MoveToPlayerScore(apple, 0.66f), 3);
        apple.transform.position = new Vector3(6, 0, 0);
        Assert.Equal(0.66f * 0.5f, ScoreLibrary.MoveToPlayerScore(apple, 0.66f), 3);
        level.UnloadForPlay();
    }

    [Fact]
    public void ALeadingAttackAimsWhereAPushedPlayerSlidesTo()
    {
        Level level = Yard();
        Main.player.GetCollisionAgent().AddVelocity(new Vector3(10, 0, 0));

        // The player is pushed at 10 along x, and a 0.1 lead aims at x = 0.8.
        Assert.Equal(0.8f, TargetLibrary.TargetPlayer(0.1f).x, 3);
        level.UnloadForPlay();
    }

    [Fact]
    public void ScoresWeighTheirEntriesAndABehaviourFollowsItsBestValidStrategy()
    {
        // (1·3 + 0·1) / (3 + 1) = 0.75, and 0.75 × 0.5 = 0.375. In the second case 2 × 4 would be
        // 8, yet the score is 1.
        Assert.Equal(0.375f, AIScore.Score(0.5f, new AIScoreEntry(1f, 3f), new AIScoreEntry(0f, 1f)), 3);
        Assert.Equal(1f, AIScore.Score(2f, new AIScoreEntry(4f)), 3);

        Strategy attack = new Strategy("Attack", () => new Command(Command.Type.Primary, Vector3.one), () => 0.5f, () => true);
        Strategy barred = new Strategy("Roll", () => new Command(Command.Type.Secondary, Vector3.one), () => 0.9f, () => true, () => false);
        Strategy walk = new Strategy("Walk", () => new Command(Command.Type.Movement, Vector3.right), () => 0.2f);
        // A strategy whose extra condition fails scores -1, despite its own 0.9.
        Assert.Equal(-1f, barred.GetScore());

        Behavior behavior = new Behavior(walk, barred, attack);
        // Think picks the highest of 0.2, -1 and 0.5, which is the attack, so primary input is set
        // and secondary is not. GetLastScores keeps constructor order.
        behavior.Think();
        Assert.True(behavior.GetPrimaryInput());
        Assert.False(behavior.GetSecondaryInput());
        Assert.Equal(new[] { 0.2f, -1f, 0.5f }, behavior.GetLastScores());
    }
}
