/*
 * Combines several clamped factors into one 0 to 1 score, which the score functions use to rate AI
 * strategies.
 */
using UnityEngine;

public struct AIScoreEntry {
	public float weight;
	public float value;
	public AIScoreEntry(float value, float weight = 1f) {
		this.weight = weight;
		this.value = value;
	}
}
public class AIScore {
	/// <summary>
	/// Weights are normalized in place in the passed array, so the result is a weighted average of
	/// the values after each is clamped to 0..1.
	/// </summary>
	public static float Score(float dampening, params AIScoreEntry[] entries) {
		//normalize weights
		float totalWeight = 0f;
		// Because dampening is clamped as well, the final score never leaves the range 0..1.
		dampening = Mathf.Clamp(dampening, 0, 1);
		for (int i = 0; i < entries.Length; i++) {
			totalWeight += entries[i].weight;
		}
		for (int i = 0; i < entries.Length; i++) {
			entries[i].weight /= totalWeight;
		}
		//calculate weighted value sum
		float result = 0f;
		for (int i = 0; i < entries.Length; i++) {
			result += entries[i].weight * Mathf.Clamp(entries[i].value, 0, 1);
		}
		return dampening * result;
	}
}
