/*
 * Edits one level object's option through a dropdown that follows the object on screen. Activate
 * stores the object, level, layer and grid key, fills the dropdown from the object's options and
 * shows the dialog. A change applies the chosen index to the object and records it in the level's
 * option table so that Reload can reapply it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LayerObjectOptionsDialog : MonoBehaviour
{
    [SerializeField] private Dropdown dropdown;
    private Transform target;
    private ILevelLayerOptions optionsTarget;
    private Level currentLevel;
    private int currentLayer;
    private Vector3Int currentKey;

    private bool initialized = false;

    void LateUpdate() {
        if (target) {
            transform.position = CameraManager.activeCamera.WorldToScreenPoint(target.transform.position);
        }
    }

    private void Initialize() {
        initialized = true;
        // The listener is added only once; otherwise each Activate call would stack another
        // handler.
        dropdown.onValueChanged.AddListener((int a) => OnDropdownChanged(dropdown));
    }

    public void Activate(ILevelLayerOptions newOptionsTarget, Transform newTarget, Level newLevel, int newLayer, Vector3Int newKey) {
        if (!initialized) {
            Initialize();
        }
        target = newTarget;
        this.optionsTarget = newOptionsTarget;
        this.currentLevel = newLevel;
        this.currentLayer = newLayer;
        this.currentKey = newKey;

        dropdown.ClearOptions();
        string[] options = this.optionsTarget.GetOptions();
        List<Dropdown.OptionData> datas = new List<Dropdown.OptionData>();
        foreach (string option in options) {
            datas.Add(new Dropdown.OptionData(option));
        }
        dropdown.AddOptions(datas);
        dropdown.value = this.optionsTarget.GetCurrentOption();
        dropdown.RefreshShownValue();

        gameObject.SetActive(true);
    }

    void OnDropdownChanged(Dropdown drop) {
        optionsTarget.ApplyOption(drop.value);
        // Only keys already tracked by Level.AddBlock are updated; other objects get the option
        // applied but no stored index for Reload.
        if (currentLevel.layerOptionIndices[currentLayer].ContainsKey(currentKey)) {
            currentLevel.layerOptionIndices[currentLayer][currentKey] = drop.value;
        }
    }
}
