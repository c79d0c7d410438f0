/*
 * Maps difficulty levels to Pear AI variants and builds the input source for a Pear unit,
 * following the same layout as the Apple AI. CreateAIHelper closes each Strategy over the caster
 * and hands a Type-specific subset to a Behavior, and CreateAI eases the result with the shared
 * acceleration. The Pear-specific score functions return -1 when any of their checks fail and the
 * given weight otherwise; DefensiveSecondaryScore also scales its weight by the distance to the
 * player. No strategy here passes trailing check lambdas, so the Pear conditions live inside these
 * score functions.
 */
using UnityEngine;
using static ScoreLibrary;

public class PearAI{
    /// <summary>
    /// Followup is the only level-4 type. Training and unmatched values give 1.
    /// </summary>
    public static int GetDifficulty(PearAI.Type AIType){
        switch(AIType){
            case Type.Training:
                return 1;
            case Type.Basic:
                return 2;
            case Type.Aggressive:
            case Type.Defensive:
                return 3;
            case Type.Followup:
                return 4;
        }
        return 1;
    }
    /// <summary>
    /// Levels 0 and 1 both give Training, level 3 splits 50/50 on one Random.value draw, and any
    /// unmatched level gives Training.
    /// </summary>
    public static Type GetAIByDifficulty(int difficulty){
        switch(difficulty){
            case 0:
                return Type.Training;
            case 1:
                return Type.Training;
            case 2:
                return Type.Basic;
            case 3:
                if(Random.value < 0.5f){
                    return Type.Aggressive;
                }
                return Type.Defensive;
            case 4:
                return Type.Followup;
        }
        return Type.Training;
    }
    public enum Type{
        Training,
        Basic,
        Aggressive,
        Defensive,
        Followup,
    }
    /// <summary>
    /// While the primary is Ready or channeling, the combo starts or continues the primary at the
    /// player. Once the primary has moved past those stages, for example into Execute, it issues
    /// the secondary at the player instead.
    /// </summary>
    private static Command AggressiveSecondaryCombo(Unit caster){
        if(caster.PrimaryAction.ReadyOrChannel() == false){
            return new Command(Command.Type.Secondary, Main.player.GetPosition());
        }
        return new Command(Command.Type.Primary, Main.player.GetPosition());
    }
    /// <summary>
    /// Returns weight only when four checks pass: the primary is Ready, channeling or executing;
    /// the player is farther than 2.5; the player is no farther than secondaryComboJumpDistance
    /// plus 4; and the point one jump toward the player is pathable. With a jump distance d,
    /// distances above 2.5 up to d + 4 pass the range checks.
    /// </summary>
    private static float AggressiveSecondaryComboScore(Unit caster, float weight){
        if(!caster.PrimaryAction.ReadyOrChannel() && !caster.PrimaryAction.CheckStageType(ActionStage.Type.Execute)){
            return -1f;
        }
        if(Vector3.Distance(caster.transform.position, Main.player.GetPosition()) > Pear.secondaryComboJumpDistance + 4f){
            return -1f;
        }
        if(Vector3.Distance(caster.transform.position, Main.player.GetPosition()) <= 2.5f){
            return -1f;
        }
        // The landing point is a full jump distance toward the player, however close the player
        // stands.
        Vector3 targetVector = (Main.player.GetPosition() - caster.GetPosition()).normalized * Pear.secondaryComboJumpDistance;
        if(!Pathing.IsPathable(caster.transform.position + targetVector, caster.GetCollisionAgent().GetColliderRadius())){
            return -1f;
        }
        return weight;
    }
    /// <summary>
    /// Makes the same primary-stage and landing checks as the aggressive score, without the
    /// distance bounds, but also demands that the player is stunned.
    /// </summary>
    private static float FollowupSecondaryComboScore(Unit caster, float weight){
        if(!caster.PrimaryAction.ReadyOrChannel() && !caster.PrimaryAction.CheckStageType(ActionStage.Type.Execute)){
            return -1f;
        }
        Vector3 targetVector = (Main.player.GetPosition() - caster.GetPosition()).normalized * Pear.secondaryComboJumpDistance;
        if(!Pathing.IsPathable(caster.transform.position + targetVector, caster.GetCollisionAgent().GetColliderRadius())){
            return -1f;
        }
        if(Main.player.Stunned() == false){
            return -1f;
        }
        return weight;
    }
    /// <summary>
    /// The target comes from TargetLibrary.TargetPlayer with 0.25; the caster is not passed.
    /// </summary>
    private static Command DefensiveSecondary(){
        return new Command(Command.Type.Secondary, TargetLibrary.TargetPlayer(0.25f));
    }
    
