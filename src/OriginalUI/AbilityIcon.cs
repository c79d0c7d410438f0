using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An icon for one of a person's abilities, rendered in the game.
/// </summary>
public class AbilityIcon : MonoBehaviour
{
    /// <summary>
    /// The third image of this game object, which projects a cooldown fill onto
    /// the "main" child image of this game object.
    /// </summary>
    [SerializeField]
    Image cooldown;

    /// <summary>
    /// Updates the fill of the cooldown image as a value between 0 and 1.
    /// </summary>
    public void UpdateFill(float ratio)
    {
        // Image clamps the value to 0..1. 0 is empty and 1 is full.
        cooldown.fillAmount = ratio;
    }
}
