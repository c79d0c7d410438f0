/*
 * Maps difficulty levels to Apple AI variants and builds the input source that drives an Apple
 * unit. CreateAI wraps the result of CreateAIHelper in an EasedInputSource. CreateAIHelper builds
 * every Strategy as a closure over the same caster, then returns a Behavior holding only the
 * subset that the requested Type uses. Scores come from ScoreLibrary or from fixed constants, and
 * the trailing bool lambdas of a Strategy carry extra checks on the caster and on Main.player.
 * GetDifficulty and GetAIByDifficulty roughly invert each other: a type's difficulty maps back to
 * a type of the same level, picked at random where several types share it.
 */
using UnityEngine;
using static ScoreLibrary;

public class AppleAI{
    /// <summary>
    /// Difficulty levels run from 0 to 4. Training and any value outside the enum fall through to
    /// 1.
    /// </summary>
    public static int GetDifficulty(AppleAI.Type AIType){
        switch(AIType){
            case Type.Dead:
                return 0;
            case Type.Basic:
                return 2;
            case Type.Holder:
            case Type.Aggressive:
            case Type.Parry:
                return 3;
            case Type.Beast:
            case Type.Followup:
            case Type.Duelist:
                return 4;
        }
        return 1;
    }
    /// <summary>
    /// Levels 3 and 4 draw Random.value twice. The first draw keeps the first type with chance
    /// 0.33, and the second draw splits the remaining 0.67 evenly, about 0.335 each. Level 1 and
    /// any unmatched level return Training.
    /// </summary>
    public static Type GetAIByDifficulty(int difficulty){
        switch(difficulty){
            case 0:
                return Type.Dead;
            case 2:
                return Type.Basic;
            case 3:
                if(Random.value < 0.33f){
                    return Type.Holder;
                }
                if(Random.value < 0.5f){
                    return Type.Aggressive;
                }
                return Type.Parry;
            case 4:
                if(Random.value < 0.33f){
                    return Type.Beast;
                }
                if(Random.value < 0.5f){
                    return Type.Followup;
                }
                return Type.Duelist;
        }
        return Type.Training;
    }
    public enum Type{
        Dead,
        Training,
        Basic,
        Holder,
        Aggressive,
        Parry,
        Beast,
        Followup,
        Duelist,
    }

    /// <summary>
    /// Issues a secondary aimed by TargetLibrary.TryDirections, seeded with a target away from the
    /// player and given the secondary travel distance. RollAway and AdvancedRollAway use it.
    /// </summary>
    private static Command DefensiveSecondary(Unit caster){
        return new Command(Command.Type.Secondary, TargetLibrary.TryDirections(caster, TargetLibrary.TargetAwayFromPlayer(caster, 0.1f), 5, Apple.secondaryTravelDistance));
    }
    /// <summary>
    /// Same shape as DefensiveSecondary, but seeded by TargetSecondaryForBackstab. Only FakeoutRoll
    /// uses it.
    /// </summary>
    private static Command FakeoutSecondary(Unit caster){
        return new Command(Command.Type.Secondary,TargetLibrary.TryDirections(caster, TargetLibrary.TargetSecondaryForBackstab(caster, 2f), 5, Apple.secondaryTravelDistance));
    }
    /// <summary>
    /// Used by the roll-combo strategies. While the secondary is not Ready, it falls back to a
    /// primary at the player instead of a secondary.
    /// </summary>
    private static Command AggressiveSecondary(Unit caster)
    {
        if(caster.SecondaryAction.Ready() == false){
            return new Command(Command.Type.Primary, Main.player.GetPosition());
        }
        return new Command(Command.Type.Secondary, Main.player.GetPosition());
    }

    /// <summary>
    /// Issues an unconditional secondary at the player. The checks on the SecondaryCombo strategy
    /// decide when it is used.
    /// </summary>
    private static Command SecondaryCombo(Unit caster){
        return new Command(Command.Type.Secondary, Main.player.GetPosition());
    }

