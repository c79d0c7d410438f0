using UnityEngine;

/// <summary>
/// Manages all information relevant to the display of the UI.
/// </summary>
public class GameUI : UIPage
{
    /// <summary>
    /// The activatable bar at the top right of the screen that manages data transfer
    /// between the world and the player's key.
    /// </summary>
    [SerializeField]
    PlayerTransferBar transferBar;

    /// <summary>
    /// Initializes the state of this game object's children.
    /// </summary>
    public override void Initialize()
    {
        // The base page is initialized before the transfer bar.
        base.Initialize();
        transferBar.Initialize();
    }
}
