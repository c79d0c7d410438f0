/*
 * Defines the Pear unit: it assembles a two-part charged strike, a missile shot with a backward
 * hop, a turning back-sweep and an invulnerable leap attack, then maps level options to player or
 * AI control. OnFirstTimeLoadForPlay builds every Action once from components. OnLoadForPlay
 * creates the AI input from AIType and sets animation speeds from the same timing fields. The
 * Activate overrides choose direction and offset for each action. The danger-timing methods read
 * the current stage of the primary action and the secondary combo for AI opponents.
 */
using System;

using UnityEngine;

public class Pear : Unit, ILevelLayerOptions
{
    //Primary Action
    float primaryChannelTime = 0.5f;
    float primaryExecuteTime = 0.2f;
    private static float primaryTravelTime = 0.08866667f;
    private static float primaryTravelSpeed = 10.5f;

    /// <summary>
    /// Static initializers run in textual order, so this must follow its two inputs: 0.08866667 ×
    /// 10.5 ≈ 0.931 units.
    /// </summary>
    public static float primaryTravelDistance = primaryTravelTime * primaryTravelSpeed;

    //Attacking
    private static float attackWidth = 1.66f;
    private static float attackLength = 2f;

    //Secondary Action
    float secondaryMoveTime = 0.15f;
    float secondaryDelay = 0.25f;
    public static float secondaryMoveDistance = 2.5f;

    //Primary Combo
    float primaryComboMoveTime = 0.33f;
    float primaryComboReadyTime = 0.25f;
    float primaryComboSweepTime = 0.2f;
    public static float primaryComboMoveDistance = 3.125f;

    //Secondary Combo
    float secondaryComboPrepareTime = 0.2f;
    float secondaryComboJumpTime = 0.33f;
    float secondaryComboExecuteTime = 0.2f;
    public static float secondaryComboJumpDistance = 4f;

    //AI
    PearAI.Type AIType;

