/*
 * Defines the Apple unit: it builds four attack sequences from shared action components, ties its
 * animation speeds to their timings, and lets a level choose between player control and an AI
 * type. OnFirstTimeLoadForPlay builds the actions once. OnLoadForPlay then creates the AI input
 * from AIType and scales the animations. The Activate overrides aim each action at the input's
 * target, while the combos reuse actionFacing. TimeToDanger and its relatives read the primary
 * action's current stage so an opponent AI can judge when a hit is coming.
 */
using System;

using UnityEngine;

public class Apple : Unit, ILevelLayerOptions, IGiveAIInfo
{
    //Primary Action
    public static float primaryChannelTime = 0.3f;
    private static float primaryTravelTime = 0.0665f;
    private static float primaryTravelSpeed = 25f;
    private static float primaryReadyTime = 0.25f;
    private static float primaryAttackTime = 0.2f;
    /// <summary>
    /// Static initializers run in textual order, so this must stay below the time and speed it
    /// multiplies: 0.0665 × 25 = 1.6625 units.
    /// </summary>
    public static float primaryTravelDistance = primaryTravelTime * primaryTravelSpeed;

    //Attacking
    private float attackRadius = 3f;
    /// <summary>
    /// Sector angle in degrees; it is converted with Mathf.Deg2Rad when the search area is built.
    /// </summary>
    private float degs = 136f;
    private static int attackDamage = 1;
    private static float attackPush = 15f;

    //Secondary Action
    public static float secondaryTravelDistance = 4f;
    private static float secondaryMoveTime = 0.2f;

    //Secondary Combo
    private static float secondaryComboExecuteSubTime = 0.125f;
    private static float secondaryComboWaitTime = 0.33f;
    private static float secondaryComboLength = 3f;
    private static float secondaryComboTravelSpeed = 35f;
    private static float secondaryComboTravelTime = 0.0875f;

    //AI
    AppleAI.Type AIType = AppleAI.Type.Training;

