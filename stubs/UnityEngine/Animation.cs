// Stand-in for Unity's legacy Animation component (UnityEngine): a state per clip that advances
// by its speed while it plays; a clip that doesn't loop stops, rewound, at its length.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
        public bool loop;
        public AnimationClip(string name, float length, bool loop) { this.name = name; this.length = length; this.loop = loop; }
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float time;
        public float speed = 1f;
        public bool enabled;
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        List<AnimationState> m_states = new List<AnimationState>();

        public void AddClip(AnimationClip clip, string newName)
        {
            m_states.Add(new AnimationState { clip = clip, name = newName });
        }

        public AnimationState this[string name] { get { return m_states.FirstOrDefault(s => s.name == name); } }

        public bool isPlaying { get { return m_states.Any(s => s.enabled); } }

        /// <summary>Plays the state and stops the others.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
                return false;
            foreach (AnimationState other in m_states)
                if (other != state)
                    Rewind(other);
            state.enabled = true;
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f); }

        /// <summary>Fades the state in from where it is and the others out; here they stop at once.</summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null)
                Rewind(state);
        }

        static void Rewind(AnimationState state)
        {
            state.enabled = false;
            state.time = 0f;
        }

        /// <summary>Poses the model at the playing states' times; nothing is drawn here, so nothing changes.</summary>
        public void Sample() { }

        internal void Advance(float deltaTime)
        {
            if (!enabled)
                return;
            foreach (AnimationState state in m_states.Where(s => s.enabled))
            {
                state.time += deltaTime * state.speed;
                if (!state.clip.loop && state.time >= state.clip.length)
                    Rewind(state);
            }
        }

        internal override void OnCloned()
        {
            m_states = m_states.Select(s => new AnimationState { clip = s.clip, name = s.name, speed = s.speed }).ToList();
        }

        public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
    }
}
