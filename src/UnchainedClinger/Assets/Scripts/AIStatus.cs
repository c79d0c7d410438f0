/*
 * Connects AI decision making to the InputSource interface. Behavior scores its strategies on a
 * fixed time step, keeps the output of the best one as a Command, and answers input queries from
 * that Command. AIStatus gives strategies their caster, a pathing agent and per-status random-walk
 * values. EasedInputSource smooths the movement axes of another source, and PlayerInput reads the
 * keyboard and mouse.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIStatus {
	public Unit caster;
	public PathingAgent agent;
	/// <summary>
	/// Each conversion builds a new AIStatus with an empty stochasticValues, but the pathing agent
	/// comes from the static per-unit table.
	/// </summary>
	public static implicit operator AIStatus(Unit U) {
		return new AIStatus(U);
	}
	/// <summary>
	/// Holds StochasticAdd values by key for this AIStatus only.
	/// </summary>
	private Dictionary<string, float> stochasticValues = new Dictionary<string, float>();
	public AIStatus(Unit caster) {
		this.caster = caster;
		if(!agents.ContainsKey(caster)) {
			agents.Add(caster, new PathingAgent(caster.GetCollisionAgent().GetColliderRadius(), caster.GetCollisionAgent()));
		}
		agent = agents[caster];
	}
	public float GetReactionTime() {
		return caster.GetReactionTime();
	}
	/// <summary>
	/// On the first call for a key the value starts at initialValue, then change is added and the
	/// sum is clamped. Each call is one step of a bounded random walk; with initial 0.5, change 0.2
	/// and max 0.6, it returns 0.6.
	/// </summary>
	public float StochasticAdd(string key, float initialValue, float change, float min, float max) {
		if(!stochasticValues.ContainsKey(key)) {
			stochasticValues[key] = initialValue;
		}
		stochasticValues[key] = Mathf.Clamp(stochasticValues[key] + change, min, max);
		return stochasticValues[key];
	}
	/// <summary>
	/// Shared by every AIStatus, so each unit is given exactly one PathingAgent.
	/// </summary>
	private static Dictionary<Unit, PathingAgent> agents = new Dictionary<Unit, PathingAgent>();
}
public class Behavior : InputSource {
	private float[] lastScores;
	private Strategy[] strategies;
	private Command plannedInput;
	private System.DateTime lastTryThinkTime;
	private float elapsedTime;
	private float thinkDelay = 0.02f;
	public Behavior(params Strategy[] strategies) {
		this.strategies = strategies;
		lastTryThinkTime = System.DateTime.UtcNow;
	}
	/// <summary>
	/// A strategy that fails a predicate scores -1, so it can't be picked because max starts at -1
	/// and the comparison is strict. When scores tie, the earlier strategy wins.
	/// </summary>
	public void Think() {
		float[] scores = new float[strategies.Length];
		for (int i = 0; i < strategies.Length; i++) {
			scores[i] = strategies[i].GetScore();
		}
		Strategy bestStrat = null;
		float max = -1;
		string output = "";
		for(int i = 0; i < strategies.Length; i++) {
			float score = scores[i];
			output += score.ToString("F2") + " ";
			if(score > max) {
				max = score;
				bestStrat = strategies[i];
			}
		}
		lastScores = scores;
		plannedInput = bestStrat.GetOutput();
	}
	/// <summary>
	/// Real time is accumulated and Think runs once for each full 0.02 seconds. After a 0.05 second
	/// gap it runs twice and carries 0.01; after a shorter gap than 0.02 it doesn't run and the
	/// previous plan is kept.
	/// </summary>
	private void TryThink() {
		System.DateTime thisTime = System.DateTime.UtcNow;
		elapsedTime += (float) (thisTime - lastTryThinkTime).TotalSeconds;
		lastTryThinkTime = thisTime;
		while(elapsedTime > thinkDelay) {
			elapsedTime -= thinkDelay;
			Think();
		}
	}
	public bool GetPrimaryInput() {
		TryThink();
		return plannedInput.type == Command.Type.Primary;
	}
	public bool GetSecondaryInput() {
		TryThink();
		return plannedInput.type == Command.Type.Secondary;
	}
	public Vector3 GetControlAxes() {
		TryThink();
		// A movement command's target is used as a movement vector, not as a position.
		return plannedInput.type == Command.Type.Movement ? plannedInput.target : Vector3.zero;
	}
	public Vector3 GetActionTarget() {
		TryThink();
		return plannedInput.target;
	}
	public float[] GetLastScores() {
		return lastScores;
	}
	public Strategy[] GetStrategies() {
		return strategies;
	}
}
public struct Command {
	public enum Type {Primary, Secondary, Movement}
	public Vector3 target;
	public Type type;
	public Command(Type type, Vector3 target) {
		this.type = type;
		this.target = target;
	}
}
public class EasedInputSource : InputSource {
	private InputSource baseInput;
	private float acceleration;
	private System.DateTime lastTime;
	private Vector3 lastAxes;
	public EasedInputSource(InputSource baseInput, float acceleration) {
		this.baseInput = baseInput;
		this.acceleration = acceleration;
		lastTime = System.DateTime.UtcNow;
		lastAxes = Vector3.zero;
	}
	/// <summary>
	/// Explicit interface implementation, so these methods can only be called through an
	/// InputSource reference.
	/// </summary>
	Vector3 InputSource.GetControlAxes() {
		System.DateTime timeNow = System.DateTime.UtcNow;
		float dT = (float) (timeNow - lastTime).TotalSeconds;
		lastTime = timeNow;
		Vector3 targetAxes = baseInput.GetControlAxes();
		Vector3 diff = targetAxes - lastAxes;
		// Moves at most acceleration times dT toward the base axes per call; at acceleration 10
		// and 0.02 seconds that is 0.2. When there is no difference, normalized is zero and the
		// axes stay the same.
		lastAxes += diff.normalized * Mathf.Min(diff.magnitude, acceleration * dT);
		return lastAxes;
	}
	Vector3 InputSource.GetActionTarget() {
		return baseInput.GetActionTarget();
	}
	bool InputSource.GetPrimaryInput() {
		return baseInput.GetPrimaryInput();
	}
	bool InputSource.GetSecondaryInput() {
		return baseInput.GetSecondaryInput();
	}
	public InputSource GetBaseInput() {
		return baseInput;
	}
}
public class DummyInput : InputSource {
	public Vector3 GetControlAxes() {
		return Vector3.zero;
	}
	public Vector3 GetActionTarget() {
		return Vector3.zero;
	}
	public bool GetPrimaryInput() {
		return false;
	}
	public bool GetSecondaryInput() {
		return false;
	}
}
public class PlayerInput : InputSource {
	/// <summary>
	/// The shared player input is eased, so movement ramps up at 10 units per second.
	/// </summary>
	public static InputSource instance = new EasedInputSource(new PlayerInput(), 10f);
	public Vector3 GetControlAxes() {
		if (PlayerRing.instance.transferTarget != null) {
			return Vector3.zero;
		}
		Vector3 controlAxesRaw = Vector3.zero;
		if (Input.GetKey(KeyCode.W)) {
			controlAxesRaw += Vector3.forward;
		}
		if (Input.GetKey(KeyCode.S)) {
			controlAxesRaw += Vector3.back;
		}
		if (Input.GetKey(KeyCode.A)) {
			controlAxesRaw += Vector3.left;
		}
		if (Input.GetKey(KeyCode.D)) {
			controlAxesRaw += Vector3.right;
		}
		// Opposite keys cancel out, and normalizing keeps diagonals at unit length. The 45 degree
		// rotation about Y turns the key directions in the world.
		return Quaternion.Euler(0f, 45, 0f) * controlAxesRaw.normalized;
	}
	public Vector3 GetActionTarget() {
		return InputLibrary.MouseGroundPosition();
	}
	public bool GetPrimaryInput() {
		if (PlayerRing.instance.transferTarget != null) {
			return false;
		}
		return Input.GetMouseButton(0);
	}
	public bool GetSecondaryInput() {
		if (PlayerRing.instance.transferTarget != null) {
			return false;
		}
		return Input.GetMouseButton(1);
	}
	public void UpdateState() {

	}
}
public class Strategy {
	public delegate Command Output(AIStatus status);
	public delegate float Score(AIStatus status);
	public delegate bool AIPredicate(AIStatus status);
	public delegate Command NoStatusOutput();
	public delegate float NoStatusScore();
	public delegate bool NoStatusPredicate();
	public string name;
	private AIStatus status;
	private Output function;
	private NoStatusOutput otherFunction;
	private Score score;
	private NoStatusScore otherScore;
	private AIPredicate[] predicates;
	private NoStatusPredicate[] otherPredicates;
	public Strategy(string name, AIStatus status, Output function, Score score, params AIPredicate[] predicates) {
		this.name = name;
		this.status = status;
		this.function = function;
		this.predicates = predicates;
		this.score = score;
	}
	public Strategy(string name, NoStatusOutput function, NoStatusScore score, params NoStatusPredicate[] predicate) {
		this.name = name;
		this.otherFunction = function;
		this.status = null;
		this.otherScore = score;
		this.otherPredicates = predicate;
	}
	public Command GetOutput() {
		return otherFunction != null ? otherFunction() : function(status);
	}
	/// <summary>
	/// Every predicate is evaluated even after one fails. The no-status predicate set is used
	/// whenever it is non-null, including when it is empty.
	/// </summary>
	public float GetScore() {
		bool valid = true;
		if (otherPredicates != null) {
			for (int i = 0; i < otherPredicates.Length; i++) {
				if (!otherPredicates[i]()) {
					valid = false;
				}
			}
		} else {
			for (int i = 0; i < predicates.Length; i++) {
				if (!predicates[i](status)) {
					valid = false;
				}
			}
		}
		// Any failed predicate gives -1, which Behavior.Think treats as never selectable.
		return !valid ? -1 : (otherScore != null ? otherScore() : score(status));
	}
}
