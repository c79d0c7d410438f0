/*
 * Provides the scoring functions for AI strategies. A return of -1 marks a strategy as unusable,
 * and other values compete in Behavior.Think. Several functions read Main.player and the caster's
 * primary action, and WaitScore and the hold scores use Random, so repeated calls can differ.
 */
using UnityEngine;

public class ScoreLibrary {
	public static float WaitScore(AIStatus status, float middle, float range, float change) {
		//this is a fun outlier -- it will change every time it's called, rather than once per update
		//makes for some interesting behavior
		return status.StochasticAdd("Wait", middle, Random.Range(-change, change), middle - range, middle + range);
	}
	public static float AttackScore(Unit caster, float weight, float weightBonus = 0.125f) {
		return weight + (caster.PrimaryAction.CheckStageType(ActionStage.Type.Channel) ? weightBonus : 0f);
	}
	/// <summary>
	/// If the caster can be parried and isn't channeling, it attacks only when the player can't
	/// attack.
	/// </summary>
	public static float ConservativeAttackScore(Unit caster, float weight) {
		//return attack score unless it can be parried and isn't channeling
		//as well as not attacking if the player might be able to attack
		return (!caster.CanBeParried() || caster.PrimaryAction.CheckStageType(ActionStage.Type.Channel)) ? AttackScore(caster, weight) : (Main.player.CanAttack() ? -1f : AttackScore(caster, weight));
	}
	public static float AttackScoreNoCombo(Unit caster, float weight) {
		return caster.CurrentAction == caster.SecondaryAction ? -1f : AttackScore(caster, weight);
	}
	public static float AvoidDangerScore(Unit caster, float weight, float distance = 4f) {
		return Main.player.TimeToDanger() <= 0.1f && Vector3.Distance(caster.transform.position, Main.player.GetPosition()) < distance ? weight : -1f;
	}
	public static float AdvancedAvoidDangerScore(Unit caster, float weight, float distance = 4f) {
		return Main.player.AdvancedTimeToDanger() <= 0.1f && Vector3.Distance(caster.transform.position, Main.player.GetPosition()) < distance ? weight : -1f;
	}
	private static float ParryScoreInternal(Unit caster, float weight, float timeToDanger) {
		// Requires the player within 4 units and a time to danger below one hundredth of
		// parryDuration; a parryDuration of 20 gives a threshold of 0.2.
		return timeToDanger < caster.parryDuration / 100.0f && Vector3.Distance(caster.transform.position, Main.player.GetPosition()) < 4f ? weight : -1f;
	}
	public static float ParryScore(Unit caster, float weight) {
		return ParryScoreInternal(caster, weight, Main.player.TimeToDanger());
	}
	public static float AdvancedParryScore(Unit caster, float weight) {
		return ParryScoreInternal(caster, weight, Main.player.AdvancedTimeToDanger());
	}
	public static float AlwaysHoldAttackScore(Unit caster, float weight, float ratio = 1f) {
		// Compares the fraction of hold time used against 1 - ratio. With ratio 1, any positive
		// fraction passes; with ratio 0.25, more than 75 percent must be used.
		return caster.PrimaryAction.GetTime(ActionStage.Type.Hold) / caster.PrimaryAction.GetMaxTime(ActionStage.Type.Hold) > 1 - ratio ? weight : -1f;
	}
	public static float HoldAttackScore(Unit caster, float weight) {
		// Each call has a 2 percent chance of returning -1. Both entries have value 1, so
		// otherwise the result is weight clamped to 0..1.
		return caster.PrimaryAction.CheckStageType(ActionStage.Type.Hold) && Random.value < 0.98f ? AIScore.Score(weight, 
			new AIScoreEntry(1f, AIConditionLibrary.WontBeParried(caster) ? 1 : 0), 
			new AIScoreEntry(1f, 1f)
		) : -1f;
	}
	public static float HoldAttackScoreShorter(Unit caster, float weight) {
		return caster.PrimaryAction.CheckStageType(ActionStage.Type.Hold) && Random.value < 0.97f ? AIScore.Score(weight,
			new AIScoreEntry(1f, Main.player.CanParry() ? 1 : 0)
		) : -1f;
	}
	public static float MoveToPlayerScore(AIStatus status, float weight) {
		// 0.25 times distance minus 1 is 0 at 4 units and reaches 1 at 8 units after clamping, so
		// the score grows with distance between those points.
		return AIScore.Score(weight, 
			new AIScoreEntry(CurveLibrary.Linear(Vector3.Distance(status.caster.transform.position, Main.player.GetPosition()), 0.25f, -1f), 1f)
		);
	}
	public static float StayAtRangeScore(AIStatus status, float weight) {
		// 3 times the difference in time to danger, plus 0.1. Equal times give 0.1, and a caster
		// 0.3 seconds safer than the player reaches the clamp at 1.
		return AIScore.Score(weight,
			new AIScoreEntry(CurveLibrary.Linear(status.caster.TimeToDanger() - Main.player.TimeToDanger(), 3f, 0.1f), 1f)
        );
	}
}
