/*
 * Runs the level editor page. On start it builds one scrollable list per level layer, filled with
 * pooled UI entries for the prefabs in that layer's resource folder. Each frame it snaps the
 * mouse's ground position to a 2-unit grid, places or removes blocks on the current layer, pans
 * the camera and handles hotkeys. Activate must be given a level before Update runs, because
 * Update reads currentLevel. Deactivate unloads and saves that level, then returns to the previous
 * UI page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelEditor : UIPage
{
    public void Start()
    {
        // One pool of UI entries serves all layers; 5 is passed as its size argument.
        ObjectPool<LevelEditorPrefabUI> levelEditorBlockPool = new ObjectPool<LevelEditorPrefabUI>("LevelEditorBlock", 5);
        // blockSelectionLists is indexed by layer number, so it needs one list per Level.Layer
        // value, in enum order.
        for (int i = 0; i < System.Enum.GetNames(typeof(Level.Layer)).Length; i++)
        {
            // The folder is named after the layer enum value, e.g. the Walls layer reads
            // PooledPrefabs/LevelPrefabs/Walls.
            GameObject[] rawEditorBlockObjects = Resources.LoadAll<GameObject>("PooledPrefabs/LevelPrefabs/" + System.Enum.GetName(typeof(Level.Layer), (Level.Layer)i));
            List<Selectable> selectables = new List<Selectable>();

            foreach (GameObject rawEditorBlockObject in rawEditorBlockObjects)
            {
                LevelEditorPrefabUI uIBlock = levelEditorBlockPool.Give();
                uIBlock.Setup(rawEditorBlockObject);
                // Passing false keeps the entry's local layout instead of its old world position.
                uIBlock.transform.SetParent(blockSelectionLists[i].transform, false);
                selectables.Add(uIBlock);
            }

            blockSelectionLists[i].Setup(selectables);
        }
    }

    public void Update()
    {
        // Snaps to even coordinates, e.g. ground point (3.1, 0, -4.9) becomes (4, 0, -4).
        currentPos = GetTerrainPosition(InputLibrary.MouseGroundPosition());
        blockPlacementVisual.transform.position = currentPos;
        // When a wall occupies the cell, the preview is raised 2 units so it shows above the wall.
        if (currentLevel.layers[(int)Level.Layer.Walls].ContainsKey(currentPos))
            blockPlacementVisual.transform.position += Vector3Int.up * 2;

        // Left click places only while the options dialog is closed, and right click removes even
        // when it is open. Both repeat every frame the button is held, so dragging paints or
        // erases many cells.
        if (!optionsDialog.gameObject.activeSelf && Input.GetMouseButton(0))
            AddBlock();
        else if (Input.GetMouseButton(1))
            RemoveBlock();

        // Pans by the mouse movement since the last frame; lastMousePos is refreshed below every
        // frame, so the delta never accumulates.
        if (Input.GetMouseButton(2))
        {
            editorCamera.TranslateCamera(Input.mousePosition - lastMousePos);
        }

        lastMousePos = Input.mousePosition;

        if (Input.GetKeyDown(KeyCode.Space))
            editorCamera.ChangeOffsetLevel();

        if (Input.GetKeyDown(KeyCode.Tab))
            ChangeLayer();

        // Saves at once without leaving the editor.
        if (Input.GetKeyDown(KeyCode.S))
            LevelIO.WriteLevel(currentLevel);

        // Closes the options dialog if it is open. Otherwise it opens the dialog for the object
        // under the cursor on the current layer, but only if that object implements
        // ILevelLayerOptions.
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            if (optionsDialog.gameObject.activeSelf)
            {
                optionsDialog.gameObject.SetActive(false);
            }
            else if (currentLevel.layers[(int)currentLayer].ContainsKey(currentPos))
            {
                LevelLayerObject clickedObject = currentLevel.layers[(int)currentLayer][currentPos];
                if (clickedObject is ILevelLayerOptions)
                    optionsDialog.Activate((ILevelLayerOptions)clickedObject, clickedObject.transform, currentLevel, (int)currentLayer, clickedObject.key);
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
            Deactivate();
    }

    /// <summary>
    /// Reloads the level's objects into the scene, shows the placement preview and switches
    /// cameras. currentLayer is not reset here, so the editor resumes on the layer used last.
    /// </summary>
    public void Activate(Level newLevel)
    {
        currentLevel = newLevel;
        newLevel.Reload();
        blockPlacementVisual.gameObject.SetActive(true);
        levelTitle.text = newLevel.name;
        CameraManager.SwitchToEditorCamera();
    }

    /// <summary>
    /// Runs in this order: unload, hide the preview, return to the main camera, save, close the
    /// dialog, then pop this page off the UI stack with SwitchBack.
    /// </summary>
    private void Deactivate()
    {
        currentLevel.Unload();
        blockPlacementVisual.gameObject.SetActive(false);
        CameraManager.SwitchToMainCamera();
        LevelIO.WriteLevel(currentLevel);
        optionsDialog.gameObject.SetActive(false);
        SwitchBack();
    }

    /// <summary>
    /// Wraps with modulo over the level's layer count, e.g. with 3 layers index 2 goes back to 0.
    /// Only the new layer's list stays visible, and the dialog closes because it belonged to the
    /// old layer.
    /// </summary>
    private void ChangeLayer()
    {
        blockSelectionLists[(int)currentLayer].gameObject.SetActive(false);
        currentLayer = (Level.Layer)(((int)currentLayer + 1) % currentLevel.layers.Length);
        blockSelectionLists[(int)currentLayer].gameObject.SetActive(true);
        optionsDialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes an instance from the pool of the entry selected in the current layer's list and
    /// registers it at the snapped cell; an occupied cell is left as it is.
    /// </summary>
    private void AddBlock()
    {
        if (!currentLevel.layers[(int)currentLayer].ContainsKey(currentPos))
        {
            LevelEditorPrefabUI newBlockType = (LevelEditorPrefabUI)blockSelectionLists[(int)currentLayer].GetSelected();
            LevelLayerObject newBlock = newBlockType.blockPool.Give();
            newBlock.transform.position = currentPos;
            currentLevel.AddBlock(newBlock, currentLayer, true);
        }
    }

    private void RemoveBlock()
    {
        if(currentLevel.layers[(int)currentLayer].ContainsKey(currentPos))
            currentLevel.RemoveBlock(currentPos, currentLayer);
    }

    /// <summary>
    /// Each axis rounds to the nearest multiple of 2. Mathf.RoundToInt sends halves to the even
    /// integer, so x = 1 gives 0.5, then 0, then 0, while x = 3 gives 1.5, then 2, then 4.
    /// </summary>
    public static Vector3Int GetTerrainPosition(Vector3 pos)
    {
        return new Vector3Int(Mathf.RoundToInt(pos.x / 2) * 2, Mathf.RoundToInt(pos.y / 2) * 2, Mathf.RoundToInt(pos.z / 2) * 2);
    }

    private Level currentLevel;

    [SerializeField]
    private SelectableList[] blockSelectionLists;

    [SerializeField]
    private LayerObjectOptionsDialog optionsDialog;

    [SerializeField]
    private GameObject blockPlacementVisual;

    [SerializeField]
    private EditorCamera editorCamera;

    private Level.Layer currentLayer;

    [SerializeField]
    private Text levelTitle;

    /// <summary>
    /// The snapped cell under the mouse. It is recomputed at the start of each Update and used by
    /// add, remove and the options dialog.
    /// </summary>
    private Vector3Int currentPos = Vector3Int.zero;

    private Vector3 lastMousePos = Vector3.zero;
}

/// <summary>
/// A pooled list entry for one block prefab. Setup must run before blockPool is used, because Setup
/// creates that pool from the prefab.
/// </summary>
public class LevelEditorPrefabUI : PooledObject, Selectable
{
    public ObjectPool<LevelLayerObject> blockPool;
    public string blockName;

    public void Setup(GameObject block)
    {
        blockPool = new ObjectPool<LevelLayerObject>(block, 5);
        blockName = block.name;
        // The icon is a sprite with the same name as the prefab, under LevelEditorSprites.
        image.sprite = (Sprite)Resources.Load("LevelEditorSprites/" + block.name, typeof(Sprite));
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void SetUIPosition(Transform newTransform)
    {
        // Reparents without keeping the world position, then moves onto the slot's position.
        this.transform.SetParent(newTransform, false);
        this.transform.position = newTransform.position;
    }

    public void ReloadSprite()
    {
        image.sprite = (Sprite)Resources.Load("LevelEditorSprites/" + blockName, typeof(Sprite));
    }

    [SerializeField]
    private Image image;
}
