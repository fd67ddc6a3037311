// Stand-in for Unity's Animator and Animation: nothing moves; they keep their parameters and
// playing state for the scripts that read them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public bool GetBool(string name) { return m_Params.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public int GetInteger(string name) { return m_Params.TryGetValue(name, out var v) && v is int i ? i : 0; }
        /// <summary>
        /// Does nothing here; Unity's Animator switches to the named state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
    }

    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                // Any name gets a state here; Unity gives null for a clip the component lacks.
                if (!m_States.TryGetValue(name, out var s)) m_States[name] = s = new AnimationState { name = name };
                return s;
            }
        }

        public bool isPlaying { get { foreach (var s in m_States.Values) if (s.enabled) return true; return false; } }

        public bool Play(string name)
        {
            foreach (var s in m_States.Values) s.enabled = false;
            this[name].enabled = true;
            return true;
        }
        public void Stop() { foreach (var s in m_States.Values) s.enabled = false; }
    }
}
