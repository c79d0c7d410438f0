/*
 * Computes positions and movement vectors for AI commands and checks. Movement helpers route
 * through the caster's PathingAgent, surround movement adds a sideways push from other nearby
 * enemies, and TryDirections searches a fan of directions for a clear line.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetLibrary {
	public static Vector3 TargetAwayFromPlayer(Unit caster, float jitterRange) {
		// Adding the caster-minus-player offset again gives a point mirrored away from the player,
		// then random jitter is applied on X and Z.
		return caster.transform.position + (caster.transform.position - Main.player.GetPosition()) 
			+ new Vector3(Random.Range(-jitterRange, jitterRange), 0f, Random.Range(-jitterRange, jitterRange));
	}
	public static Vector3 TargetSecondaryForBackstab(Unit caster, float sideRange = 2f) {
		Vector3 toPlayer = Main.player.GetPosition() - caster.transform.position;
		// The cross product with up is a horizontal vector at right angles to the line to the
		// player, and a random sign picks the side.
		return Main.player.GetPosition() + Vector3.Cross(toPlayer, Vector3.up).normalized * (Random.value < 0.5f ? 1 : -1) * sideRange;
	}
	public static Vector3 PlayerPos() {
		return Main.player.GetPosition();
	}
	public static Vector3 MoveToPlayerPos(AIStatus status) {
		return status.agent.GetPathingMovement(Main.player.transform);
	}
	public static Vector3 StayAtRange(AIStatus status, float range = 6f, float buffer = 0.33f) {
		float dist = Vector3.Distance(Main.player.GetPosition(), status.caster.transform.position);
		// With the defaults the band is 5.67 to 6.33 units. Outside the band the caster
		// approaches, inside it the caster paths to a point one unit further from the player, and
		// within the band it returns zero.
		if (dist > range + buffer) {
			return MoveToPlayerPos(status);
		} else if (dist < range - buffer) {
			return status.agent.GetPathingMovement(status.caster.transform.position + (status.caster.transform.position - PlayerPos()).normalized);
		} else {
			return Vector3.zero;
		}
	}
	public static Vector3 SurroundPressureVector(Unit caster) {
		List<Unit> enemies = Main.FilterEnemiesByDistance(caster.transform.position, 30f);
		Vector3 result = Vector3.zero;
		foreach (Unit enemy in enemies) {
			if (enemy != caster) {
				// Dividing by the distance makes each other enemy add a unit vector pointing away
				// from it, whatever its distance within the 30-unit filter.
				result += (caster.transform.position - enemy.transform.position)
					/ Vector3.Distance(caster.transform.position, enemy.transform.position);
			}
		}
		return result.normalized;
	}
	public static Vector3 SurroundMovementVector(AIStatus status) {
		Vector3 pressureVector = SurroundPressureVector(status.caster);
		Vector3 tangent = Vector3.Cross(status.caster.transform.position - Main.player.GetPosition(), Vector3.up).normalized;
		// Keeps only the part of the push that is tangent to a circle around the player, so the
		// caster spreads sideways without changing range.
		return Vector3.Dot(pressureVector, tangent) * tangent;
	}
	public static Vector3 StayAtRangeSurround(AIStatus status, float range = 6f, float buffer = 0.33f) {
		Vector3 basic = StayAtRange(status, range, buffer);
		if (basic.magnitude > 0f) {
			return basic;
		} else {
			Vector3 surround = SurroundMovementVector(status);
			// Surround movement runs only when StayAtRange returns zero, and a projected push of
			// 0.15 or less gives no movement.
			return surround.magnitude > 0.15f ? status.agent.GetPathingMovement(status.caster.transform.position + surround.normalized) : Vector3.zero;
		}
	}
	public static Vector3 TargetPlayerWithJitter(float jitterRange) {
		return Main.player.GetPosition() + new Vector3(Random.Range(-jitterRange, jitterRange), 0f, Random.Range(-jitterRange, jitterRange));
	}
	public static Vector3 GetClosestPathable(Unit caster, Vector3 pos) {
		return Pathing.instance.GetClosestPoint(pos, caster.GetCollisionAgent().GetColliderRadius()).pos;
	}
	public static bool CheckStraightPathToPlayer(Unit caster, float distance) {
		return Pathing.DirectPathIsPathable(caster.transform.position, caster.transform.position 
			+ (Main.player.GetPosition() - caster.transform.position).normalized * distance, caster.GetCollisionAgent().GetColliderRadius());
	}
	public static Vector3 TargetPlayer(float timeHorizon) {
		return Main.player.GetPosition() + Main.player.GetExpectedTravel(timeHorizon);
	}
	public static Vector3 TryDirections(Unit caster, Vector3 startPos, int numDirectionsEachSide, float distance) {
		Vector3 left, right;
		left = right = (startPos - caster.transform.position).normalized;
		// Directions fan out to both sides in equal steps that end at 180 degrees; with 5 per side
		// the steps are 45 degrees. The first pass tries the starting direction twice. If no
		// direction clears, startPos is returned.
		float stepAngle = 180f / (numDirectionsEachSide - 1);
		float radius = caster.GetCollisionAgent().GetColliderRadius();
		for (int i = 0; i < numDirectionsEachSide; i++) {
			Vector3 leftTarget = caster.transform.position + left * distance;
			if (Pathing.DirectPathHasNoHoles(caster.transform.position, leftTarget, radius)) {
				return leftTarget;
			}
			Vector3 rightTarget = caster.transform.position + right * distance;
			if (Pathing.DirectPathHasNoHoles(caster.transform.position, rightTarget, radius)) {
				return rightTarget;
			}
			left = Quaternion.Euler(0f, stepAngle, 0f) * left;
			right = Quaternion.Euler(0f, -stepAngle, 0f) * right;
		}
		return startPos;
	}
}
