// Stands in for Unity's Animator (UnityEngine). Its states come from the scene, as the clips would: a name,
// the bool that enters it (or Play), a length, whether it loops, and events that send a message by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    [Serializable]
    public class AnimatorState
    {
        public string name;
        public string boolName;
        public float length = 1f;
        public bool loop;
        /// <summary>A one-shot clip that plays out, its events firing, before a transition leaves it.</summary>
        public bool hasExitTime;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    /// <summary>
    /// A bool turned on enters its state; when the bool of the current state goes off, the first state
    /// whose bool is on is entered, else the first state (the default); a state with exit time is left only
    /// once its clip has played. Looping states repeat their events; others hold their last frame.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public List<AnimatorState> states = new List<AnimatorState>();
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] AnimatorState current;
        [NonSerialized] float stateTime;

        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value && !was && !Holding) { var s = states.FirstOrDefault(x => x.boolName == name); if (s != null) Enter(s); }
        }

        public void Play(string stateName) { var s = states.FirstOrDefault(x => x.name == stateName); if (s != null) Enter(s); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(current?.name);

        void Enter(AnimatorState s) { current = s; stateTime = 0; }

        bool Holding => current != null && current.hasExitTime && stateTime < current.length;

        void Update()
        {
            if (states.Count == 0) return;
            if (current == null || (!Holding && current.boolName != null && !GetBool(current.boolName)))
                Enter(states.FirstOrDefault(s => s.boolName != null && GetBool(s.boolName)) ?? states[0]);
            var state = current;
            float from = stateTime, to = stateTime + Time.deltaTime * speed;
            if (!state.loop && from >= state.length) return;
            stateTime = to;
            for (float lap = 0; lap <= to; lap += state.length)
            {
                foreach (var e in state.events)
                    if (lap + e.time > from && lap + e.time <= to && current == state) SendMessage(e.functionName);
                if (!state.loop) break;
            }
            if (state.loop && stateTime >= state.length && current == state) stateTime %= state.length;
        }
    }
}