    /// <summary>
    /// The secondary must be Ready or channeling. The checked path then runs from the caster
    /// directly away from forwardTarget for secondaryMoveDistance. If the caster stands on
    /// forwardTarget, the normalized difference is zero and the path collapses to the caster's own
    /// position.
    /// </summary>
    private static bool SecondaryIsAvailableAndSafe(Unit caster, Vector3 forwardTarget){
        if(caster.SecondaryAction.ReadyOrChannel() == false){
            return false;
        }
        return Pathing.DirectPathHasNoHoles(caster.GetPosition(), caster.GetPosition() + (caster.GetPosition() - forwardTarget).normalized * Pear.secondaryMoveDistance, caster.GetCollisionAgent().GetColliderRadius());
    }
    /// <summary>
    /// Gives -1 when the backward path fails or the caster is busy with its primary action.
    /// Otherwise it scales the weight by CurveLibrary.Linear of the distance to the player, with
    /// -0.5 and 1.
    /// </summary>
    private static float DefensiveSecondaryScore(Unit caster, float weight){
        if(!SecondaryIsAvailableAndSafe(caster, Main.player.GetPosition()) || caster.CurrentAction == caster.PrimaryAction){
            return -1f;
        }
        return weight * CurveLibrary.Linear(Vector3.Distance(Main.player.GetPosition(), caster.GetPosition()), -0.5f, 1f);
    }

    public static InputSource CreateAI(Unit caster, PearAI.Type type){
        return new EasedInputSource(PearAI.CreateAIHelper(caster, type), Main.easedInputSourceAcceleration);
    }
    public static InputSource CreateAIHelper(Unit caster, PearAI.Type type){
        var attack = new Strategy("Attack", 
            () => {
                return CommandLibrary.Attack(caster);
            }, () => {
                return ScoreLibrary.AttackScore(caster, 0.5f, 0.125f);
            }
        );
        var holdAttack = new Strategy("HoldAttack", 
            () => {
                return CommandLibrary.HoldAttack(caster);
            }, () => {
                return ScoreLibrary.HoldAttackScore(caster, 0.5f);
            }
        );
        var holdAttackShorter = new Strategy("HoldAttackShorter", 
            () => {
                return CommandLibrary.HoldAttack(caster);
            }, () => {
                return ScoreLibrary.HoldAttackScoreShorter(caster, 0.5f);
            }
        );
        var holdAttackAlways = new Strategy("AlwaysHoldAttack", 
            () => {
                return CommandLibrary.HoldAttack(caster);
            }, () => {
                return ScoreLibrary.AlwaysHoldAttackScore(caster, 0.5f, 1f);
            }
        );
        // These strategies use the three-argument constructor with no caster or status lambdas.
        var defensiveSecondary = new Strategy("DefensiveSecondary", 
            () => {
                return PearAI.DefensiveSecondary();
            }, () => {
                return PearAI.DefensiveSecondaryScore(caster, 0.4f);
            }
        );
        var aggressiveSecondaryCombo = new Strategy("AggressiveSecondaryCombo", 
            () => {
                return PearAI.AggressiveSecondaryCombo(caster);
            }, () => {
                return PearAI.AggressiveSecondaryComboScore(caster, 0.7f);
            }
        );
        // Reuses the aggressive combo command; only its score differs, requiring a stunned player.
        var followupSecondaryCombo = new Strategy("FollowupSecondaryCombo", 
            () => {
                return PearAI.AggressiveSecondaryCombo(caster);
            }, () => {
                return PearAI.FollowupSecondaryComboScore(caster, 0.7f);
            }
        );
        var moveToPlayer = new Strategy("MoveToPlayer", caster,
            (status) => {
                return CommandLibrary.MoveToPlayer(status);
            }, (status) => {
                return ScoreLibrary.MoveToPlayerScore(status, 0.66f);
            }
        );
        // Weighted 0.2 here, lower than the 0.4 the Apple AI gives the same strategy.
        var stayAtRange = new Strategy("StayAtRange", caster,
            (status) => {
                return CommandLibrary.StayAtRange(status);
            }, (status) => {
                return ScoreLibrary.StayAtRangeScore(status, 0.2f);
            }
        );
        // Moves with StayAtRange but is scored by MoveToPlayerScore at 0.66.
        var stayFarAtRange = new Strategy("StayAtRangeMain", caster,
            (status) => {
                return CommandLibrary.StayAtRange(status);
            }, (status) => {
                return ScoreLibrary.MoveToPlayerScore(status, 0.66f);
            }
        );
        switch(type){
            case Type.Training:
                return new Behavior(attack, moveToPlayer, holdAttackAlways);
            case Type.Basic:
                return new Behavior(attack, moveToPlayer, stayAtRange);
            case Type.Aggressive:
                return new Behavior(attack, moveToPlayer, aggressiveSecondaryCombo);
            case Type.Defensive:
                return new Behavior(attack, stayFarAtRange, defensiveSecondary);
        }
        // Followup and any unlisted Type land here, pairing the far-range movement with both
        // secondary strategies.
        return new Behavior(attack, stayFarAtRange, followupSecondaryCombo, defensiveSecondary);
    }
}