    //Boilerplate
    protected override void OnFirstTimeLoadForPlay()
    {
        base.OnFirstTimeLoadForPlay();
        //Primary Action
        ActionComponent travel = new MoveComponent(transform, primaryTravelSpeed, primaryTravelTime, parryDuration, true, true);

        //Attacking
        SearchChannelComponent attackChannel = new SearchChannelComponent(this, new ObjectPool<Splat>("RectangularAttackSplatDark", 5), new RectangularSearchArea(attackWidth, attackLength), 0.2f);
        // Each hold wraps its own channel. The first chain deals 1 damage with the dark splat, and
        // the second chain deals 2 damage.
        SearchHoldComponent attackHold = new SearchHoldComponent(attackChannel);
        SearchExecuteComponent attackExecute = new SearchExecuteComponent(attackHold, new ActionEffect[]{new DamageEffect(0f, 1, true)}, null, true, true, SearchExecuteComponent.Type.Regular);

        SearchChannelComponent attackChannel2 = new SearchChannelComponent(this, new ObjectPool<Splat>("RectangularAttackSplat", 5), new RectangularSearchArea(attackWidth, attackLength));
        SearchHoldComponent attackHold2 = new SearchHoldComponent(attackChannel2);
        // The second execute also receives attackExecute in an array, which links the two strikes
        // of the primary action.
        ActionComponent attackExecute2 = new SearchExecuteComponent(attackHold2, new ActionEffect[]{new DamageEffect(0f, 2, true)}, new SearchExecuteComponent[]{attackExecute}, true, true, SearchExecuteComponent.Type.Regular);

        AnimationTriggerComponent chargeAnimation = new AnimationTriggerComponent(this, "Channel", true, -1);
        AnimationTriggerComponent slideStart = new AnimationTriggerComponent(this, "Walk", false, -1);
        AnimationTriggerComponent slideStop = new AnimationTriggerComponent(this, "Idle", false, primaryTravelTime);
        AnimationTriggerComponent pearPrimaryAttackAnimation = new AnimationTriggerComponent(this, "Attack", true, -1);

        // The 0.5 s channel is split into two 0.25 s stages that start the two searches in turn. A
        // single 0.25 s hold keeps both, and two 0.1 s execute stages fire them one after the
        // other before a 0.66 s cooldown.
        PrimaryAction = new Action(this, new ActionStage[]{
            new ActionStage(ActionStage.Type.Channel, primaryChannelTime / 2f, travel, attackChannel, chargeAnimation, slideStart, slideStop),
            new ActionStage(ActionStage.Type.Channel, primaryChannelTime / 2f, attackChannel2),
            new ActionStage(ActionStage.Type.Hold, 0.25f, attackHold, attackHold2),
            new ActionStage(ActionStage.Type.Execute, primaryExecuteTime / 2f, attackExecute, pearPrimaryAttackAnimation),
            new ActionStage(ActionStage.Type.Execute, primaryExecuteTime / 2f, attackExecute2),
            new ActionStage(ActionStage.Type.Cooldown, 0.66f),
        });

        //Secondary Action
        MissileComponent[] missileComponents = new MissileComponent[]{
            new DelayedExplosionMissileComponent(new ObjectPool<AnimatedEffect>("PearSecondaryMissileImpact", 5), 0, 17, 0.05f, new CircularSearchArea(1.5f))
        };
        AnimationTriggerComponent pearAttackAnimation = new AnimationTriggerComponent(this, "Missile", false, -1);
        ActionComponent pearFireMissile = new LaunchMissileComponent(this, new ObjectPool<Missile>("PearSecondaryMissile", 5), missileComponents, 10, 8);
        // The negative speed moves Pear back by 2.5 / 0.15 ≈ 16.67 for 0.15 s, that is 2.5 units,
        // as the missile launches after the 0.25 s delay stage.
        ActionComponent pearPullback = new MoveComponent(transform, -(secondaryMoveDistance / secondaryMoveTime), secondaryMoveTime, 0f, true, false);
        SecondaryAction = new Action(this, new ActionStage[]{
            new ActionStage(ActionStage.Type.Execute, secondaryDelay, pearAttackAnimation),
            new ActionStage(ActionStage.Type.Execute, secondaryMoveTime, pearFireMissile, pearPullback),
            new ActionStage(ActionStage.Type.Cooldown, 4f)
        });

        //Primary Combo
        ActionComponent pearDodgeback = new MoveComponent(transform, primaryComboMoveDistance / primaryComboMoveTime, primaryComboMoveTime, 0f, false, true);
        // Start and stop animation triggers share one stage; the sweep is built directly on Pear
        // with a 180-degree sector of radius 3.
        AnimationTriggerComponent pearComboAnimationStart = new AnimationTriggerComponent(this, "BackAttack", true, -1);
        AnimationTriggerComponent pearComboAnimationStop = new AnimationTriggerComponent(this, "BackAttack", false, -1);
        // This Fixed execute only prepares the sweep area; pearSweep chains from it and applies
        // push 25 with damage 1.
        SearchExecuteComponent pearSweepReady = new SearchExecuteComponent(this, new ObjectPool<Splat>("PearSweepSplat", 5), 
                                                                           new SectorSearchArea(3f, Mathf.Deg2Rad * 180f), null, null, 1f, true, false, false, SearchExecuteComponent.Type.Fixed);
        SearchExecuteComponent pearSweep = new SearchExecuteComponent(pearSweepReady, new ActionEffect[]{new DamageEffect(25f, 1, false)}, null, true, true, SearchExecuteComponent.Type.Regular);
        SetFacingDirectionComponent twistAround = new SetFacingDirectionComponent(this, 180, false);
        SetFacingDirectionComponent twistBack = new SetFacingDirectionComponent(this, 180, true);
        // The dodge covers 3.125 / 0.33 ≈ 9.47 units per second. twistAround turns Pear 180
        // degrees for the sweep, and twistBack turns it around again on the last stage.
        PrimaryCombo = new Action(this, new ActionStage[]{
            new ActionStage(ActionStage.Type.Execute, primaryComboMoveTime, pearDodgeback, pearComboAnimationStart, pearComboAnimationStop, twistAround),
            new ActionStage(ActionStage.Type.Execute, primaryComboReadyTime, pearSweepReady),
            new ActionStage(ActionStage.Type.Execute, primaryComboSweepTime, pearSweep, twistBack)
        });

        //Secondary Combo
        SearchChannelComponent pearLeapAttackChannel = new SearchChannelComponent(this, new ObjectPool<Splat>("PearLeapAttackSplat", 5), new CircularSearchArea(2f), 1f, false);
        ActionComponent pearLeapAttackExecute = new SearchExecuteComponent(pearLeapAttackChannel, new ActionEffect[]{new DamageEffect(15f, 2, true)}, null, false, true, SearchExecuteComponent.Type.Regular);
        // The jump speed is 4 / 0.33 ≈ 12.12, and invulnerability lasts exactly the jump stage.
        ActionComponent pearJumpMove = new MoveComponent(transform, secondaryComboJumpDistance / secondaryComboJumpTime, secondaryComboJumpTime, 0f, true, true);
        ActionComponent pearJumpAction = new JumpComponent(this, 3f);
        ActionComponent pearJumpInvulnerable = new AddInvulnerabilityComponent(this, secondaryComboJumpTime);
        AnimationTriggerComponent jumpAnimationStart = new AnimationTriggerComponent(this, "Jump", true, -1);
        AnimationTriggerComponent jumpAnimationStop = new AnimationTriggerComponent(this, "Jump", false, -1);
        // The trigger time is 0.19, 0.01 below the 0.2 s execute stage it runs in.
        AnimationTriggerComponent jumpAttackAnimationStart = new AnimationTriggerComponent(this, "FinishJump", true, secondaryComboExecuteTime - 0.01f);
        // The sequence runs prepare (0.2), jump while channelling the circular search (0.33), then
        // land and deal damage 2 with push 15 (0.2).
        SecondaryCombo = new Action(this, new ActionStage[]{
            new ActionStage(ActionStage.Type.Execute, secondaryComboPrepareTime, jumpAnimationStop, jumpAnimationStart),
            new ActionStage(ActionStage.Type.Execute, secondaryComboJumpTime, pearJumpMove, pearJumpAction, pearJumpInvulnerable, pearLeapAttackChannel),
            new ActionStage(ActionStage.Type.Execute, secondaryComboExecuteTime, pearLeapAttackExecute, jumpAttackAnimationStart)
        });
        usePrimaryCombo = true;
        useSecondaryCombo = true;
    }

