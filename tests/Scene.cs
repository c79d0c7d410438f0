using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene tests run one after another and share one fixture, built once.
/// </summary>
[CollectionDefinition("Scene")]
public class SceneCollection : ICollectionFixture<Scene>
{
}

/// <summary>
/// The one scene that the in-process tests share in turn: the start builds it once, as one run of the game,
/// and each test loads its level, checks it and unloads it again.
/// </summary>
public sealed class Scene
{
    /// <summary>
    /// Static, so Load and the tests can reach the folder without the fixture instance.
    /// </summary>
    public static readonly string data = Path.Combine(Path.GetTempPath(), "fruit-tests", Path.GetRandomFileName());

    public Scene()
    {
        Directory.CreateDirectory(data);
        // Set before the build, so the game uses this folder from its start.
        Application.persistentDataPath = data;
        GameStart.Build();
        EngineHost.RunFrames(1);
    }

    /// <summary>Saves the level's lines and loads it as the level menu does.</summary>
    public static Level Load(string name, params string[] lines)
    {
        // Same file form as LevelIO writes: lines joined by newlines, with a trailing newline.
        File.WriteAllText(Path.Combine(data, name + ".frtlvl"), string.Join("\n", lines) + "\n");
        return LevelIO.LoadLevel(name);
    }

    /// <summary>Loads the level for play and lays the pathing grid over it, as the level menu's Play does.</summary>
    public static Level Play(string name, params string[] lines)
    {
        Level level = Load(name, lines);
        level.LoadForPlay();
        Find<Pathing>("Pathing").Load(level);
        Main.ingame = false;
        return level;
    }

    public static T Find<T>(string name) where T : Component
    {
        return EngineHost.SceneObjects().First(o => o.name == name).GetComponent<T>();
    }

    public static Unit Unit(Level level, int x, int z)
    {
        // Units are keyed by grid position with y 0; the cast holds only on the units layer.
        return (Unit)level.layers[(int)Level.Layer.Units][new Vector3Int(x, 0, z)];
    }
}
