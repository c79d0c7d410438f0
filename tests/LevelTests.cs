/*
 * Loads levels from text lines into the shared scene through Scene and LevelIO. It checks that
 * writing a level reproduces its file line for line, that deletion marks the file and stops it
 * loading, the one-player rule, and how ground textures blend at their edges.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>LevelIO's file format and Level's rules: player count and the blending of ground kinds.</summary>
[Collection("Scene")]
public class LevelTests
{
    /// <summary>
    /// The five lines of a level file are: ground blocks as kind,x,z joined by |; a second block
    /// layer; units as kind,x,z plus a field; time|gold|silver|bronze; and the best time. The
    /// assertions on 60 and 41 read the last two lines.
    /// </summary>
    static readonly string[] field = { "Grass,0,0|Sand,2,0|Grass,0,2", "Wall,2,2", "Apple,0,0,0|Pear,2,0,3", "90|30|45|60", "41" };

    [Fact]
    public void ALevelWrittenAndReadBackKeepsItsBlocksOptionsAndTimes()
    {
        Level level = Scene.Load("RoundTrip", field);
        Assert.Equal(60, level.bronzeTime);
        Assert.Equal(41, level.bestTime);
        level.name = "RoundTrip2";
        level.Reload();
        LevelIO.WriteLevel(level);
        level.Unload();

        Assert.Equal(string.Join("\n", field) + "\n", File.ReadAllText(Path.Combine(Scene.data, "RoundTrip2.frtlvl")));
        Assert.Contains("RoundTrip2", LevelIO.LoadLevelNames());
        Assert.Contains("Orchard", LevelIO.LoadRealLevelNames());
        Level builtIn = LevelIO.LoadRealLevel("Orchard");
        Assert.Equal(new[] { 90, 20, 40, 60 }, new[] { builtIn.time, builtIn.goldTime, builtIn.silverTime, builtIn.bronzeTime });
        Assert.Equal(2, builtIn.layers[(int)Level.Layer.Units].Count);
    }

    [Fact]
    public void ADeletedLevelIsMarkedAndNoLongerLoads()
    {
        Scene.Load("Doomed", field).Unload();
        LevelIO.DeleteLevel("Doomed");

        Assert.StartsWith("DELETED\n" + field[0] + "\n" + field[1] + "\n" + field[2], File.ReadAllText(Path.Combine(Scene.data, "Doomed.frtlvl")));
        Assert.Null(LevelIO.LoadLevel("Doomed"));
    }

    [Fact]
    public void ALevelNeedsExactlyOnePlayer()
    {
        // The count is read after Unload. A 0 in a unit's last field marks the player, and a level
        // with no such unit or with two of them fails.
        bool Ok(string units)
        {
            Level level = Scene.Load("Count", "Grass,0,0|Grass,2,0", "==", units, "-1|-1|-1|-1", "-1");
            level.Unload();
            return level.HasCorrectNumberOfPlayers();
        }
        Assert.True(Ok("Apple,0,0,0|Pear,2,0,1"));
        Assert.False(Ok("Apple,0,0,2|Pear,2,0,1"));
        Assert.False(Ok("Apple,0,0,0|Pear,2,0,0"));
    }

    [Fact]
    public void GroundBlendsAtTheEdgesWhereAnotherKindMeetsIt()
    {
        Level level = Scene.Load("Blend", field);
        level.Reload();
        Texture2D Texture(int x, int z)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            level.layers[0][new Vector3Int(x, 0, z)].GetComponent<MeshRenderer>().GetPropertyBlock(block);
            return (Texture2D)block.GetTexture("_MainTex");
        }
        Texture2D grass = Texture(0, 0);
        int last = grass.width - 1, middle = grass.width / 2;

        // Sums the absolute RGB differences, giving a value from 0 to 3; alpha is ignored.
        float Difference(Color a, Color b) => Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b);
        // Grass at (0,0) has grass at (0,2) and sand at (2,0). Its centre must match its top edge,
        // differ from its right edge, and that right edge must match the sand's left edge.
        Assert.True(Difference(grass.GetPixel(middle, middle), grass.GetPixel(middle, last)) < 0.01f);
        Assert.True(Difference(grass.GetPixel(middle, middle), grass.GetPixel(last, middle)) > 0.1f);
        Assert.True(Difference(grass.GetPixel(last, middle), Texture(2, 0).GetPixel(0, middle)) < 0.1f);
        level.Unload();
    }
}
