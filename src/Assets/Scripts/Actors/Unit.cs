/*
 * Runs one combat unit in a level, steered either by the player or by an AI input source, and
 * handles its movement, four actions, interrupts, parrying, falling, damage and death. Each frame
 * Update runs a fixed pipeline: it skips while the unit is unloaded or disabled, counts down to
 * unload while dead, waits for AI aggro, checks for a ledge fall, then reads inputs, advances
 * actions and their visuals, aims the pivots, and ticks interrupts, parry and invulnerability. An
 * action chains into a combo when the opposite input comes while it runs or shortly after it ends.
 * Damage can be parried, adds to the player's transfer charge and can stun; a full charge lets the
 * player move control into another unit, swapping player and AI roles. LoadForPlay and
 * UnloadForPlay register and unregister the collision agent and enemy-list entry between them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Unit : LevelLayerObject, IParryable, IHaveCollisionAgent, IGiveAIInfo
{
    [SerializeField]
    private int maxHealth = 1;
    [SerializeField]
    private float mass = 1f;
    [SerializeField]
    private float speed;
    /// <summary>
    /// Inspector speed captured on first load; OnLoadForPlay resets speed from it, so the player's
    /// doubling does not compound across reloads.
    /// </summary>
    private float baseSpeed;
    private int health;
    [SerializeField]
    private HPBar hpBar;
    /// <summary>
    /// Set once an AI unit comes within aggroRadius of the player; until then Update returns early.
    /// Cleared only on load.
    /// </summary>
    private bool aggroed;
    [SerializeField]
    private float aggroRadius = 10f;

    /// <summary>
    /// Combo window after an action finishes normally: while it runs lastAction stays set, so the
    /// opposite input starts a combo; when it ends lastAction is cleared.
    /// </summary>
    private Timer lastActionTimer = new Timer(0.2f);
    private Action lastAction;

    /// <summary>
    /// Subclasses assign the four actions through the protected setters. LoadActionText writes to
    /// all four without null checks, so they must exist before loading.
    /// </summary>
    public Action PrimaryAction {  get; protected set; }
    public Action SecondaryAction {  get; protected set; }
    public Action PrimaryCombo { get; protected set; }
    public Action SecondaryCombo { get; protected set; }

    public Action CurrentAction { get; protected set; }

    protected InputSource CurrentInput {  get; private set; }

    public bool isPlayer;
    [SerializeField]
    private bool loadForTesting;

    /// <summary>
    /// Input used while AI-controlled; swapped with PlayerInput.instance on load and by
    /// SwitchToPlayer and SwitchToAI.
    /// </summary>
    protected InputSource defaultInput = new DummyInput();

    private float invulnerabilityTime;
    /// <summary>
    /// Channel time that must pass before the charge reticle appears; the reticle then scales over
    /// the rest of the channel.
    /// </summary>
    private float primaryChargeVisualCutoff = 0.125f;

    private ObjectPool<Splat> parrySplatPool;
    private Splat currentParry;

    /// <summary>
    /// Normalized direction to the action target, taken when an action starts; used for pivot aim
    /// while an action runs, for the parry test and for the parry splat's rotation.
    /// </summary>
    public Vector3 actionFacing = Vector3.zero;

    /// <summary>
    /// These enable combos at all; the lowercase flags below queue a combo while the opposite
    /// action is still running.
    /// </summary>
    public bool usePrimaryCombo;
    public bool useSecondaryCombo;

    public bool primaryCombo;
    public bool secondaryCombo;

    [System.NonSerialized]
    public string causeOfDeathCaster;
    [System.NonSerialized]
    public string causeOfDeathAction;

    [System.NonSerialized]
    public Color causeOfDeathCasterColor;
    [System.NonSerialized]
    public Color causeOfDeathActionColor;

    [SerializeField]
    private string primaryActionString;
    [SerializeField]
    private Color actionTextColor;
    [SerializeField]
    private string secondaryActionString;
    [SerializeField]
    private string primaryComboString;
    [SerializeField]
    private string secondaryComboString;

    [SerializeField]
    public FacingPivotManager pivotManager;
    [SerializeField]
    public UnitAnimations animations;
    [SerializeField]
    public TransformAnimations transformAnimations;

    /// <summary>
    /// Active interrupts such as stun, parry and getting parried, ordered by priority. While any
    /// exists, the input getters report nothing and the pivots are not re-aimed.
    /// </summary>
    private PriorityQueue<Interrupt> interrupts = new PriorityQueue<Interrupt>();

    private bool falling;
    [System.NonSerialized]
    public bool canFall = true;
    private float fallSpeed;
    private float fallAcceleration = 25f;
    private float horizontalFallSpeed;
    private Vector3 horizontalFallDirection = Vector3.zero;
    private float horizontalFallDistanceTraveled;

    /// <summary>
    /// Filled by the player's hits and capped at playerMaxTransferCharge; CanTransfer is true only
    /// when it equals the cap.
    /// </summary>
    private int playerTransferCharge;
    [System.NonSerialized]
    public bool disabled;
    private int playerMaxTransferCharge = 4;

    [SerializeField]
    private CircularSearchArea transferSearchArea = new CircularSearchArea(4f);

    public string killName;
    public Color killNameColor;

    [SerializeField]
    public UnitMaterials materials;

    private const float stunDamageDuration = 0.75f;
    private const float stunRecoveryDuration = 0.5f;

    [SerializeField]
    public float parryDuration;
    /// <summary>
    /// Runs after a stun ends; Damage only adds a new stun once it is done, so consecutive hits
    /// cannot keep a unit stunned without a break.
    /// </summary>
    private Timer stunRecoveryTimer;
    /// <summary>
    /// Created only when parryDuration is above zero, and each call site in this class checks
    /// parryDuration before using it.
    /// </summary>
    private Timer parryTimer;

    /// <summary>
    /// Extra rotation applied to the pivot aim direction in Update; reset to identity on each load.
    /// </summary>
    public Quaternion pivotManagerRotation = Quaternion.identity;

    private readonly float parryAnimationTime = 0.25f;
    private readonly float getParriedAnimationTime = 0.5f;

    private CollisionAgent collisionAgent;

    private ObjectPool<AnimatedEffect> transferBlastPool;

    /// <summary>
    /// Lets a unit placed directly in a scene load itself when loadForTesting is set.
    /// </summary>
    private void Start()
    {
        if (loadForTesting)
        {
            LoadForPlay();
        }
    }
    /// <summary>
    /// Action kill text is reapplied after the base load on every load, not only the first.
    /// </summary>
    public override void LoadForPlay()
    {
        base.LoadForPlay();

        LoadActionText();
    }

    /// <summary>
    /// One-time setup: timers, pools, the HP bar, the collision agent and baseSpeed. The parry
    /// timer and splat pool exist only for units with a parry duration.
    /// </summary>
    protected override void OnFirstTimeLoadForPlay()
    {
        base.OnFirstTimeLoadForPlay();
        
        stunRecoveryTimer = new Timer(stunRecoveryDuration);
        if (parryDuration > 0f)
        {
            parryTimer = new Timer(parryDuration);
            parrySplatPool = new ObjectPool<Splat>("ParrySplat", 5);
        }

        health = maxHealth;
        // The serialized hpBar is replaced by a spawned instance of it, so from here on the field
        // refers to this unit's own bar.
        hpBar = Object.Instantiate(hpBar);
        hpBar.Setup(maxHealth);

        // The agent reads the per-frame speed through GetExpectedSpeed and calls
        // OnCollisionAgentMove after moving the unit, which keeps the HP bar following it.
        collisionAgent = new CollisionAgent(GetComponent<SphereCollider>(), transform, mass, GetExpectedSpeed, OnCollisionAgentMove);

        baseSpeed = speed;

        transferBlastPool = new ObjectPool<AnimatedEffect>("TransferBlast");

        if (transformAnimations)
        {
            transformAnimations.OnFirstTimeLoadForPlay();
        }
    }

    protected void LoadActionText()
    {
        PrimaryAction.killText = primaryActionString;
        PrimaryAction.killTextColor = actionTextColor;
        SecondaryAction.killText = secondaryActionString;
        SecondaryAction.killTextColor = actionTextColor;
        PrimaryCombo.killText = primaryComboString;
        PrimaryCombo.killTextColor = actionTextColor;
        SecondaryCombo.killText = secondaryComboString;
        SecondaryCombo.killTextColor = actionTextColor;
    }

    /// <summary>
    /// Resets per-life state so the same object can be loaded again after UnloadForPlay: flags,
    /// health, fall state and velocity. Completing the timers puts them in their done state, so no
    /// stun recovery or parry window carries over.
    /// </summary>
    protected override void OnLoadForPlay()
    {
        base.OnLoadForPlay();
        
        disabled = false;
        aggroed = false;
        dead = false;

        stunRecoveryTimer.Complete();
        if (parryDuration > 0f)
        {
            parryTimer.Complete();
        }

        CollisionManager.instance.RegisterAgent(collisionAgent);

        health = maxHealth;
        hpBar.gameObject.SetActive(true);
        hpBar.UpdateVisual(health);

        falling = false;
        fallSpeed = 0f;
        horizontalFallSpeed = 0f;
        horizontalFallDirection = Vector3.zero;
        horizontalFallDistanceTraveled = 0f;

        collisionAgent.disabled = false;
        collisionAgent.ClearVelocity();

        pivotManagerRotation = Quaternion.identity;

        // The player moves at twice baseSpeed, e.g. 3 becomes 6; assigning from baseSpeed rather
        // than multiplying keeps repeated loads from compounding.
        if (isPlayer)
        {
            speed = baseSpeed * 2f;
            CurrentInput = PlayerInput.instance;
            Main.player = this;
            playerTransferCharge = 0;
            PlayerTransferBar.instance.UpdateVisual(playerTransferCharge);
            PlayerRing.instance.transform.position = transform.position;
            if (materials != null)
            {
                materials.SetPlayerMaterial();
            }
        }
        else
        {
            speed = baseSpeed;
            CurrentInput = defaultInput;
            Main.allEnemies.Add(this);
            if (materials != null)
            {
                materials.SetAIMaterial(GetAIDifficulty());
            }
        }
        if (animations != null)
        {
            animations.SetWalkSpeed(speed);
            animations.SetAnimationTime("ParrySpeed", parryAnimationTime);
            animations.SetAnimationTime("GetParriedSpeed", getParriedAnimationTime);
        }
        if (transformAnimations)
        {
            transformAnimations.OnLoadForPlay();
        }
        if (pivotManager != null)
        {
            pivotManager.SetPivotsEnabled(true);
        }
    }

    /// <summary>
    /// Releases any parry splat, recycles this unit and its actions, hides the HP bar and removes
    /// an AI unit from the enemy list.
    /// </summary>
    public override void UnloadForPlay()
    {
        base.UnloadForPlay();

        CollisionManager.instance.UnregisterAgent(collisionAgent);
        if (currentParry != null)
        {
            currentParry.transform.SetParent(null);
            currentParry.Recycle();
        }

        Recycle();
        PrimaryAction.Recycle();
        SecondaryAction.Recycle();
        if (PrimaryCombo != null)
        {
            PrimaryCombo.Recycle();
        }
        if (SecondaryCombo != null)
        {
            SecondaryCombo.Recycle();
        }

        // A fresh queue drops all pending interrupts so none survive into the next load.
        interrupts = new PriorityQueue<Interrupt>();
        hpBar.HideStun();
        hpBar.gameObject.SetActive(false);

        if (isPlayer == false)
        {
            Main.allEnemies.Remove(this);
        }
    }
    public bool dead = false;
    /// <summary>
    /// Delay between Die and UnloadForPlay, ticked in Update while dead.
    /// </summary>
    private Timer deathTimer = new Timer(3f);

    private void ProcessInputs()
    {
        // Transfer is offered only to a fully charged player with a highlighted unit other than
        // itself: pressing Space enters transfer mode, and releasing it in that mode starts the
        // transfer.
        if (isPlayer && CanTransfer() && PlayerTransferTarget.instance.currentHighlight != this && PlayerTransferTarget.instance.currentHighlight != null)
        {
            if (Main.transferMode == false && Input.GetKeyDown(KeyCode.Space))
            {
                Main.instance.SwitchToTransferMode();
            }
            if (Main.transferMode == true && Input.GetKeyUp(KeyCode.Space))
            {
                StartTransfer(PlayerTransferTarget.instance.currentHighlight);
            }
        }

        // New actions start only when none is running. Primary wins if both inputs are held; if
        // the opposite action finished inside the combo window, its combo starts instead.
        if (CurrentAction == null)
        {
            if (GetPrimaryInput() == true && PrimaryAction.Ready())
            {
                if (lastAction == SecondaryAction)
                {
                    ActivatePrimaryCombo();
                }
                else
                {
                    ActivatePrimaryAction();
                }
            }
            else if (GetSecondaryInput() == true && SecondaryAction.Ready())
            {
                if (lastAction == PrimaryAction)
                {
                    ActivateSecondaryCombo();
                }
                else
                {
                    ActivateSecondaryAction();
                }
            }
            else
            {
                // With no action started, the unit walks; movement goes straight onto the
                // transform, scaled by speed and frame time.
                Vector3 moveVector = GetControlAxes();

                transform.position += moveVector * speed * Time.deltaTime;
                if (pivotManager != null)
                {
                    if (moveVector.magnitude > 0f)
                    {
                        pivotManager.SetLegTargetDirection(moveVector);
                    }
                }
                if (animations != null)
                {
                    if (moveVector.magnitude > 0.05f)
                    {
                        animations.SetTrigger("Walk", true);
                        animations.SetTrigger("Walk", false);
                    }
                    else
                    {
                        animations.SetTrigger("Idle", true);
                        animations.SetTrigger("Idle", false);
                    }
                }
            }
        }

        if (isPlayer && Main.ingame)
        {
            DebugSquare.UpdateValue("MousePressed", Input.GetMouseButton(0));
            DebugSquare.UpdateValue("PrimaryInput", GetPrimaryInput());
        }
    }

    /// <summary>
    /// Ticks the combo window, feeds each action its held input, queues combos and settles a
    /// finished current action.
    /// </summary>
    private void UpdateActions()
    {
        if (lastActionTimer.done == false)
        {
            lastActionTimer.TimerUpdate(1f);
            if (lastActionTimer.done)
            {
                lastAction = null;
            }
        }

        if (PrimaryAction != null)
        {
            PrimaryAction.Update(GetPrimaryInput());
        }
        if (SecondaryAction != null)
        {
            SecondaryAction.Update(GetSecondaryInput());
        }
        if (PrimaryCombo != null)
        {
            PrimaryCombo.Update(GetPrimaryInput());
        }
        if (SecondaryCombo != null)
        {
            SecondaryCombo.Update(GetSecondaryInput());
        }

        // Pressing the opposite input during a base action queues a combo to fire when it
        // finishes, if that combo is enabled.
        if (CurrentAction == PrimaryAction)
        {
            if (GetSecondaryInput() && useSecondaryCombo)
            {
                secondaryCombo = true;
            }
        }
        if (CurrentAction == SecondaryAction)
        {
            if (GetPrimaryInput() && usePrimaryCombo)
            {
                primaryCombo = true;
            }
        }

        if (CurrentAction != null)
        {
            if (CurrentAction.Done() == true)
            {
                if (CurrentAction == PrimaryAction)
                {
                    // A queued combo fires only if the action ended without being canceled and the
                    // opposite base action is ready; the early return keeps CurrentAction on the
                    // new combo instead of clearing it.
                    if (secondaryCombo && CurrentAction.WasCanceled() == false)
                    {
                        secondaryCombo = false;
                        if (SecondaryAction.Ready())
                        {
                            ActivateSecondaryCombo();
                            return;
                        }
                    }
                }
                if (CurrentAction == SecondaryAction)
                {
                    if (primaryCombo && CurrentAction.WasCanceled() == false)
                    {
                        primaryCombo = false;
                        if (PrimaryAction.Ready())
                        {
                            ActivatePrimaryCombo();
                            return;
                        }
                    }
                }
                // When a combo finishes, Cancel is called on its base action.
                if (CurrentAction == PrimaryCombo)
                {
                    PrimaryAction.Cancel();
                }
                if (CurrentAction == SecondaryCombo)
                {
                    SecondaryAction.Cancel();
                }
                // Only an action that ended normally becomes lastAction and opens the combo
                // window; a canceled one does not.
                if (CurrentAction.WasCanceled() == false)
                {
                    lastAction = CurrentAction;
                    lastActionTimer.Activate();
                }
                CurrentAction = null;
            }
        }
    }

    private void UpdateActionVisuals()
    {
        if (isPlayer == true)
        {
            // Treats the channel ratio as the remaining fraction, so this is elapsed channel time.
            // Example: max 1, ratio 0.5 gives 0.5; the reticle size is then sqrt((0.5 - 0.125) /
            // (1 - 0.125)), about 0.65.
            float chargeTime = (1f - PrimaryAction.GetTimeRatio(ActionStage.Type.Channel)) * PrimaryAction.GetMaxTime(ActionStage.Type.Channel);
            if (PrimaryAction.Charging() && chargeTime > primaryChargeVisualCutoff)
            {
                Main.mouseTarget.gameObject.SetActive(true);
                Main.mouseTarget.transform.position = Input.mousePosition;
                Main.mouseTarget.SetSize(Mathf.Sqrt((chargeTime - primaryChargeVisualCutoff) / (PrimaryAction.GetMaxTime(ActionStage.Type.Channel) - primaryChargeVisualCutoff)));
            }
            else if (CanCombo())
            {
                Main.mouseTarget.gameObject.SetActive(true);
                Main.mouseTarget.transform.position = Input.mousePosition;
                Main.mouseTarget.SetCombo();
            }
            else
            {
                Main.mouseTarget.gameObject.SetActive(false);
            }

            // Cooldown ratios drive the two ability icon fills.
            Main.instance.leftAbilityIcon.UpdateFill(PrimaryAction.GetTimeRatio(ActionStage.Type.Cooldown));
            Main.instance.rightAbilityIcon.UpdateFill(SecondaryAction.GetTimeRatio(ActionStage.Type.Cooldown));
        }
    }

    public bool CanCombo()
    {
        return CanPrimaryCombo() || CanSecondaryCombo();
    }

    /// <summary>
    /// Primary combo is available when primary is ready and enabled, and either secondary is in its
    /// Execute or Hold stage or secondary finished inside the combo window.
    /// </summary>
    public bool CanPrimaryCombo()
    {
        return ((PrimaryAction.Ready() && usePrimaryCombo) && ((CurrentAction == SecondaryAction && (SecondaryAction.CheckStageType(ActionStage.Type.Execute) || SecondaryAction.CheckStageType(ActionStage.Type.Hold))) || lastAction == SecondaryAction));
    }

    /// <summary>
    /// Mirror of CanPrimaryCombo with the two actions swapped.
    /// </summary>
    public bool CanSecondaryCombo()
    {
        return ((SecondaryAction.Ready() && useSecondaryCombo) && ((CurrentAction == PrimaryAction && (PrimaryAction.CheckStageType(ActionStage.Type.Execute) || PrimaryAction.CheckStageType(ActionStage.Type.Hold))) || lastAction == PrimaryAction));
    }

    /// <summary>
    /// Dead units ignore interrupts. Any running action is canceled; the animation switches only
    /// when the new interrupt is what Peek returns, so one ranked behind an active interrupt waits
    /// without changing the animation.
    /// </summary>
    public void AddInterrupt(Interrupt newInterrupt, float priority)
    {
        if (dead == true)
        {
            return;
        }

        if (CurrentAction != null)
        {
            CurrentAction.Cancel();
            CurrentAction = null;
        }

        interrupts.Add(newInterrupt, priority);

        if (newInterrupt == interrupts.Peek() && animations != null)
        {
            animations.SwitchTo("Base Layer." + newInterrupt.animationName, true);
            animations.SwitchTo("Base Layer." + newInterrupt.animationName, false);
        }
    }

    /// <summary>
    /// Ticks interrupts and removes those whose Update returns false; the callback then switches to
    /// Idle if none remain, or to the head's animation if it differs from the one at the start of
    /// this call. A stun that ends here starts stun recovery, whose end hides the stun display.
    /// </summary>
    private void UpdateInterrupts()
    {
        bool stunnedPre = Stunned();
        if (interrupts.Count > 0)
        {
            string currentAnim = interrupts.Peek().animationName;
            interrupts.Remove(a=>a.Update() == false, a=> 
            {
                if (interrupts.Count == 0)
                {
                    if (animations != null)
                    {
                        animations.SwitchTo("Base Layer.Idle", true);
                        animations.SwitchTo("Base Layer.Idle", false);
                    }
                }
                else
                {
                    if (interrupts.Peek().animationName != currentAnim)
                    {
                        if (animations != null)
                        {
                            animations.SwitchTo(interrupts.Peek().animationName, true);
                            animations.SwitchTo(interrupts.Peek().animationName, false);
                        }
                    }
                }
            });
        }
        if (stunnedPre && Stunned() == false)
        {
            stunRecoveryTimer.Activate();
            hpBar.ShowStunRecovery();
        }
        if (stunRecoveryTimer.done == false)
        {
            stunRecoveryTimer.TimerUpdate(1f);
            if (stunRecoveryTimer.done)
            {
                hpBar.HideStun();
            }
        }
    }

    /// <summary>
    /// Closes the parry window and releases the splat once parryTimer finishes.
    /// </summary>
    private void UpdateParry()
    {
        if (parryTimer.done == false)
        {
            parryTimer.TimerUpdate(1f);
            if (parryTimer.done)
            {
                StopParrying();
            }
        }
    }

    private void UpdateInvulnerability()
    {
        if (invulnerabilityTime > 0f)
        {
            invulnerabilityTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// A ray from one unit above the position that finds no terrain within 10 units below starts a
    /// fall. Falling disables collision, cancels the action and, for the player, disables all
    /// enemies.
    /// </summary>
    private void CheckForFall()
    {
        if (falling || canFall == false)
        {
            return;
        }

        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, 10f, LayerLibrary.terrainLayer) == false)
        {
            falling = true;
            collisionAgent.disabled = true;
            if (CurrentAction != null)
            {
                CurrentAction.Cancel();
                CurrentAction = null;
            }
            if (isPlayer)
            {
                Main.instance.DisableAllEnemies();
            }

            // Drift points away from each terrain object the collider-sized sphere cast still
            // touches, so a unit at a ledge slides off it; with no hits the direction stays zero
            // and the unit drops straight down.
            RaycastHit[] raycastHits = Physics.SphereCastAll(transform.position + Vector3.up, collisionAgent.GetColliderRadius(), Vector3.down, 10f, LayerLibrary.terrainLayer);
            horizontalFallDirection = Vector3.zero;
            for (int i = 0; i < raycastHits.Length; i++)
            {
                horizontalFallDirection += transform.position - raycastHits[i].transform.position;
            }
            horizontalFallDirection.y = 0f;
            horizontalFallDirection.Normalize();

            horizontalFallSpeed = 2f;
        }
    }

    /// <summary>
    /// Vertical speed grows by fallAcceleration per second, e.g. 2.5 after 0.1 s. Drift starts at 2
    /// and accelerates at twice that rate until the unit has drifted one collider radius, then
    /// slows at half the rate down to zero.
    /// </summary>
    private void UpdateFall()
    {
        fallSpeed += fallAcceleration * Time.deltaTime;
        transform.position += Vector3.down * fallSpeed * Time.deltaTime;

        if (horizontalFallDirection.magnitude > 0f)
        {
            if (horizontalFallDistanceTraveled <= collisionAgent.GetColliderRadius())
            {
                horizontalFallSpeed += fallAcceleration * Time.deltaTime * 2f;
            }
            else
            {
                horizontalFallSpeed = Mathf.Max(0f, horizontalFallSpeed - fallAcceleration * Time.deltaTime / 2f);
            }
            horizontalFallDistanceTraveled += horizontalFallSpeed * Time.deltaTime;
            transform.position += horizontalFallDirection * horizontalFallSpeed * Time.deltaTime;
        }

        // Below y = -3 the unit records a fixed cause of death and unloads without going through
        // Die.
        if (transform.position.y < -3f)
        {
            causeOfDeathCaster = "You didn't";
            causeOfDeathAction = "fall far from the tree.";
            causeOfDeathCasterColor = new Color(1f, 1f, 1f);
            causeOfDeathActionColor = new Color(1f, 1f, 1f);
            UnloadForPlay();
        }
    }

    /// <summary>
    /// Order matters: early exits first, then the fall check so a falling unit skips input, actions
    /// and interrupts, then input before actions so a newly started action is updated in the same
    /// frame.
    /// </summary>
    private void Update()
    {
        if (LoadedForPlay == false || disabled)
        {
            return;
        }

        if (dead == true)
        {
            deathTimer.TimerUpdate(1f);
            if (deathTimer.done == true)
            {
                UnloadForPlay();
            }
            return;
        }

        // AI units stay idle until the player first comes within aggroRadius; within a life, aggro
        // is never cleared.
        if (isPlayer == false)
        {
            if (aggroed == false)
            {
                if (Vector3.Distance(GetPosition(), Main.player.GetPosition()) < aggroRadius)
                {
                    aggroed = true;
                }
                else
                {
                    return;
                }
            }
        }

        CheckForFall();

        if (falling)
        {
            UpdateFall();
            return;
        }

        ProcessInputs();
        UpdateActions();
        UpdateActionVisuals();

        if (pivotManager != null && Interrupted() == false)
        {
            // Aggroed AI aims at the player's flattened position, others at their input's target;
            // while an action runs the pivots hold actionFacing instead.
            Vector3 actionTarget = isPlayer || (aggroed == false) ? CurrentInput.GetActionTarget() : Main.player.GetPosition();
            Vector3 pivotManagerDirection = CurrentAction == null ? (actionTarget - GetPosition()).normalized : actionFacing;
            pivotManager.SetTargetDirection(pivotManagerRotation * pivotManagerDirection);
        }

        UpdateInterrupts();
        if (parryDuration > 0f)
        {
            UpdateParry();
        }
        UpdateInvulnerability();
    }

    /// <summary>
    /// Collision agent callback; keeps the HP bar on the unit after the agent moves it.
    /// </summary>
    public void OnCollisionAgentMove()
    {
        hpBar.Follow(transform);
    }

    /// <summary>
    /// Keeps the longer of the current and new invulnerability, so a short grant never cuts a
    /// longer one.
    /// </summary>
    public void AddInvulnerability(float amount)
    {
        invulnerabilityTime = Mathf.Max(amount, invulnerabilityTime);
    }

    /// <summary>
    /// Example: charge 3 plus 2 caps at 4.
    /// </summary>
    public void AddPlayerTransferCharge(int amount)
    {
        playerTransferCharge = Mathf.Min(playerMaxTransferCharge, playerTransferCharge + amount);
        PlayerTransferBar.instance.UpdateVisual(playerTransferCharge);
    }

    public bool CanTransfer()
    {
        return playerTransferCharge == playerMaxTransferCharge;
    }

    /// <summary>
    /// Cancels all four actions, then recycles the two base actions, so the body taking control
    /// starts with fresh abilities.
    /// </summary>
    public void ResetAllAbilities()
    {
        PrimaryAction.Cancel();
        SecondaryAction.Cancel();
        if (PrimaryCombo != null)
        {
            PrimaryCombo.Cancel();
        }
        if (SecondaryCombo != null)
        {
            SecondaryCombo.Cancel();
        }
        PrimaryAction.Recycle();
        SecondaryAction.Recycle();
    }

    /// <summary>
    /// Restores normal time, hands off to PlayerRing, empties the charge and gives this unit a very
    /// long invulnerability, which FinishTransfer clears.
    /// </summary>
    private void StartTransfer(Unit newPlayer)
    {
        Main.instance.SwitchTimeBackToNormal();
        PlayerRing.instance.StartTransfer(newPlayer);
        PlayerTransferBar.instance.UpdateVisual(0);
        playerTransferCharge = 0;
        AddInvulnerability(1000f);
    }

    /// <summary>
    /// Runs on the unit taking control. Main.player still names the previous player here, which
    /// gets this unit's AI difficulty, becomes AI and loses its invulnerability before
    /// SwitchToPlayer points Main.player at this unit. The new player then heals one, resets
    /// abilities, and knocks each other unit in the transfer area away at speed 12 with zero
    /// damage, spawning a blast at its own position for each.
    /// </summary>
    public void FinishTransfer()
    {
        Main.player.SetAI(GetAIDifficulty());
        Main.player.SwitchToAI(GetAIDifficulty());
        Main.player.invulnerabilityTime = 0f;
        SwitchToPlayer();
        playerTransferCharge = 0;
        Heal(1);
        ResetAllAbilities();
        foreach (Unit affected in transferSearchArea.GetTargets(GetPosition(), Vector3.zero, 1f))
        {
            if (affected != this)
            {
                affected.Damage(0, null, this, null, (affected.GetPosition() - GetPosition()).normalized * 12f);
                transferBlastPool.Give().transform.position = GetPosition();
            }
        }
    }

    /// <summary>
    /// Health can exceed maxHealth by one: with max 3 and health 3, Heal(1) gives 4, and another
    /// Heal(1) stays at 4.
    /// </summary>
    public void Heal(int healing)
    {
        health = Mathf.Min(health + healing, maxHealth + 1);
        hpBar.UpdateVisual(health);
    }

    /// <summary>
    /// Ignored while invulnerable, dead, or while the player is in transfer mode.
    /// </summary>
    public void Damage(int damage, Action castingAction, Unit caster, IParryable parryable, Vector3 velocity, bool squish = false)
    {
        if (invulnerabilityTime > 0f || dead || isPlayer == true && Main.transferMode == true)
        {
            return;
        }
        // Parry succeeds when this unit's parry window is open and the incoming parry direction
        // opposes actionFacing (negative dot product): the hit is negated, this unit plays a parry
        // interrupt and the attacker is parried.
        if (parryDuration > 0f)
        {
            if (parryTimer.done == false)
            {
                if (parryable != null)
                {
                    if (Vector3.Dot(actionFacing, parryable.GetParryDirection()) < 0f)
                    {
                        StopParrying();
                        AddInterrupt(new Interrupt("Parry", parryAnimationTime), Interrupt.parryPriority);
                        PrimaryAction.Recycle();
                        parryable.GetParried(actionFacing);
                        return;
                    }
                }
            }
        }

        // Knockback applies even when damage is zero, as used by the transfer blast.
        collisionAgent.AddVelocity(velocity);
        if (invulnerabilityTime <= 0f)
        {
            if (caster != null)
            {
                if (caster.isPlayer)
                {
                    // Player charge counts only the health the target actually had: a unit at 1
                    // health hit for 3 gives 1.
                    caster.AddPlayerTransferCharge(Mathf.Min(health, damage));
                }
            }
            if (isPlayer)
            {
                Main.instance.ShortenLevelTime(2 * damage);
            }

            health -= damage;
            hpBar.UpdateVisual(health);
        }

        // A hit stuns only when the unit is not already stunned and stun recovery has finished.
        if (Stunned() == false)
        {
            if (stunRecoveryTimer.done)
            {
                AddStun(stunDamageDuration);
            }
        }

        if (squish && transformAnimations)
        {
            transformAnimations.StartSquish();
        }

        // Without a caster the death cause gets an empty name, a null action text and black
        // colors; with one, castingAction supplies the action text.
        if (health <= 0)
        {
            causeOfDeathCaster = caster == null ? "" : caster.killName;
            causeOfDeathCasterColor = caster == null ? new Color(0f, 0f, 0f) : caster.killNameColor;
            causeOfDeathAction = caster == null ? null : castingAction.killText;
            causeOfDeathActionColor = caster == null ? new Color(0f, 0f, 0f) : castingAction.killTextColor;
            Die();
        }
    }

    /// <summary>
    /// Marks the unit dead and starts deathTimer, after which Update only counts down to unload.
    /// The body is turned to the pivot's current rotation so the corpse keeps its last facing.
    /// </summary>
    public virtual void Die()
    {
        dead = true;
        deathTimer.Activate();
        if (animations != null)
        {
            animations.SwitchTo("Death", true);
            animations.SwitchTo("Death", false);
        }

        if (pivotManager != null)
        {
            SetRotation(pivotManager.GetRotation());
            pivotManager.SetLegTargetDirection(pivotManager.GetRotation() * Vector3.forward);
        }
    }

    public bool Interrupted()
    {
        return interrupts.Count > 0;
    }

    /// <summary>
    /// These getters report no input while interrupted, which blocks new actions, movement and
    /// combo queuing.
    /// </summary>
    private bool GetPrimaryInput()
    {
        if (Interrupted())
        {
            return false;
        }
        return CurrentInput.GetPrimaryInput();
    }

    private bool GetSecondaryInput()
    {
        if (Interrupted())
        {
            return false;
        }
        return CurrentInput.GetSecondaryInput();
    }

    private Vector3 GetControlAxes()
    {
        if (Interrupted())
        {
            return Vector3.zero;
        }
        return CurrentInput.GetControlAxes();
    }

    /// <summary>
    /// Faces the action target and, for units with a parry duration, opens a parry window with
    /// every primary action.
    /// </summary>
    protected virtual void ActivatePrimaryAction()
    {
        CurrentAction = PrimaryAction;
        actionFacing = (CurrentInput.GetActionTarget() - transform.position).normalized;
        SetRotation(Quaternion.LookRotation(actionFacing, Vector3.up));
        if (pivotManager != null)
        {
            pivotManager.SetLegTargetDirection(actionFacing);
        }
        if (parryDuration > 0f)
        {
            StartParrying();
        }
    }

    protected virtual void ActivateSecondaryAction()
    {
        CurrentAction = SecondaryAction;
        actionFacing = (CurrentInput.GetActionTarget() - transform.position).normalized;
        if (pivotManager != null)
        {
            pivotManager.SetLegTargetDirection(actionFacing);
        }
        SetRotation(Quaternion.LookRotation(actionFacing, Vector3.up));
    }

    public void SetRotation(Quaternion newRotation)
    {
        if (pivotManager != null)
        {
            pivotManager.SavePivotRotations();
        }
        transform.rotation = newRotation;
        if (pivotManager != null)
        {
            pivotManager.RestorePivotRotations();
        }
    }

    /// <summary>
    /// Combos only switch CurrentAction here; subclasses may override to add facing or effects.
    /// </summary>
    protected virtual void ActivatePrimaryCombo()
    {
        CurrentAction = PrimaryCombo;
    }

    protected virtual void ActivateSecondaryCombo()
    {
        CurrentAction = SecondaryCombo;
    }

    /// <summary>
    /// Doubles the current speed; SwitchToAI halves it, so a swap there and back restores the same
    /// speed.
    /// </summary>
    public void SwitchToPlayer()
    {
        isPlayer = true;
        CurrentInput = PlayerInput.instance;
        Main.allEnemies.Remove(this);
        Main.player = this;
        speed *= 2f;
        if (materials != null)
        {
            materials.SetPlayerMaterial();
        }
    }

    /// <summary>
    /// With the default -1, that value is passed on to SetAIMaterial.
    /// </summary>
    public void SwitchToAI(int difficulty = -1)
    {
        isPlayer = false;
        CurrentInput = defaultInput;
        Main.allEnemies.Add(this);
        speed /= 2f;
        if (materials != null)
        {
            materials.SetAIMaterial(difficulty);
        }
    }

    /// <summary>
    /// Stunned recognizes stuns by the "Stun" animation name, so that name ties the two together.
    /// </summary>
    public void AddStun(float stunDuration = stunDamageDuration)
    {
        hpBar.ShowStun();
        AddInterrupt(new Interrupt("Stun", stunDuration), Interrupt.stunPriority);
    }

    /// <summary>
    /// The pooled splat is parented to the unit so it moves with it, and is placed with scale
    /// argument 1.25 facing actionFacing.
    /// </summary>
    public void StartParrying()
    {
        parryTimer.Activate();
        currentParry = parrySplatPool.Give();
        currentParry.transform.SetParent(transform);
        currentParry.Place(transform.position, Quaternion.LookRotation(actionFacing, Vector3.up), 1.25f);
        animations.SetTrigger("Primary", true);
    }

    /// <summary>
    /// Detaching before recycling keeps the pooled splat from staying parented to this unit.
    /// </summary>
    private void StopParrying()
    {
        parryTimer.Complete();
        currentParry.transform.SetParent(null);
        currentParry.Recycle();
        currentParry = null;
    }

    public Vector3 GetParryDirection()
    {
        return actionFacing;
    }

    /// <summary>
    /// Called on the attacker when its hit is parried: Parry is called on whichever base action is
    /// in its Execute stage, CurrentAction is dropped, a get-parried interrupt plays and the unit
    /// is pushed along direction at speed 12.
    /// </summary>
    public void GetParried(Vector3 direction)
    {
        if (PrimaryAction.CheckStageType(ActionStage.Type.Execute))
        {
            PrimaryAction.Parry();
        }
        else if (SecondaryAction.CheckStageType(ActionStage.Type.Execute))
        {
            SecondaryAction.Parry();
        }
        CurrentAction = null;
        AddInterrupt(new Interrupt("GetParried", getParriedAnimationTime), Interrupt.getParriedPriority);
        collisionAgent.AddVelocity(direction * 12f);
    }

    public bool Stunned()
    {
        return interrupts.Contains(a => a.animationName == "Stun");
    }

    /// <summary>
    /// Per-frame distance at current speed, read by the collision agent.
    /// </summary>
    public float GetExpectedSpeed()
    {
        return speed * Time.deltaTime;
    }

    public CollisionAgent GetCollisionAgent()
    {
        return collisionAgent;
    }

    public float GetReactionTime()
    {
        return 0f;
    }

    /// <summary>
    /// Hovering a loaded unit points the AI tracker at it, if a tracker exists.
    /// </summary>
    private void OnMouseEnter()
    {
        if (LoadedForPlay)
        {
            if (AITracker.instance != null)
            {
                AITracker.instance.SetTarget(this);
            }
        }
    }

    /// <summary>
    /// Flattened to y = 0, so aggro distance and aim ignore height.
    /// </summary>
    public Vector3 GetPosition()
    {
        return new Vector3(transform.position.x, 0f, transform.position.z);
    }

    public InputSource GetAI()
    {
        return CurrentInput;
    }

    /// <summary>
    /// Predicts displacement over timeHorizon from the current input at full speed plus the
    /// collision agent's own expected drift.
    /// </summary>
    public Vector3 GetExpectedTravel(float timeHorizon)
    {
        Vector3 travel = CurrentInput.GetControlAxes() * speed * timeHorizon;
        travel += GetCollisionAgent().ExpectedTravel(timeHorizon);
        return travel;
    }

    /// <summary>
    /// Base units report difficulty 0, zero danger times and no parry ability; subclasses override
    /// these for AI info.
    /// </summary>
    public virtual int GetAIDifficulty()
    {
        return 0;
    }

    public virtual void SetAI(int difficulty)
    {

    }

    public virtual float TimeToDanger()
    {
        return 0f;
    }

    public virtual float AdvancedTimeToDanger()
    {
        return 0f;
    }

    public virtual bool CanParry()
    {
        return false;
    }

    public virtual bool CanBeParried()
    {
        return false;
    }

    /// <summary>
    /// True when primary is not in cooldown and no interrupt is active.
    /// </summary>
    public virtual bool CanAttack()
    {
        return PrimaryAction.CheckStageType(ActionStage.Type.Cooldown) == false && Interrupted() == false;
    }
}
