/*
 * Supplies the yes/no checks that AI strategies use as predicates, each reading the caster's state
 * and the player's through Main.player. They are stateless, so they can be called in any order and
 * as often as the AI thinks.
 */
using UnityEngine;

public class AIConditionLibrary {
	public static bool CanAttack(Unit caster, float primaryTravelDistance) {
		return caster.PrimaryAction.ReadyOrChannel() && TargetLibrary.CheckStraightPathToPlayer(caster, primaryTravelDistance);
	}
	public static bool WontBeParried(Unit caster) {
		return !caster.CanBeParried() || !Main.player.CanParry();
	}
	public static bool CanParry(Unit caster) {
		return caster.PrimaryAction.ReadyOrChannel() && caster.CanParry() && Main.player.CanBeParried() && !caster.CanPrimaryCombo();
	}
	public static bool CanReachPlayer(Unit caster, float distance) {
		return Vector3.Distance(caster.transform.position, Main.player.GetPosition()) <= distance 
			&& Pathing.DirectPathHasNoWalls(caster.transform.position, Main.player.GetPosition(), caster.GetCollisionAgent().GetColliderRadius());
	}
	public static bool HoldingAttack(Unit caster) {
		return caster.PrimaryAction.CheckStageType(ActionStage.Type.Hold);
	}
	public static bool DontParry(Unit caster) {
		// True if any one reason against parrying holds: the caster can't parry, the player can't
		// be parried, the player is more than 4 units away, or the player's advanced time to
		// danger is longer than the caster's parry duration.
		return !caster.CanParry() || !Main.player.CanBeParried() || Vector3.Distance(caster.GetPosition(), Main.player.GetPosition()) > 4f || Main.player.AdvancedTimeToDanger() > caster.parryDuration;
	}
	public static bool CanPerformPrimaryCombo(Unit caster) {
		return caster.SecondaryAction.ReadyOrChannel() || caster.CanPrimaryCombo();
	}
	public static bool CanPerformSecondaryCombo(Unit caster) {
		return caster.PrimaryAction.ReadyOrChannel() || caster.CanSecondaryCombo();
	}
	/// <summary>
	/// Acos of the dot product gives the angle in radians between actionFacing and the direction to
	/// the player, so sweep is in radians too: a player dead ahead gives 0, and one straight to the
	/// side gives about 1.57.
	/// </summary>
	public static bool TargetWithinSweep(Unit caster, float sweep) {
		return Mathf.Acos(Vector3.Dot((Main.player.GetPosition() - caster.GetPosition()).normalized, caster.actionFacing)) < sweep;
	}
	public static bool MinDistance(Unit caster, float distance) {
		return Vector3.Distance(caster.GetPosition(), Main.player.GetPosition()) >= distance;
	}
}
