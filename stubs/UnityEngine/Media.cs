// Stand-in for Unity's engine (UnityEngine animation, particles, audio): state clocks over placeholder clip lengths, traced plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // One layer; every state's clip is a placeholder ClipLength long.
    public class Animator : Behaviour
    {
        public const float ClipLength = 1f;
        [NonSerialized] string m_State = "";
        [NonSerialized] float m_Time;
        [NonSerialized] bool m_EndSent;
        List<string> m_EndStates = new List<string>(), m_EndMethods = new List<string>();

        // Playing the current state again keeps its time (as Unity does); another state starts from 0.
        public void Play(string stateName)
        {
            if (stateName == m_State) return;
            m_State = stateName;
            m_Time = 0f;
            m_EndSent = false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_State, m_Time / ClipLength);

        // What an animation event at the end of a state's clip would do: SendMessage(methodName) once per play.
        public void SetStateEndEvent(string state, string methodName) { m_EndStates.Add(state); m_EndMethods.Add(methodName); }

        void Update()
        {
            m_Time += Time.deltaTime;
            if (m_EndSent || m_Time < ClipLength) return;
            m_EndSent = true;
            string state = m_State;
            for (int i = 0; i < m_EndStates.Count; i++)
                if (m_EndStates[i] == state) SendMessage(m_EndMethods[i]);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string name, float normalizedTime) { m_Name = name; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) => name == m_Name || name == "Base Layer." + m_Name;
    }

    // A play is traced as "particle: <object name>"; with playOnAwake it plays when its object wakes (a prefab's copy).
    // Play again in the frame its play started (on awake, say) is the same play.
    public class ParticleSystem : Component
    {
        public bool playOnAwake;
        [NonSerialized] int m_Frame = -1;
        void Awake() { if (playOnAwake) Play(); }
        public void Play()
        {
            if (m_Frame == Time.frameCount) return;
            m_Frame = Time.frameCount;
            EngineHost.Trace("particle: " + name);
        }
    }

    public class AudioClip : Object
    {
        public float length => 1f;
        public AudioClip(string name) { this.name = name; }
    }

    // Plays are traced as "sound: <clip name>"; isPlaying holds while a clip runs (a looping clip until Stop).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_End;

        public bool isPlaying => m_Playing && (loop || Time.time < m_End);

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_End = Time.time + clip.length;
            EngineHost.Trace("sound: " + clip.name);
        }

        public void Stop() => m_Playing = false;
    }
}
