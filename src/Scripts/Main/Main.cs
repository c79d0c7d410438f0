/*
 * Runs a play session. Awake publishes scene references through statics and initialises shared
 * libraries. Update ends the session as a win when the enemy set is empty, or as a loss when the
 * player is no longer loaded for play or the timer runs out. LateUpdate resolves collisions before
 * moving the camera, ring and transfer UI, so these follow the settled positions. Transfer mode
 * toggles a static flag together with the time-freeze overlay and the target marker's image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
    public static Main instance;
    public static bool debug = false;
    public static bool ingame = false;
    public static Level levelInPlay;

    /// <summary>
    /// Update's win check depends on this set becoming empty.
    /// </summary>
    public static HashSet<Unit> allEnemies = new HashSet<Unit>();

    public static Canvas canvas;
    [SerializeField] private Canvas canvasLink;
    
    public static MouseTarget mouseTarget;
    [SerializeField] private MouseTarget mouseTargetLink;

    [SerializeField] private CameraFollowPlayer playerCamera;
    [SerializeField] private PlayerRing playerRing;
    [SerializeField] private GameObject pointPrefab;
    
    [SerializeField] private List<BoxCollider> walls;

    public static Unit player;

    public static bool transferMode = false;

    public const float easedInputSourceAcceleration = 10;

    [SerializeField] private WinScreen winScreen;
    [SerializeField] private LoseScreen loseScreen;
    [SerializeField] private TransferTimeFreeze timeFreeze;
    [SerializeField] private LevelTimer levelTimer;
    [SerializeField] public AbilityIcon leftAbilityIcon;
    [SerializeField] public AbilityIcon rightAbilityIcon;

    /// <summary>
    /// The statics are set in Awake so they are in place before any Start method reads them.
    /// </summary>
    void Awake() {
        canvas = canvasLink;
        mouseTarget = mouseTargetLink;
        instance = this;
        PrefabLibrary.Initialize();
        LevelIO.Initialize();
        levelTimer.Initialize();
        // Draws a red debug line up from the origin, as long as the acceleration constant, kept
        // for 100 seconds.
        Debug.DrawLine(Vector3.zero, Vector3.up * Main.easedInputSourceAcceleration, new Color(1, 0, 0), 100);
    }

    void Start() {
    }

    void Update() {
        if (ingame) {
            // The checks run in this order, so clearing the last enemy counts as a win even if the
            // timer would also expire on that frame.
            if (allEnemies.Count == 0) {
                SwitchToWinScreen();
            } else if (!player.LoadedForPlay) {
                SwitchToLoseScreen();
            } else if (levelTimer.UpdateTimer()) {
                SwitchToLoseScreen();
            }
        }
    }

    public void ShortenLevelTime(float timeLost) {
        // A positive timeLost is taken off at once; zero or a negative value falls back to a
        // normal frame tick.
        if (levelTimer.UpdateTimer(timeLost)) {
            SwitchToLoseScreen();
        }
    }

    public void SwitchToWinScreen() {
        ingame = false;
        // An inactive timer marks an untimed level, so no best time is recorded.
        if (levelTimer.gameObject.activeSelf) {
            levelInPlay.SetBestTime(levelTimer.GetElapsedTime());
        }
        levelInPlay.UnloadForPlay();
        playerRing.gameObject.SetActive(false);
        Pathing.instance.DisableDebugDisplay();
        winScreen.SwitchTo();
        winScreen.SetWinText(false, levelTimer.GetElapsedTime(), levelInPlay);
    }

    public void SwitchToLoseScreen() {
        ingame = false;
        levelInPlay.UnloadForPlay();
        playerRing.gameObject.SetActive(false);
        Pathing.instance.DisableDebugDisplay();
        loseScreen.SwitchTo();
        loseScreen.SetLoseText(player.causeOfDeathCaster, player.causeOfDeathAction, player.causeOfDeathCasterColor, player.causeOfDeathActionColor);
    }

    public delegate bool UnitFilter(Unit U);

    /// <summary>
    /// Builds a new list by enumerating allEnemies, so the filter must not add or remove enemies
    /// during the call, because a HashSet throws when it is changed mid-enumeration.
    /// </summary>
    public static List<Unit> FilterEnemies(UnitFilter filter) {
        List<Unit> filteredUnits = new List<Unit>();
        foreach (Unit U in allEnemies) {
            if (filter(U)) {
                filteredUnits.Add(U);
            }
        }
        return filteredUnits;
    }

    /// <summary>
    /// Keeps enemies strictly closer than dist, measured in 3D from their transforms.
    /// </summary>
    public static List<Unit> FilterEnemiesByDistance(Vector3 position, float dist) {
        return FilterEnemies(delegate (Unit U) {
            return Vector3.Distance(U.transform.position, position) < dist;
        });
    }

    void LateUpdate() {
        CollisionManager.instance.UpdateCollisions();
        playerCamera.UpdateCameraPosition();
        playerRing.UpdateRingPosition();
        if (PlayerTransferTarget.instance != null) {
            PlayerTransferTarget.instance.HighlightTarget();
        }
        if (PlayerTransferBar.instance != null) {
            PlayerTransferBar.instance.UpdateColor();
        }
    }

    public void DisableAllEnemies() {
        foreach (Unit U in allEnemies) {
            U.disabled = true;
        }
    }

    public void SwitchToTransferMode() {
        // The overlay deactivates itself once time is back to normal, so it has to be reactivated
        // here each time.
        timeFreeze.gameObject.SetActive(true);
        timeFreeze.SlowDown();
        transferMode = true;
        PlayerTransferTarget.instance.ShowImage();
    }

    public void SwitchTimeBackToNormal() {
        timeFreeze.SpeedUp();
        transferMode = false;
        PlayerTransferTarget.instance.HideImage();
    }

    public void StartLevelTimer(float time, float goldTime, float silverTime, float bronzeTime) {
        // Level times default to -1, so a non-positive time hides the timer for an untimed level.
        if (time > 0) {
            levelTimer.gameObject.SetActive(true);
            levelTimer.Activate(time, goldTime, silverTime, bronzeTime);
        } else {
            levelTimer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Expects actionFacing to have unit length, because the angle from Acos is compared with sweep
    /// in radians, which makes sweep half the cone's width. Example: B 2 units straight ahead with
    /// distance 3 gives a dot of 1 and an angle of 0, so the result is true for any positive sweep.
    /// </summary>
    bool HasEnemyInFront(Unit A, Unit B, float distance, float sweep) {
        if (Vector3.Distance(A.GetPosition(), B.GetPosition()) < distance)
        {
            return Mathf.Acos(Vector3.Dot((B.GetPosition() - A.GetPosition()).normalized, A.actionFacing)) < sweep;
        }
        return false;
    }
   
    public bool UnitHasEnemyInFront(Unit caster, float distance, float sweep) {
        // The player checks against every enemy, while any other caster checks only against the
        // player.
        if (caster.isPlayer) {
            foreach (Unit U in Main.allEnemies) {
                if (HasEnemyInFront(caster, U, distance, sweep)) {
                    return true;
                }
            }
            return false;
        } else {
            return HasEnemyInFront(caster, player, distance, sweep);
        }
    }
}
