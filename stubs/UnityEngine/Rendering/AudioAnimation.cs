// Plain stand-in for the Unity engine (audio and animation): sources, clips, animators keep
// their values and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Stays true until Pause or Stop, unlike Unity, where it turns false when a non-looping
        /// clip finishes.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> m_parameters;
        Dictionary<string, object> Parameters => m_parameters ?? (m_parameters = new Dictionary<string, object>());
        public bool GetBool(string name) => Parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetBool(string name, bool value) => Parameters[name] = value;
        public int GetInteger(string name) => Parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        public void SetInteger(string name, int value) => Parameters[name] = value;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }
}
