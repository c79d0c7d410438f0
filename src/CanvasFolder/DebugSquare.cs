using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains a grid of debug squares for visually tracking various things.
/// </summary>
public class DebugSquare : MonoBehaviour
{
    /// <summary>
    /// The color used when the square is off.
    /// </summary>
    [SerializeField]
    Color offColor;
    /// <summary>
    /// The color used when the square is on.
    /// </summary>
    [SerializeField]
    Color onColor;
    /// <summary>
    /// The image of this game object.
    /// </summary>
    [SerializeField]
    Image image;
    /// <summary>
    /// The string ID of this game object.
    /// </summary>
    [SerializeField]
    string ID;
    /// <summary>
    /// Collection of all debug tiles.
    /// </summary>
    static Dictionary<string, DebugSquare> instances = new Dictionary<string, DebugSquare>();

    public void Awake()
    {
        // Squares are keyed by ID. A later square with the same ID replaces the earlier one in the
        // lookup.
        instances[ID] = this;
    }
    
    /// <summary>
    /// Updates the value of one of the debug tiles based on its string ID.
    /// </summary>
    public static void UpdateValue(string targetID, bool newValue)
    {
        // Unknown IDs are ignored silently, so updates for squares that are absent from the scene
        // do nothing.
        if (!instances.ContainsKey(targetID))
            return;
        
        DebugSquare source = instances[targetID];
        source.image.color = newValue ? source.onColor : source.offColor;
    }
}