    //Boilerplate
    protected override void OnFirstTimeLoadForPlay()
    {
        base.OnFirstTimeLoadForPlay();
        //Primary Action
        ActionComponent travel1 = new MoveComponent(transform, primaryTravelSpeed, primaryTravelTime, parryDuration, true, true);
        ActionComponent travel2 = new MoveComponent(transform, -primaryTravelSpeed / 3f, primaryTravelTime, parryDuration, true, true);
        // Chooses between the forward slide travel1 and the slower backward slide travel2 (speed
        // -25/3 ≈ -8.33). The choice depends on whether an enemy is within 1.75 units and a PI/3
        // angle in front of the caster.
        ActionComponent roll = new ConditionalComponent(this, travel2, travel1, caster => Main.instance.UnitHasEnemyInFront(caster, 1.75f, Mathf.PI/3f));
        AnimationTriggerComponent slideStart = new AnimationTriggerComponent(this, "Walk", false, -1);
        AnimationTriggerComponent slideStop = new AnimationTriggerComponent(this, "Idle", false, primaryTravelTime);

        //Attack
        SearchChannelComponent attackChannel = new SearchChannelComponent(this, new ObjectPool<Splat>("AppleAttackSplat", 5), new SectorSearchArea(attackRadius, Mathf.Deg2Rad * degs));
        // The search chain passes from channel to hold to a Fixed execute with no effects, then to
        // a Regular execute that applies damage 1 with push 15.
        SearchHoldComponent attackHold = new SearchHoldComponent(attackChannel);
        SearchExecuteComponent attackExecute1 = new SearchExecuteComponent(attackHold, null, null, true, false, SearchExecuteComponent.Type.Fixed);
        AnimationTriggerComponent attackReady = new AnimationTriggerComponent(this, "Ready", true, -1);
        SearchExecuteComponent attackExecute = new SearchExecuteComponent(attackExecute1, new ActionEffect[]{new DamageEffect(attackPush, attackDamage, false)}, null, true, true, SearchExecuteComponent.Type.Regular);

        // The stages run in order: a 0.3 s channel with the slide, a 0.75 s hold, a 0.25 s ready,
        // a 0.2 s strike and a 0.5 s cooldown.
        PrimaryAction = new Action(this, new ActionStage[]{
            new ActionStage(ActionStage.Type.Channel, primaryChannelTime, roll, attackChannel, slideStart, slideStop),
            new ActionStage(ActionStage.Type.Hold, 0.75f, attackHold),
            new ActionStage(ActionStage.Type.Execute, primaryReadyTime, attackExecute1, attackReady),
            new ActionStage(ActionStage.Type.Execute, primaryAttackTime, attackExecute),
            new ActionStage(ActionStage.Type.Cooldown, 0.5f)
        });

        // This reuses the same attackExecute1 and attackExecute instances as PrimaryAction,
        // skipping channel and hold, so any change to those components changes both actions.
        PrimaryCombo = new Action(this, new ActionStage[]{
            new ActionStage(ActionStage.Type.Execute, primaryReadyTime, attackExecute1, attackReady),
            new ActionStage(ActionStage.Type.Execute, primaryAttackTime, attackExecute)
        });

        //Secondary Action
        ActionComponent move = new MoveComponent(transform, secondaryTravelDistance / secondaryMoveTime, secondaryMoveTime, 0f, true, true);
        ActionComponent invulnerable = new AddInvulnerabilityComponent(this, secondaryMoveTime);
        AnimationTriggerComponent animationStart = new AnimationTriggerComponent(this, "Roll", true, -1);
        AnimationTriggerComponent animationStop = new AnimationTriggerComponent(this, "Roll", false, -1);
        // The roll speed is 4 / 0.2 = 20 over 0.2 s, covering secondaryTravelDistance while
        // invulnerability lasts the same 0.2 s.
        SecondaryAction = new Action(this, new ActionStage[]{
            new ActionStage(ActionStage.Type.Execute, secondaryMoveTime, move, invulnerable, animationStart, animationStop),
            new ActionStage(ActionStage.Type.Cooldown, 6f)
        });

        //Secondary Combo
        SearchChannelComponent appleComboChannel = new SearchChannelComponent(this, new ObjectPool<Splat>("RectangularAttackSplat", 5), new RectangularSearchArea(0.9f, secondaryComboLength));
        ActionEffect appleComboPower = new PersistentMagnetEffect(1f, transform, transform, new Vector3(1f, 0f, 0f));
        ActionEffect appleComboDamage = new DamageEffect(0f, 1, false);
        // The push speed is 3 / 0.125 / 2 = 12 along local z, which over the 0.125 s sub-stage
        // would cover 1.5, half the 3-unit rectangle. appleComboMove2 is the same push reversed.
        ActionEffect appleComboMove1 = new PersistentPushEffect(secondaryComboLength / secondaryComboExecuteSubTime / 2f, new Vector3(0f, 0f, 1f), transform);
        ActionEffect appleComboMove2 = new PersistentPushEffect(-secondaryComboLength / secondaryComboExecuteSubTime / 2f, new Vector3(0f, 0f, 1f), transform);
        ActionEffect appleComboStun = new StunOnFinish(0.75f);
        SearchExecuteComponent appleComboExecute1 = new SearchExecuteComponent(appleComboChannel, new ActionEffect[]{appleComboPower, appleComboMove1, appleComboDamage}, null, true, false, SearchExecuteComponent.Type.Regular);
        SearchExecuteComponent appleComboExecute2 = new SearchExecuteComponent(appleComboExecute1, new ActionEffect[]{appleComboPower}, null, false, false, SearchExecuteComponent.Type.Fixed);
        SearchExecuteComponent appleComboExecute3 = new SearchExecuteComponent(appleComboExecute2, new ActionEffect[]{appleComboPower, appleComboMove2, appleComboDamage, appleComboStun}, null, false, true, SearchExecuteComponent.Type.Reverse);
        AnimationTriggerComponent appleComboAnimation = new AnimationTriggerComponent(this, "Stab", true, -1);
        ActionComponent appleComboLurch = new MoveComponent(transform, secondaryComboTravelSpeed, secondaryComboTravelTime, parryDuration, true, true);
        // The stab runs as wait (0.33), push out with damage (0.125), hold with the magnet only
        // (0.33), then pull back with damage and stun (0.125). Each execute chains from the one
        // before it.
        SecondaryCombo = new Action(this, new ActionStage[]{
            new ActionStage(ActionStage.Type.Execute, secondaryComboWaitTime, appleComboChannel, appleComboLurch, appleComboAnimation, slideStart, slideStop),
            new ActionStage(ActionStage.Type.Execute, secondaryComboExecuteSubTime, appleComboExecute1),
            new ActionStage(ActionStage.Type.Execute, secondaryComboWaitTime, appleComboExecute2),
            new ActionStage(ActionStage.Type.Execute, secondaryComboExecuteSubTime, appleComboExecute3),
        });
        usePrimaryCombo = true;
        useSecondaryCombo = true;
    }

