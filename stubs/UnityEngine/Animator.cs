// Stand-in for the Unity engine: Animator with parameters, states, triggers and timed cross-fades. Nothing is posed;
// there is no controller graph, so a set trigger stays set until ResetTrigger.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        class State { public float length = 1f; public string speedParameter; }

        readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
        readonly Dictionary<string, State> states = new Dictionary<string, State>();
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly HashSet<string> setTriggers = new HashSet<string>();

        public float speed = 1f;
        // The state playing (the source while cross-fading), and the state being faded to, if any.
        public string currentState { get; private set; }
        public string nextState { get; private set; }
        public IReadOnlyCollection<string> triggers => setTriggers;
        float currentTime, nextTime, transitionLeft;

        public AnimatorControllerParameter[] parameters => parameterList.ToArray();

        // Creation hooks for the start: what the animator controller asset would hold.
        public void AddParameter(string name, AnimatorControllerParameterType type) =>
            parameterList.Add(new AnimatorControllerParameter { name = name, type = type });
        // A state of `length` seconds, its playback rate multiplied by the float parameter speedParameter if given.
        // The first state added is the default state.
        public void AddState(string name, float length = 1f, string speedParameter = null)
        {
            states[name] = new State { length = length, speedParameter = speedParameter };
            if (currentState == null)
                currentState = name;
        }

        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out float v) ? v : 0f;
        public void SetTrigger(string name) => setTriggers.Add(name);
        public void ResetTrigger(string name) => setTriggers.Remove(name);

        public void Play(string stateName)
        {
            currentState = StateName(stateName);
            currentTime = 0f;
            nextState = null;
            transitionLeft = 0f;
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration)
        {
            if (fixedTransitionDuration <= 0f || currentState == null)
            {
                Play(stateName);
                return;
            }
            nextState = StateName(stateName);
            nextTime = 0f;
            transitionLeft = fixedTransitionDuration;
        }

        public bool IsInTransition(int layerIndex) => nextState != null;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { normalizedTime = currentTime };

        private void Update()
        {
            float dt = Time.deltaTime * speed;
            currentTime += Rate(currentState) * dt;
            if (nextState == null)
                return;
            nextTime += Rate(nextState) * dt;
            transitionLeft -= dt;
            if (transitionLeft <= 0f)
            {
                currentState = nextState;
                currentTime = nextTime;
                nextState = null;
            }
        }

        // Unity accepts "Layer.State" paths as well as bare state names; only the base layer exists here.
        static string StateName(string name) => name.StartsWith("Base Layer.") ? name.Substring("Base Layer.".Length) : name;

        State Find(string name) => name != null && states.TryGetValue(name, out State s) ? s : new State();

        float Rate(string name)
        {
            State s = Find(name);
            return (s.speedParameter == null ? 1f : GetFloat(s.speedParameter)) / s.length;
        }
    }
}