    protected override void OnLoadForPlay()
    {
        // The AI input is rebuilt from AIType before the base load; AIType starts at the enum's
        // zero value.
        defaultInput = PearAI.CreateAI(this, AIType);
        base.OnLoadForPlay();
        animations.SetAnimationTime("ChannelSpeed", primaryChannelTime, true);
        animations.SetAnimationTime("AttackSpeed", primaryExecuteTime, true);
        animations.SetAnimationTime("MissileSpeed", secondaryDelay, false);
        // Both jump speeds use the mean of jump and prepare time, (0.33 + 0.2) / 2 = 0.265.
        animations.SetAnimationTime("JumpSpeed", (secondaryComboJumpTime + secondaryComboPrepareTime) / 2f, true);
        animations.SetAnimationTime("JumpAttackSpeed", (secondaryComboJumpTime + secondaryComboPrepareTime) / 2f, true);
        animations.SetAnimationTime("JumpSpeed", secondaryComboPrepareTime, false);
        animations.SetAnimationTime("BackRollSpeed", primaryComboMoveTime, true);
        animations.SetAnimationTime("BackRollSpeed", primaryComboMoveTime, false);
        animations.SetAnimationTime("BackReadySpeed", primaryComboReadyTime, true);
        animations.SetAnimationTime("BackAttackSpeed", primaryComboSweepTime, true);
    }

