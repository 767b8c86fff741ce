// Stand-in for the engine's animation: Animator keeps its parameters and the state asked for, times it, and runs the state behaviours; nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public bool isLooping { get; set; }
    }

    // One state of a controller: its clip, where it goes when the clip ends, the behaviours on it.
    public class AnimatorControllerState
    {
        public string name;
        public AnimationClip clip;
        public string nextOnEnd;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    // What a controller asset holds: the states, the first one, and the transitions a trigger fires (from a state, or from any when from is null).
    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorControllerState> states = new List<AnimatorControllerState>();
        public string defaultState;
        public List<(string from, string trigger, string to)> triggerTransitions = new List<(string, string, string)>();

        public AnimationClip[] animationClips
        {
            get { var l = new List<AnimationClip>(); foreach (var s in states) if (s.clip != null) l.Add(s.clip); return l.ToArray(); }
        }
        internal AnimatorControllerState Find(string stateName)
        {
            foreach (var s in states) if (s.name == stateName || "Base Layer." + s.name == stateName) return s;
            return null;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name) => stateName != null && (name == stateName || name == "Base Layer." + stateName);
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> live = new List<Animator>();
        static bool hooked;

        // Runtime state: a copy made by Instantiate starts afresh, as in the engine.
        [NonSerialized] Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] string state;
        [NonSerialized] float stateLength = 1f, stateTime;
        [NonSerialized] bool entered;
        RuntimeAnimatorController controller;
        float _speed = 1f;

        public float speed { get => _speed; set => _speed = value; }
        public bool isInitialized => isActiveAndEnabled;
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; state = null; entered = false; }
        }

        public Animator()
        {
            lock (live)
            {
                live.Add(this);
                if (!hooked) { hooked = true; EngineLoop.BeforeFrame += TickAll; }
            }
        }

        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFFu;
            foreach (char ch in name)
            {
                c ^= (byte)ch;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            return (int)(c ^ 0xFFFFFFFFu);
        }

        // Parameters: a trigger is a bool that stays set until a transition uses it or ResetTrigger.
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); FireTrigger(name); }
        /// <summary>
        /// Setting a trigger by id only stores it, so a transition waits for the next tick, while
        /// SetTrigger by name fires at once; in Unity both are checked in the animator's next
        /// update.
        /// </summary>
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => parameters[id] = false;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        /// <summary>
        /// Any id is stored, whatever the controller defines; Unity logs a warning for a parameter
        /// the controller lacks and stores nothing.
        /// </summary>
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => parameters.TryGetValue(id, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        /// <summary>
        /// The layer is ignored and the new state is entered at once, running its enter and exit
        /// behaviours inside this call; in Unity, Play takes effect on the animator's next update.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var s = controller?.Find(stateName);
            if (controller != null && controller.states.Count > 0 && s == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            Enter(s?.name ?? stateName);
            stateTime = normalizedTime * stateLength;
        }
        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            Play(stateName, layer, 0f);
            if (state == (controller?.Find(stateName)?.name ?? stateName)) stateTime = fixedTime;
        }

        /// <summary>
        /// Always false, since states switch at once here with no blend; in Unity this is true
        /// while a transition runs.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;

        /// <summary>
        /// The layer index is ignored, as this stub has a single layer, and Unity keeps one state
        /// per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureEntered();
            var s = controller?.Find(state ?? "");
            return new AnimatorStateInfo
            {
                stateName = state, length = stateLength, loop = s?.clip != null && s.clip.isLooping,
                normalizedTime = stateLength > 0 ? stateTime / stateLength : 0f
            };
        }

        // A set trigger is used by the first transition it fires from the current state; it waits while the animator is off.
        void FireTrigger(string trigger)
        {
            if (controller == null || !isActiveAndEnabled) return;
            EnsureEntered();
            foreach (var t in controller.triggerTransitions)
                if ((trigger == null ? GetBool(t.trigger) : t.trigger == trigger) && (t.from == null || t.from == state))
                {
                    ResetTrigger(t.trigger);
                    Enter(t.to);
                    return;
                }
        }

        void EnsureEntered()
        {
            if (entered || controller == null || controller.defaultState == null) return;
            Enter(controller.defaultState);
        }

        void Enter(string stateName)
        {
            if (entered && state != null) Call(state, (b, i) => b.OnStateExit(this, i, 0));
            state = stateName; stateTime = 0; entered = true;
            var s = controller?.Find(stateName);
            stateLength = s?.clip != null ? s.clip.length : 1f;
            Call(state, (b, i) => b.OnStateEnter(this, i, 0));
        }

        void Call(string stateName, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            var s = controller?.Find(stateName);
            if (s == null) return;
            // The behaviour objects on the controller's state are called directly, so animators
            // sharing a controller share them; Unity gives each animator its own copies.
            foreach (var b in s.behaviours.ToArray()) call(b, GetCurrentAnimatorStateInfo(0));
        }

        void Tick(float dt)
        {
            EnsureEntered();
            FireTrigger(null);
            if (state == null) return;
            stateTime += dt * _speed;
            Call(state, (b, i) => b.OnStateUpdate(this, i, 0));
            var s = controller?.Find(state);
            if (s != null && s.nextOnEnd != null && stateTime >= stateLength) Enter(s.nextOnEnd);
        }

        static void TickAll()
        {
            Animator[] all;
            lock (live) { live.RemoveAll(a => a.destroyed); all = live.ToArray(); }
            foreach (var a in all)
            {
                if (!a.isActiveAndEnabled) continue;
                try { a.Tick(Time.deltaTime); }
                catch (Exception e) { EngineLoop.Report(e, a); }
            }
        }
    }
}