    protected override void OnLoadForPlay()
    {
        // The AI input is rebuilt from the current AIType before the base load runs, so an option
        // applied through ApplyOption is picked up here.
        defaultInput = AppleAI.CreateAI(this, AIType);
        base.OnLoadForPlay();
        animations.SetAnimationTime("GuardSpeed", parryDuration, true);
        animations.SetAnimationTime("ChannelSpeed", primaryChannelTime, true);
        animations.SetAnimationTime("ReadySpeed", primaryReadyTime, true);
        animations.SetAnimationTime("AttackSpeed", primaryAttackTime, true);
        // RollSpeed is set for both values of the final flag with the same time; each Stab speed
        // below matches one of the four combo stage lengths.
        animations.SetAnimationTime("RollSpeed", secondaryMoveTime, true);
        animations.SetAnimationTime("RollSpeed", secondaryMoveTime, false);
        animations.SetAnimationTime("StabChannelSpeed", secondaryComboWaitTime, true);
        animations.SetAnimationTime("StabOutSpeed", secondaryComboExecuteSubTime, true);
        animations.SetAnimationTime("StabStaySpeed", secondaryComboWaitTime, true);
        animations.SetAnimationTime("StabInSpeed", secondaryComboExecuteSubTime, true);
    }

    //Apply actions to Apple
    protected override void ActivatePrimaryAction()
    {
        base.ActivatePrimaryAction();
        // The unit's position is flattened to y = 0 before the subtraction; if the target
        // coincides with it, normalized yields a zero vector.
        Vector3 dir = (CurrentInput.GetActionTarget() - new Vector3(transform.position.x, 0f, transform.position.z)).normalized;
        PrimaryAction.Activate(dir *.25f, dir);
    }

    protected override void ActivatePrimaryCombo()
    {
        base.ActivatePrimaryCombo();
        // Combos reuse actionFacing instead of reading the input target again.
        PrimaryCombo.Activate(actionFacing * .25f, actionFacing);
    }

    protected override void ActivateSecondaryAction()
    {
        base.ActivateSecondaryAction();
        Vector3 dir = (CurrentInput.GetActionTarget() - new Vector3(transform.position.x, 0f, transform.position.z)).normalized;
        SecondaryAction.Activate(transform.position, dir);
    }

    protected override void ActivateSecondaryCombo()
    {
        base.ActivateSecondaryCombo();
        SecondaryCombo.Activate(actionFacing * .66f, actionFacing);
    }

    //ILevelLayerOptions
    public string[] GetOptions()
    {
        // Option 0 is always "Player", and each AI enum name is shifted up by one, so N enum names
        // give N + 1 options.
        string[] names = Enum.GetNames(typeof(AppleAI.Type));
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
        // This inverts ApplyOption: an AI of enum value 2 reports option 3.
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
        // Option 1 maps to enum value 0. This only stores the type, and defaultInput is built from
        // it in OnLoadForPlay.
        AIType = (AppleAI.Type) (option - 1);
    }

    public override float TimeToDanger()
    {
        if (PrimaryAction.Ready())
        {
            // When idle, the wait is the full channel plus the ready stage, 0.3 + 0.25 with the
            // configured stages.
            return PrimaryAction.GetMaxTime(ActionStage.Type.Channel) + primaryReadyTime;
        }
        if (PrimaryAction.ReadyOrChannel() || PrimaryAction.CheckStageType(ActionStage.Type.Hold))
        {
            return PrimaryAction.GetTime(ActionStage.Type.Channel) + primaryReadyTime;
        }
        if (PrimaryAction.CheckStageType(ActionStage.Type.Execute))
        {
            // Only the first Execute stage, the ready swing, still has time before the hit; in the
            // strike stage itself the danger is immediate.
            return (PrimaryAction.GetStageIndexWithinType() == 0) ? PrimaryAction.GetTime(ActionStage.Type.Execute, 0) : 0;
        }
        // In cooldown, the remaining cooldown is added to a full channel and ready.
        return PrimaryAction.GetTime(ActionStage.Type.Cooldown) + PrimaryAction.GetMaxTime(ActionStage.Type.Channel) + primaryReadyTime;
    }

    public override float AdvancedTimeToDanger()
    {
        // When primaryCombo is false, Infinity makes Min return TimeToDanger unchanged.
        return Mathf.Min(TimeToDanger(), primaryCombo ? SecondaryAction.GetTime(ActionStage.Type.Execute) : Mathf.Infinity);
    }

    public override bool CanParry()
    {
        // Apple can parry only while its primary action is idle.
        return PrimaryAction.Ready();
    }

    public override bool CanBeParried()
    {
        return true;
    }

    public override int GetAIDifficulty()
    {
        return AppleAI.GetDifficulty(AIType);
    }

    public override void SetAI(int difficulty)
    {
        AIType = AppleAI.GetAIByDifficulty(difficulty);
        defaultInput = AppleAI.CreateAI(this, AIType);
    }

}