    //Apply actions to Pear
    protected override void ActivatePrimaryAction()
    {
        base.ActivatePrimaryAction();
        Vector3 dir = (CurrentInput.GetActionTarget() - new Vector3(transform.position.x, 0f, transform.position.z)).normalized;
        // The primary action is offset 2.5 units toward the target; the secondary action uses 0.9.
        PrimaryAction.Activate(dir * 2.5f, dir);
    }

    protected override void ActivatePrimaryCombo()
    {
        base.ActivatePrimaryCombo();
        // Both offset and facing are negated, so the back-sweep starts behind Pear and faces away
        // before twistAround turns it.
        PrimaryCombo.Activate(-actionFacing * .5f, -actionFacing);
    }

    protected override void ActivateSecondaryAction()
    {
        base.ActivateSecondaryAction();
        Vector3 dir = (CurrentInput.GetActionTarget() - new Vector3(transform.position.x, 0f, transform.position.z)).normalized;
        SecondaryAction.Activate(dir * .9f, dir);
    }

    protected override void ActivateSecondaryCombo()
    {
        base.ActivateSecondaryCombo();
        SecondaryCombo.Activate(actionFacing * 7.5f, actionFacing);
    }

    //ILevelLayerOptions
    public string[] GetOptions()
    {
        // Option 0 is "Player", followed by every AI enum name at one index higher.
        string[] names = Enum.GetNames(typeof(PearAI.Type));
        string[] arr = new string[names.Length + 1];
        arr[0] = "Player";
        for (int i = 0; i < names.Length; ++i)
        {
            arr[i + 1] = names[i];
        }
        return arr;
    }

    public int GetCurrentOption()
    {
        // This inverts ApplyOption, so option index equals enum value + 1 for an AI.
        return isPlayer ? 0 : ((int) AIType + 1);
    }

    public void ApplyOption(int option)
    {
        if (option == 0)
        {
            isPlayer = true;
            return;
        }

        isPlayer = false;
        // This only stores the type; defaultInput follows it at the next OnLoadForPlay, while
        // SetAI rebuilds it at once.
        AIType = (PearAI.Type) (option - 1);
    }

    public override float TimeToDanger()
    {
        if (PrimaryAction.Ready())
        {
            // No ready stage is added here, since Pear's hit follows the hold directly.
            return PrimaryAction.GetMaxTime(ActionStage.Type.Channel);
        }
        if (PrimaryAction.ReadyOrChannel() || PrimaryAction.CheckStageType(ActionStage.Type.Hold))
        {
            return PrimaryAction.GetTime(ActionStage.Type.Channel);
        }
        // Execute and Cooldown stages both reach this line, returning remaining cooldown plus a
        // full channel.
        return PrimaryAction.GetTime(ActionStage.Type.Cooldown) + PrimaryAction.GetMaxTime(ActionStage.Type.Channel);
    }

    public override float AdvancedTimeToDanger()
    {
        // While the leap combo is in an Execute stage, danger comes 0.2 s before that stage time
        // ends, clamped at 0: a time of 0.15 gives 0. Otherwise Infinity leaves TimeToDanger.
        return Mathf.Min(TimeToDanger(), SecondaryCombo.CheckStageType(ActionStage.Type.Execute) ? Mathf.Max(0, SecondaryCombo.GetTime(ActionStage.Type.Execute) - .2f) : Mathf.Infinity);
    }
    public override bool CanParry()
    {
        // Pear never parries and can never be parried.
        return false;
    }

    public override bool CanBeParried()
    {
        return false;
    }

    public override int GetAIDifficulty()
    {
        return PearAI.GetDifficulty(AIType);
    }

    public override void SetAI(int difficulty)
    {
        // Unlike ApplyOption, this replaces defaultInput immediately.
        AIType = PearAI.GetAIByDifficulty(difficulty);
        defaultInput = PearAI.CreateAI(this, AIType);
    }

}
