/*
 * Builds the Commands that strategies return. Attack commands target the player's position, and
 * movement commands carry a movement vector that Behavior hands out as control axes.
 */
using UnityEngine;

public class CommandLibrary {
	public static Command Wait() {
		return new Command(Command.Type.Movement, Vector3.zero);
	}
	public static Command Attack(Unit caster) {
		// When the primary action is neither ready nor channeling, this falls back to the same
		// zero-movement command as Wait.
		if(!caster.PrimaryAction.ReadyOrChannel())
			return new Command(Command.Type.Movement, Vector3.zero);
		return new Command(Command.Type.Primary, TargetLibrary.PlayerPos());
	}
	public static Command LeadingAttack(Unit caster, float timeHorizon) {
		if(!caster.PrimaryAction.ReadyOrChannel())
			return new Command(Command.Type.Movement, Vector3.zero);
		// Aims at where the player is expected to be after timeHorizon.
		return new Command(Command.Type.Primary, TargetLibrary.TargetPlayer(timeHorizon));
	}
	/// <summary>
	/// No readiness check, so holding continues whatever the action's stage.
	/// </summary>
	public static Command HoldAttack(Unit caster) {
		return new Command(Command.Type.Primary, TargetLibrary.PlayerPos());
	}
	public static Command MoveToPlayer(AIStatus status) {
		return new Command(Command.Type.Movement, TargetLibrary.MoveToPlayerPos(status));
	}
	public static Command StayAtRange(AIStatus status) {
		return new Command(Command.Type.Movement, TargetLibrary.StayAtRange(status));
	}
	public static Command StayAtRangeSurround(AIStatus status) {
		return new Command(Command.Type.Movement, TargetLibrary.StayAtRangeSurround(status));
	}
}
