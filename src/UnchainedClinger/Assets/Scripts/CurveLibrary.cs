/*
 * Holds shaping curves for AI scores.
 */
using UnityEngine;

public class CurveLibrary {
	public static float Linear(float input, float slope, float intercept = 0f) {
		return intercept + input * slope;
	}
}
