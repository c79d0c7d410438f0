/*
 * Reads and writes levels as text. The format is one line per layer of '|'-separated block codes
 * ("==" or blank when empty), then a line with time, gold, silver and bronze times, then the best
 * time. Player levels are .frtlvl files in Application.persistentDataPath. Built-in levels are
 * TextAssets under Resources/Levels, which LoadRealLevelNames must index before LoadRealLevel can
 * find them. Blocks come from per-name pools in terrainDict, so Initialize must run before any
 * load.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class LevelIO
{
    public static void Initialize()
    {
        // Recreating the dictionary drops every pool built so far.
        terrainDict = new Dictionary<string, ObjectPool<LevelLayerObject>>();
    }

    public static Level LoadLevel(string assetName)
    {
        string path = Application.persistentDataPath + "/" + assetName + ".frtlvl";

        if (!File.Exists(path))
        {
            return null;
        }

        using StreamReader reader = new StreamReader(path);
        Level level = new Level();

        level.name = assetName;

        //Loads all of the terrain information
        for (int i = 0; i < System.Enum.GetNames(typeof(Level.Layer)).Length; i++)
        {
            // Line i holds layer i, in the order of the Level.Layer enum.
            string line = reader.ReadLine();
            // A file marked by DeleteLevel yields null, so the menu skips it.
            if (line.Equals("DELETED") || line.Equals("Deleted\r"))
            {
                return null;
            }
            // The "\r" variants accept files saved with Windows line endings.
            if (line.Equals("==\r") || line.Equals("==") || line.Equals("\r") || line.Equals("") || line == null)
                continue;

            // Each entry has the form name,x,z with an optional fourth option field.
            string[] terrainBlocks = line.Split('|');

            foreach (string encodedObject in terrainBlocks)
            {
                LevelLayerObject layerObject = DecodeLayerObject(encodedObject, i);

                level.AddBlock(layerObject, (Level.Layer)i, false);
            }
        }

        string timeString = reader.ReadLine();

        if (timeString != null && !timeString.Equals("\r") && !timeString.Equals(""))
        {
            string[] timeArray = timeString.Split('|');
            // Missing fields default to -1, e.g. "90|60" gives time 90, gold 60, and -1 for silver
            // and bronze.
            level.time = timeArray.Length > 0 ? int.Parse(timeArray[0]) : -1;
            level.goldTime = timeArray.Length > 1 ? int.Parse(timeArray[1]) : -1;
            level.silverTime = timeArray.Length > 2 ? int.Parse(timeArray[2]) : -1;
            level.bronzeTime = timeArray.Length > 3 ? int.Parse(timeArray[3]) : -1;
        }

        // The line after the times holds the best time.
        level.bestTime = int.Parse(reader.ReadLine());

        // The objects are placed and then unloaded at once. The level stays in memory for the menu
        // until the editor or play reloads it.
        level.Unload();

        reader.Close();

        return level;
    }

    /// <summary>
    /// Reads the same layer format from a TextAsset split on '\n'. The DELETED marker and best time
    /// are not read here.
    /// </summary>
    public static Level LoadRealLevel(string assetName)
    {
        if (!levelAssets.ContainsKey(assetName))
            return null;

        TextAsset levelAsset = levelAssets[assetName];

        Level level = new Level();
        level.name = levelAsset.name;

        string[] lines = levelAsset.text.Split('\n');

        //Loads all of the terrain information
        for (int i = 0; i < System.Enum.GetNames(typeof(Level.Layer)).Length; i++)
        {
            string line = lines[i];
            string[] terrainBlocks = line.Split('|');
            if (line.Equals("==\r") || line.Equals("==") || line.Equals("\r") || line.Equals("") || line == null)
                continue;

            foreach (string encodedObject in terrainBlocks)
            {
                LevelLayerObject layerObject = DecodeLayerObject(encodedObject, i);

                level.AddBlock(layerObject, (Level.Layer)i, false);
            }
        }

        // Times come from the asset's last line, not the line right after the layers.
        string timeString = lines[lines.Length - 1];

        if (timeString != null && !timeString.Equals("\r") && !timeString.Equals(""))
        {
            string[] timeArray = timeString.Split('|');
            level.time = timeArray.Length > 0 ? int.Parse(timeArray[0]) : -1;
            level.goldTime = timeArray.Length > 1 ? int.Parse(timeArray[1]) : -1;
            level.silverTime = timeArray.Length > 2 ? int.Parse(timeArray[2]) : -1;
            level.bronzeTime = timeArray.Length > 3 ? int.Parse(timeArray[3]) : -1;
        }

        level.Unload();
        return level;
    }

    /// <summary>
    /// Builds the whole file as one string and writes it over any existing file; a layer with two
    /// blocks becomes "name,x,z|name,x,z".
    /// </summary>
    public static void WriteLevel(Level level)
    {
        string assetName = level.name;
        string path = Application.persistentDataPath + "/" + assetName + ".frtlvl";
        File.Delete(path);

        StreamWriter writer = new StreamWriter(path);
        string text = "";

        //Saves all of the terrain information
        for (int i = 0; i < level.layers.Length; i++)
        {
            int j = 0;
            string layerString = "";
            foreach (LevelLayerObject block in level.layers[i].Values)
            {
                layerString += EncodeLayerObject(block, i);

                //Adds pipe for all but last block
                if (j < level.layers[i].Values.Count - 1)
                {
                    layerString += "|";
                }

                j++;
            }
            //An empty layer is written as "=="
            if (layerString.Length == 0)
            {
                layerString += "==";
            }
            layerString += "\n";
            text += layerString;
        }

        text += level.time.ToString() + "|" + level.goldTime.ToString() + "|" + level.silverTime.ToString() + "|" + level.bronzeTime.ToString() + "\n";
        // WriteLine adds the final newline after the best time.
        text += "" + level.bestTime.ToString();
        writer.WriteLine(text);
        writer.Flush();
        writer.Close();
    }

    public static void RenameLevel(string oldName, string newName)
    {
        string oldPath = Application.persistentDataPath + "/" + oldName + ".frtlvl";
        string newPath = Application.persistentDataPath + "/" + newName + ".frtlvl";
        if (File.Exists(oldPath))
            File.Move(oldPath, newPath);
    }

    /// <summary>
    /// Stores only x and z, rounded with "F0", so DecodeLayerObject puts every object back at y 0.
    /// The option value is appended only for ILevelLayerOptions objects.
    /// </summary>
    private static string EncodeLayerObject(LevelLayerObject obj, int layer)
    {
        return obj.name + "," + obj.transform.position.x.ToString("F0") + "," + obj.transform.position.z.ToString("F0") + ((obj is ILevelLayerOptions) ? "," + ((ILevelLayerOptions)obj).GetCurrentOption().ToString() : "");
    }

    private static LevelLayerObject DecodeLayerObject(string code, int layer)
    {
        string[] args = code.Split(',');

        // The first field is the pool key, so it must name a prefab the pool can load.
        LevelLayerObject layerObject = GetTerrainObject(args[0]);
        layerObject.transform.position = new Vector3(int.Parse(args[1]), 0, int.Parse(args[2]));

        // A code without a fourth field leaves the option as the pooled object already has it.
        if (layerObject is ILevelLayerOptions && args.Length > 3)
        {
            ((ILevelLayerOptions)layerObject).ApplyOption(int.Parse(args[3]));
        }

        return layerObject;
    }

    /// <summary>
    /// Creates a size-5 pool the first time a key is seen and hands out an instance; every later
    /// call with that key reuses the same pool.
    /// </summary>
    public static LevelLayerObject GetTerrainObject(string key)
    {
        if (!terrainDict.ContainsKey(key))
        {
            terrainDict.Add(key, new ObjectPool<LevelLayerObject>(key, 5));
        }

        return terrainDict[key].Give();
    }

    public static HashSet<string> LoadLevelNames()
    {
        HashSet<string> levelNames = new HashSet<string>();
        string[] levelPaths = Directory.GetFiles(Application.persistentDataPath);
        foreach (string levelPath in levelPaths)
        {
            // Splits on both '\\' and the platform separator so the file name is found in Windows
            // and Unix paths.
            var pathParts = levelPath.Split('\\', Path.DirectorySeparatorChar);

            string levelName = pathParts[pathParts.Length - 1];

            // Strips the extension, e.g. "Level12345.frtlvl" gives "Level12345".
            if(levelName.Contains(".frtlvl"))
                levelNames.Add(levelName.Substring(0, levelName.Length - ".frtlvl".Length));
        }

        return levelNames;
    }

    public static HashSet<string> LoadRealLevelNames()
    {
        HashSet<string> levelNames = new HashSet<string>();

        // Rebuilds the index on each call. Dictionary.Add throws if two TextAssets share a name.
        levelAssets = new Dictionary<string, TextAsset>();

        var textAssets = Resources.LoadAll<TextAsset>("Levels");
        for (int i = 0; i < textAssets.Length; i++)
        {
            levelAssets.Add(textAssets[i].name, textAssets[i]);
            levelNames.Add(textAssets[i].name);
        }

        return levelNames;
    }

    /// <summary>
    /// Keeps the first line of each layer and rewrites the file as DELETED followed by those lines,
    /// dropping the times. LoadLevelNames still lists the name, but LoadLevel returns null for it.
    /// </summary>
    public static void DeleteLevel(string key)
    {
        string path = Application.persistentDataPath + "/" + key + ".frtlvl";
        Debug.Log("Delete Path: " + path);


        if (!File.Exists(path)) return;

        string restOfFile = "";

        //Read rest of file
        StreamReader reader = new StreamReader(path);
        for (int i = 0, layerCount = System.Enum.GetNames(typeof(Level.Layer)).Length; i < layerCount; i++)
        {
            restOfFile += reader.ReadLine();
            if (i < layerCount - 1)
                restOfFile += "\n";
        }
        reader.Close();


        //Write new File
        File.Delete(path);

        StreamWriter writer = new StreamWriter(path);

        writer.WriteLine("DELETED" + "\n" + restOfFile);

        writer.Flush();
        writer.Close();
    }

    private static Dictionary<string, ObjectPool<LevelLayerObject>> terrainDict;
    private static Dictionary<string, TextAsset> levelAssets;
}