    /// <summary>
    /// Every AI built here is eased with the shared Main.easedInputSourceAcceleration.
    /// </summary>
    public static InputSource CreateAI(Unit caster, AppleAI.Type type){
        return new EasedInputSource(AppleAI.CreateAIHelper(caster, type), Main.easedInputSourceAcceleration);
    }
    /// <summary>
    /// True only while a secondary combo is available and the primary action sits in its Cooldown
    /// stage.
    /// </summary>
    private static bool SecondaryComboCondition(Unit caster){
        return caster.CanSecondaryCombo() && caster.PrimaryAction.CheckStageType(ActionStage.Type.Cooldown);
    }
    /// <summary>
    /// All strategies are created on every call, even though each Type uses only some of them. Each
    /// one closes over caster, so the returned Behavior is bound to that one unit. Dead yields a
    /// DummyInput, and Training or any unlisted type falls to the final set of attack, moveToPlayer
    /// and holdAttackAlways.
    /// </summary>
    public static InputSource CreateAIHelper(Unit caster, AppleAI.Type type){
        // Like moveToPlayer and the range strategies below, wait uses the constructor that takes
        // the caster and passes a status to both lambdas.
        var wait = new Strategy("Wait", caster, (status) => {
            return CommandLibrary.Wait();
        }, (status) => {
            return ScoreLibrary.WaitScore(status, 0.433f, 0.1f, 0.033f);
        });
        // The three trailing checks require that the player is attackable within the primary
        // travel distance, that DontParry holds and that no primary combo is available.
        var attack = new Strategy("Attack", 
            () => {
                return CommandLibrary.Attack(caster);
            }, () => {
                return ScoreLibrary.AttackScore(caster, 0.5f, 0.125f);
            },
            () => {return AIConditionLibrary.CanAttack(caster, Apple.primaryTravelDistance);}, 
            () => {return AIConditionLibrary.DontParry(caster); },
            () => {return  !caster.CanPrimaryCombo(); }
        );
        // Same command and checks as attack; only the scoring changes, to ConservativeAttackScore.
        var cautiousAttack = new Strategy("CAttack", 
            () => {
                return CommandLibrary.Attack(caster);
            }, () => {
                return ScoreLibrary.ConservativeAttackScore(caster, 0.5f);
            },
            () => {return AIConditionLibrary.CanAttack(caster, Apple.primaryTravelDistance);}, 
            () => {return AIConditionLibrary.DontParry(caster); },
            () => {return  !caster.CanPrimaryCombo(); }
        );
        // Same score and checks as attack, but the command comes from CommandLibrary.LeadingAttack
        // with the primary channel time.
        var leadingAttack = new Strategy("LeadingAttack", 
            () => {
                return CommandLibrary.LeadingAttack(caster, Apple.primaryChannelTime);
            }, () => {
                return ScoreLibrary.AttackScore(caster, 0.5f, 0.125f);
            },
            () => {return AIConditionLibrary.CanAttack(caster, Apple.primaryTravelDistance);}, 
            () => {return AIConditionLibrary.DontParry(caster);}, 
            () => {return  !caster.CanPrimaryCombo(); }
        );
        // The three AlwaysHoldAttack strategies differ only in the last AlwaysHoldAttackScore
        // argument (1, 0.5 and 0.33), and each is gated on HoldingAttack.
        var holdAttackAlways = new Strategy("AlwaysHoldAttack", 
            () => {
                return CommandLibrary.HoldAttack(caster);
            }, () => {
                return ScoreLibrary.AlwaysHoldAttackScore(caster, 0.5f, 1f);
            },
            
            () => {return AIConditionLibrary.HoldingAttack(caster); }
        );
        var holdAttackAlways2 = new Strategy("AlwaysHoldAttack2", 
            () => {
                return CommandLibrary.HoldAttack(caster);
            }, () => {
                return ScoreLibrary.AlwaysHoldAttackScore(caster, 0.5f, 0.5f);
            },
            
            () => {return AIConditionLibrary.HoldingAttack(caster); }
        );
        var holdAttackAlways3 = new Strategy("AlwaysHoldAttack3", 
            () => {
                return CommandLibrary.HoldAttack(caster);
            }, () => {
                return ScoreLibrary.AlwaysHoldAttackScore(caster, 0.5f, 0.33f);
            },
            
            () => {return AIConditionLibrary.HoldingAttack(caster); }
        );
        var holdAttack = new Strategy("HoldAttack", 
            () => {
                return CommandLibrary.HoldAttack(caster);
            }, () => {
                return ScoreLibrary.HoldAttackScore(caster, 0.5f);
            },
            () => {return AIConditionLibrary.HoldingAttack(caster); }
        );
        var shortHoldAttack = new Strategy("ShortHoldAttack", 
            () => {
                return CommandLibrary.HoldAttack(caster);
            }, () => {
                return ScoreLibrary.HoldAttackScoreShorter(caster, 0.5f);
            },
            () => {return AIConditionLibrary.HoldingAttack(caster); }
        );
        // Parry and AdvancedParry both issue a plain Attack at 0.8 weight when CanParry holds.
        // They differ only in using ParryScore versus AdvancedParryScore.
        var parryAttack = new Strategy("Parry", 
            () => {
                return CommandLibrary.Attack(caster);
            }, () => {
                return ScoreLibrary.ParryScore(caster, 0.8f);
            },
            () => {return AIConditionLibrary.CanParry(caster); }
        );
        var advancedParryAttack = new Strategy("AdvancedParry", 
            () => {
                return CommandLibrary.Attack(caster);
            }, () => {
                return ScoreLibrary.AdvancedParryScore(caster, 0.8f);
            },
            () => {return AIConditionLibrary.CanParry(caster); }
        );
        // Requires a Ready secondary and no pending secondary combo. The advanced variant below
        // changes only the score.
        var rollAway = new Strategy("RollAway", 
            () => {
                return AppleAI.DefensiveSecondary(caster);
            }, () => {
                return ScoreLibrary.AvoidDangerScore(caster, 0.75f, 4f);
            },
            () => {return caster.SecondaryAction.Ready();}, 
            () => {return !caster.CanSecondaryCombo();}
        );
        var advancedRollAway = new Strategy("AdvancedRollAway", 
            () => {
                return AppleAI.DefensiveSecondary(caster);
            }, () => {
                return ScoreLibrary.AdvancedAvoidDangerScore(caster, 0.75f, 4f);
            },
            () => {return caster.SecondaryAction.Ready();}, 
            () => {return !caster.CanSecondaryCombo();}
        );
        // Has a fixed score of 0.7 with no scoring function, so only the checks decide. A primary
        // combo must be possible, no secondary combo may be pending, the player must be reachable
        // within the secondary travel distance plus 3, and MinDistance 5 must hold.
        var aggressiveRollCombo = new Strategy("AggressiveRollCombo", 
            () => {
                return AggressiveSecondary(caster);
            }, () => {
                return 0.7f;
            },
            () => {return AIConditionLibrary.CanPerformPrimaryCombo(caster);}, 
            () => {return !caster.CanSecondaryCombo();}, 
            () => {return AIConditionLibrary.CanReachPlayer(caster, (Apple.secondaryTravelDistance + 3f));}, 
            () => {return AIConditionLibrary.MinDistance(caster, 5f);}
        );
        // Scores with 5 where the roll-away strategies pass 4, and its only check is a Ready
        // secondary.
        var fakeoutRoll = new Strategy("FakeoutRoll", 
            () => {
                return AppleAI.FakeoutSecondary(caster);
            }, () => {
                return ScoreLibrary.AdvancedAvoidDangerScore(caster, 0.75f, 5f);
            },
            () => {return caster.SecondaryAction.Ready(); }
        );
        // Identical to aggressiveRollCombo except for the last check, which needs the player
        // stunned instead of MinDistance.
        var followupRoll = new Strategy("Followup", 
            () => {
                return AggressiveSecondary(caster);
            }, () => {
                return 0.7f;
            },
            () => {return AIConditionLibrary.CanPerformPrimaryCombo(caster);}, 
            () => {return !caster.CanSecondaryCombo();}, 
            () => {return AIConditionLibrary.CanReachPlayer(caster, (Apple.secondaryTravelDistance + 3f));}, 
            () => {return Main.player.Stunned();}
        );
        // Has a fixed 0.65 score. It needs SecondaryComboCondition and the player within a sweep
        // of PI/18 radians, which is 10 degrees.
        var secondaryCombo = new Strategy("SecondaryCombo", 
            () => {
                return SecondaryCombo(caster);
            }, () => {
                return 0.65f;
            }, 
            () => {return SecondaryComboCondition(caster);}
            , () => {return AIConditionLibrary.TargetWithinSweep(caster, Mathf.PI / 18f); }
        );
        var moveToPlayer = new Strategy("MoveToPlayer", caster,
            (status) => {
                return CommandLibrary.MoveToPlayer(status);
            }, (status) => {
                return ScoreLibrary.MoveToPlayerScore(status, 0.66f);
            }
        );
        var stayAtRange = new Strategy("StayAtRange", caster,
            (status) => {
                return CommandLibrary.StayAtRange(status);
            }, (status) => {
                return ScoreLibrary.StayAtRangeScore(status, 0.4f);
            }
        );
        // Moves with StayAtRange but is scored like moveToPlayer, with MoveToPlayerScore at 0.66.
        // By contrast, stayAtRange uses StayAtRangeScore at 0.4.
        var stayFarAtRange = new Strategy("StayAtRangeMain", caster,
            (status) => {
                return CommandLibrary.StayAtRange(status);
            }, (status) => {
                return ScoreLibrary.MoveToPlayerScore(status, 0.66f);
            }
        );
        switch(type){
            case Type.Dead:
                return new DummyInput();
            case Type.Basic:
                return new Behavior(attack, moveToPlayer, stayAtRange, holdAttackAlways2);
            case Type.Holder:
                return new Behavior(attack, holdAttack, stayFarAtRange, rollAway, wait);
            case Type.Aggressive:
                return new Behavior(leadingAttack, moveToPlayer, aggressiveRollCombo, holdAttackAlways3);
            case Type.Duelist:
                return new Behavior(leadingAttack, shortHoldAttack, moveToPlayer, stayAtRange, fakeoutRoll, advancedParryAttack, secondaryCombo);
            case Type.Followup:
                return new Behavior(leadingAttack, shortHoldAttack, stayFarAtRange, advancedRollAway, advancedParryAttack, followupRoll);
            case Type.Beast:
                return new Behavior(leadingAttack, shortHoldAttack, moveToPlayer, aggressiveRollCombo, advancedParryAttack, secondaryCombo);
            case Type.Parry:
                return new Behavior(cautiousAttack, moveToPlayer, stayAtRange, parryAttack, holdAttackAlways3);
        }
        // Reached by Training and by any Type value without a case.
        return new Behavior(attack, moveToPlayer, holdAttackAlways);
    }
}
