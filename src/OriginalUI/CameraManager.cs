using UnityEngine;
/// <summary>
/// A wrapper class for the clarifying which one of the in-game cameras the program is using currently.
/// </summary>
public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// The in-game camera.
    /// </summary>
    [SerializeField]
    private Camera mainCamera;
    /// <summary>
    /// The in-editor free-look camera.
    /// </summary>
    [SerializeField]
    private Camera editorCamera;
    /// <summary>
    /// The currently active camera of the two.
    /// </summary>
    public static Camera activeCamera;

    /// <summary>
    /// The singleton instance of this class.
    /// </summary>
    private static CameraManager instance;

    void Awake()
    {
        instance = this;
        // Starts on the main camera. The editor camera's active state is not touched here.
        activeCamera = mainCamera;
    }

    public static void SwitchToMainCamera()
    {
        // The current camera is turned off before the target is turned on, so switching to the
        // already active camera leaves it on. Awake must have run first.
        activeCamera.gameObject.SetActive(false);
        instance.mainCamera.gameObject.SetActive(true);
        activeCamera = instance.mainCamera;
    }

    public static void SwitchToEditorCamera()
    {
        activeCamera.gameObject.SetActive(false);
        instance.editorCamera.gameObject.SetActive(true);
        activeCamera = instance.editorCamera;
    }
}
