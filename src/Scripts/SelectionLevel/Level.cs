/*
 * Holds one level's placed objects per layer, keyed by rounded world position, along with a
 * parallel table of chosen option indices, the time limit, medal thresholds and best time.
 * AddBlock and RemoveBlock keep the layers and the option table in step, and re-blend terrain
 * textures around the changed cell. Unload recycles the scene objects but keeps their entries, so
 * Reload can rebuild them by name and reapply options. LoadForPlay and UnloadForPlay wrap these
 * steps for a play session, and SetBestTime rebuilds and writes the level after a new record.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level : Selectable
{
    public string name;
    LevelMenuLabel label;
    /// <summary>
    /// One dictionary per Layer value, indexed by the enum's integer.
    /// </summary>
    public Dictionary<Vector3Int, LevelLayerObject>[] layers;
    /// <summary>
    /// Holds entries only for objects that implement ILevelLayerOptions.
    /// </summary>
    public Dictionary<Vector3Int, int>[] layerOptionIndices;

    public enum Layer { Terrain, Walls, Units };

    public int time;

    public int goldTime;
    public int silverTime;
    public int bronzeTime;
    /// <summary>
    /// -1 means no recorded time, and SetBestTime treats any non-positive value as empty.
    /// </summary>
    public int bestTime = -1;

    /// <summary>
    /// The eight cells around a terrain cell, two units apart along x and z.
    /// </summary>
    Vector3Int[] squareOffsets = new Vector3Int[] {
        new Vector3Int(2, 0, 0),
        new Vector3Int(-2, 0, 0),
        new Vector3Int(0, 0, 2),
        new Vector3Int(0, 0, -2),
        new Vector3Int(2, 0, 2),
        new Vector3Int(2, 0, -2),
        new Vector3Int(-2, 0, 2),
        new Vector3Int(-2, 0, -2),
    };

    public Level() {
        // Sized from the enum, so the arrays get one slot per Layer value.
        int layerCount = System.Enum.GetNames(typeof(Layer)).Length;
        layers = new Dictionary<Vector3Int, LevelLayerObject>[layerCount];
        layerOptionIndices = new Dictionary<Vector3Int, int>[layerCount];
        for (int i = 0; i < layers.Length; i++) {
            layers[i] = new Dictionary<Vector3Int, LevelLayerObject>();
            layerOptionIndices[i] = new Dictionary<Vector3Int, int>();
        }
        // -1 marks an untimed level without medal thresholds, and Main hides the timer for
        // non-positive times.
        time = -1;
        goldTime = -1;
        silverTime = -1;
        bronzeTime = -1;
    }

    public static Vector3Int Vector3ToInt(Vector3 V) {
        // Example: (1.6, 0, -2.4) becomes (2, 0, -2).
        return new Vector3Int(Mathf.RoundToInt(V.x), Mathf.RoundToInt(V.y), Mathf.RoundToInt(V.z));
    }

    public void SetLabel(LevelMenuLabel label) {
        this.label = label;
    }

    public void AddBlock(LevelLayerObject block, Layer layer, bool blendTextures = false) {
        block.key = Vector3ToInt(block.transform.position);
        // Dictionary.Add throws on a duplicate key, so each cell holds at most one block per
        // layer.
        layers[(int)layer].Add(block.key, block);
        if (block is ILevelLayerOptions) {
            layerOptionIndices[(int)layer].Add(block.key, (block as ILevelLayerOptions).GetCurrentOption());
        }
        // Every neighbour is prepared before any blending, so each blend sees the updated set;
        // terrain blocks must be TerrainObject here.
        if (blendTextures && layer == Layer.Terrain) {
            (block as TerrainObject).PrepareForBlending(this);
            foreach (Vector3Int offset in squareOffsets) {
                if (layers[(int)Layer.Terrain].ContainsKey(block.key + offset)) {
                    (layers[(int)Layer.Terrain][block.key + offset] as TerrainObject).PrepareForBlending(this);
                }
            }
            (block as TerrainObject).BlendTexture();
            foreach (Vector3Int offset in squareOffsets) {
                if (layers[(int)Layer.Terrain].ContainsKey(block.key + offset)) {
                    (layers[(int)Layer.Terrain][block.key + offset] as TerrainObject).BlendTexture();
                }
            }
        }
    }

    public void RemoveBlock(Vector3Int pos, Layer layer) {
        // Throws KeyNotFoundException if nothing occupies pos in that layer.
        LevelLayerObject block = layers[(int)layer][pos];
        block.Recycle();
        layers[(int)layer].Remove(pos);
        if (block is ILevelLayerOptions) {
            layerOptionIndices[(int)layer].Remove(pos);
        }
        // Neighbouring terrain is re-blended whichever layer the removed block came from.
        foreach (Vector3Int offset in squareOffsets) {
            if (layers[(int)Layer.Terrain].ContainsKey(block.key + offset)) {
                (layers[(int)Layer.Terrain][block.key + offset] as TerrainObject).PrepareForBlending(this);
            }
        }
        foreach (Vector3Int offset in squareOffsets) {
            if (layers[(int)Layer.Terrain].ContainsKey(block.key + offset)) {
                (layers[(int)Layer.Terrain][block.key + offset] as TerrainObject).BlendTexture();
            }
        }
    }

    /// <summary>
    /// The entries stay in the dictionaries, because Reload uses their names to recreate the
    /// objects.
    /// </summary>
    public void Unload() {
        for (int i = 0; i < layers.Length; i++) {
            foreach(LevelLayerObject layerObject in layers[i].Values) {
                layerObject.Recycle();
            }
        }
    }

    public void Reload() {
        for (int i = 0; i < layers.Length; i++) {
            // The keys are copied first so the values can be replaced during the loop.
            foreach (Vector3Int key in layers[i].Keys.ToArray()) {
                // The fresh object is looked up by the recycled object's name and placed at its
                // key.
                LevelLayerObject newLayerObject = LevelIO.GetTerrainObject(layers[i][key].name);
                layers[i][key] = newLayerObject;
                newLayerObject.transform.position = key;
                newLayerObject.key = key;
                if (newLayerObject is ILevelLayerOptions) {
                    (newLayerObject as ILevelLayerOptions).ApplyOption(layerOptionIndices[i][key]);
                }
            }
        }
        // As in AddBlock, every terrain cell is prepared before any of them blends.
        foreach(TerrainObject layerObject in layers[(int)Layer.Terrain].Values) {
            layerObject.PrepareForBlending(this);
        }
        foreach(TerrainObject layerObject in layers[(int)Layer.Terrain].Values) {
            layerObject.BlendTexture();
        }
    }

    public bool HasCorrectNumberOfPlayers() {
        int numberOfPlayers = 0;
        // Counts unit entries whose stored option is below 1 and accepts exactly one, so a level
        // with none or with two fails.
        foreach(int index in layerOptionIndices[(int)Layer.Units].Values) {
            if (index < 1) {
                numberOfPlayers += 1;
            }
        }
        return numberOfPlayers == 1;
    }

    public void LoadForPlay() {
        // Every entry is replaced with a fresh object before the session flags are set and each
        // object is loaded for play.
        Reload();
        Main.levelInPlay = this;
        Main.ingame = true;
        for (int i = 0; i < layers.Length; i++) {
            foreach (LevelLayerObject layerObject in layers[i].Values) {
                layerObject.LoadForPlay();
            }
        }
    }

    public void UnloadForPlay() {
        // Recycles the objects first, then calls UnloadForPlay only on those still flagged as
        // loaded for play.
        Unload();
        for (int i = 0; i < layers.Length; i++) {
            foreach (LevelLayerObject layerObject in layers[i].Values) {
                if (layerObject.LoadedForPlay) {
                    layerObject.UnloadForPlay();
                }
            }
        }
    }

    public void Delete() {
        Unload();
        if (label != null) {
            label.Recycle();
        }
    }

    public void ChangeName(string newName) {
        name = newName;
        if (label != null) {
            label.SetName(newName);
        }
    }

    public void SetBestTime(int newTime) {
        // The existing record is kept unless none exists or the new time is strictly lower; for
        // example, a best of 40 rejects 40 and 45 but takes 39.
        if (bestTime > 0 && newTime >= bestTime) {
            return;
        }
        bestTime = newTime;
        SetLabelColor(newTime);
        // After a new record, the objects are recycled and rebuilt before the level is written.
        UnloadForPlay();
        Reload();
        LevelIO.WriteLevel(this);
    }

    public void SetLabelColor(int newTime) {
        // Needs a label set through SetLabel. Example: with time 90, bronze 60, silver 45 and gold
        // 30, a time of 40 gives silver, 25 gives gold and 70 gives white; when time is not
        // positive the colour is white.
        label.SetColor((time > 0 && newTime > 0 && newTime <= bronzeTime) ? 
            ((newTime <= goldTime) ? LevelTimer.goldTimeColor : 
            ((newTime <= silverTime) ? LevelTimer.silverTimeColor : 
            LevelTimer.bronzeTimeColor)) : 
            new Color(1, 1, 1));
    }

    public bool IsPathable(Vector3 pos) {
        // A cell is pathable when it has terrain and no wall, with the position mapped to a cell
        // by LevelEditor.GetTerrainPosition.
        Vector3Int levelPosition = LevelEditor.GetTerrainPosition(pos);
        return layers[(int)Level.Layer.Terrain].ContainsKey(levelPosition) && !layers[(int)Level.Layer.Walls].ContainsKey(levelPosition);
    }

    /// <summary>
    /// The Selectable members do nothing while no label is set.
    /// </summary>
    void Selectable.Hide()
    {
        if (label != null) {
            label.Hide();
        }
    }

    void Selectable.Show()
    {
        if (label != null) {
            label.Show();
        }
    }

    void Selectable.SetUIPosition(Transform newTransform)
    {
        if (label != null) {
            // Passing false keeps the label's local layout under its new parent instead of
            // preserving its world position.
            label.transform.SetParent(newTransform, false);
            label.SetUIPosition(newTransform.position);
        }
    }
}
