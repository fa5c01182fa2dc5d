// Stand-in for the Unity engine: the Animation and Animator components. Nothing moves but what a
// written clip moves: each keeps the clip or state last played and its time on the game clock
// (Time.time), and its parameters.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Plays named clips. A clip name it does not have yet gets a blank one-second clip
    /// (the clips are art, not written), so every name can be played. With a default clip it plays
    /// that clip by itself, as Unity's "play automatically" does, from the first time its playing
    /// state is read while its object is active (a written clip, from its first frame active).
    /// A written clip moves its objects and calls its events as it plays.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        AnimationClip m_Clip;
        List<AnimationClip> m_Clips = new List<AnimationClip>();
        List<float> m_Speeds = new List<float>();
        string m_Playing;          // the clip playing, null when stopped
        float m_PlayStart;
        string m_Sampled;          // the written clip being sampled, null once it has ended
        float m_SampledTime;       // its time at the last sample (-1 before the first)
        bool m_PlayAutomatically = true;
        bool m_AutoPlayDone;

        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && IndexOf(value.name) < 0)
                {
                    m_Clips.Add(value);
                    m_Speeds.Add(1f);
                }
            }
        }

        public AnimationState this[string name] { get { return new AnimationState(this, Index(name)); } }

        public AnimationClip GetClip(string name) { return m_Clips[Index(name)]; }

        public int GetClipCount() { return m_Clips.Count; }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }

        public bool Play(string animation)
        {
            Index(animation);
            m_Playing = animation;
            m_PlayStart = Time.time;
            m_Sampled = animation;
            m_SampledTime = -1f;
            m_AutoPlayDone = true;
            return true;
        }

        public void Stop()
        {
            m_Playing = null;
            m_Sampled = null;
            m_AutoPlayDone = true;
        }

        /// <summary>True while the clip last played has not run its length (at its state's speed).</summary>
        public bool isPlaying
        {
            get
            {
                AutoPlay();
                if (m_Playing == null) return false;
                int i = IndexOf(m_Playing);
                float speed = Mathf.Abs(m_Speeds[i]);
                if (speed == 0f) return true;
                if ((Time.time - m_PlayStart) * speed < m_Clips[i].length) return true;
                m_Playing = null;
                return false;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerable.Range(0, m_Clips.Count).Select(i => new AnimationState(this, i)).ToList().GetEnumerator();
        }

        /// <summary>Each frame, after the scripts' Update and coroutines: every active Animation
        /// playing a written clip puts its curves' values on its objects and calls the events
        /// that the clip has passed, as Unity samples animations.</summary>
        internal static void SampleAll()
        {
            foreach (Animation a in Engine.LiveObjects().SelectMany(g => g.m_Components).OfType<Animation>().ToArray())
                if (!a.m_Destroyed && a.isActiveAndEnabled) a.Sample();
        }

        void Sample()
        {
            if (m_Clip != null && m_Clip.HasContent) AutoPlay();
            if (m_Sampled == null) return;
            int i = IndexOf(m_Sampled);
            AnimationClip clip = m_Clips[i];
            if (!clip.HasContent) return;
            float time = System.Math.Min((Time.time - m_PlayStart) * Mathf.Abs(m_Speeds[i]), clip.length);
            clip.ApplyCurves(transform, time);
            float from = m_SampledTime;
            m_SampledTime = time;
            if (time >= clip.length) m_Sampled = null;
            foreach (string method in clip.EventsBetween(from, time).ToArray())
                foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
                    if (!b.m_Destroyed) Engine.Send(b, method);
        }

        void AutoPlay()
        {
            if (m_AutoPlayDone || gameObject == null || !gameObject.activeInHierarchy) return;
            m_AutoPlayDone = true;
            if (m_PlayAutomatically && m_Clip != null && isActiveAndEnabled) Play(m_Clip.name);
        }

        int IndexOf(string name) { return m_Clips.FindIndex(c => c != null && c.name == name); }

        int Index(string name)
        {
            int i = IndexOf(name);
            if (i >= 0) return i;
            m_Clips.Add(new AnimationClip { name = name });
            m_Speeds.Add(1f);
            return m_Clips.Count - 1;
        }

        internal float GetSpeed(int index) { return m_Speeds[index]; }

        internal void SetSpeed(int index, float speed) { m_Speeds[index] = speed; }
    }

    /// <summary>One clip of an Animation, as its indexer gives it.</summary>
    public sealed class AnimationState
    {
        readonly Animation m_Owner;
        readonly int m_Index;

        internal AnimationState(Animation owner, int index)
        {
            m_Owner = owner;
            m_Index = index;
        }

        public float speed
        {
            get { return m_Owner.GetSpeed(m_Index); }
            set { m_Owner.SetSpeed(m_Index, value); }
        }
    }

    /// <summary>Keeps the state last played on it (a state lasts one second, the length of its
    /// clip, which is not known here, unless the controller gives its length) and its parameters.
    /// Only the base layer is kept. The game's controllers (art, not here) enter at their "Idle"
    /// state and go back to it: a state played runs once, then the animator is at Idle again (or at
    /// the state that the controller's exit transition names). At Idle, a bool parameter that is
    /// true starts the state that the controller's transition for it names.</summary>
    public class Animator : Behaviour
    {
        const string BaseLayer = "Base Layer.";
        const string EntryState = "Idle";
        const float StateLength = 1f;

        string m_State;            // the current state's name, null before any Play
        float m_StateStart;        // Time.time at which the state's normalized time was 0
        Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, bool> m_Triggers = new Dictionary<string, bool>();

        RuntimeAnimatorController m_Controller;

        /// <summary>A controller given to an animator that has played nothing yet enters at Idle.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                if (value != null && m_State == null) Play(EntryState, -1, 0f);
            }
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        /// <summary>Makes the named state current at the given normalized time (0 = its start).
        /// Without a time (negative infinity), a state already current goes on and another starts.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            string name = stateName != null && stateName.StartsWith(BaseLayer) ? stateName.Substring(BaseLayer.Length) : stateName;
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (name == m_State) return;
                normalizedTime = 0f;
            }
            m_State = name;
            m_StateStart = Time.time - normalizedTime * Length(name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_State == null) return new AnimatorStateInfo(null, 0, StateLength, 0f);
            Advance();
            float length = Length(m_State);
            return new AnimatorStateInfo(m_State, Crc32.Of(BaseLayer + m_State), length, (Time.time - m_StateStart) / length);
        }

        /// <summary>One clip, named after the current state; none before any state was played.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (m_State == null) return new AnimatorClipInfo[0];
            Advance();
            var clip = new AnimationClip { name = m_State };
            clip.m_Length = Length(m_State);
            return new[] { new AnimatorClipInfo(clip) };
        }

        // A state that has run goes back to Idle (or to the state its exit transition names); at
        // Idle a transition whose bool is true starts.
        void Advance()
        {
            if (m_State != EntryState && Time.time - m_StateStart >= Length(m_State))
            {
                m_StateStart += Length(m_State);
                string next;
                m_State = m_Controller != null && m_Controller.m_ExitTransitions.TryGetValue(m_State, out next) ? next : EntryState;
            }
            if (m_State != EntryState || m_Controller == null) return;
            foreach (KeyValuePair<string, string> transition in m_Controller.m_BoolTransitions)
            {
                if (!GetBool(transition.Key)) continue;
                m_State = transition.Value;
                m_StateStart = Time.time;
                return;
            }
        }

        float Length(string state)
        {
            float length;
            return m_Controller != null && m_Controller.m_StateLengths.TryGetValue(state, out length) ? length : StateLength;
        }

        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return m_Bools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetTrigger(string name) { m_Triggers[name] = true; }

        public void ResetTrigger(string name) { m_Triggers[name] = false; }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        readonly int m_FullPathHash;
        readonly float m_Length;
        readonly float m_NormalizedTime;

        internal AnimatorStateInfo(string name, int fullPathHash, float length, float normalizedTime)
        {
            m_Name = name;
            m_FullPathHash = fullPathHash;
            m_Length = length;
            m_NormalizedTime = normalizedTime;
        }

        public int fullPathHash { get { return m_FullPathHash; } }

        public float length { get { return m_Length; } }

        /// <summary>Grows by one per play of the state (its integer part counts the loops).</summary>
        public float normalizedTime { get { return m_NormalizedTime; } }

        /// <summary>True for the state's name or its full path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }
    }

    public struct AnimatorClipInfo
    {
        readonly AnimationClip m_Clip;

        internal AnimatorClipInfo(AnimationClip clip) { m_Clip = clip; }

        public AnimationClip clip { get { return m_Clip; } }
    }
}
