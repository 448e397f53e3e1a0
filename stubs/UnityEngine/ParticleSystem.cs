// Stand-in for the Unity engine (UnityEngine): ParticleSystem and the legacy ParticleAnimator, plain state (no
// particles).
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Components get no Awake here, so playOnAwake counts the system as started when it was created,
        // until the first Play or Stop. A system loops: it plays until stopped.
        [NonSerialized] bool started, touched;

        public bool playOnAwake { get; set; } = true;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;

        public void Play() { started = touched = true; }
        public void Stop() { started = false; touched = true; }

        public bool isPlaying { get { return started || !touched && playOnAwake; } }
        public bool isStopped { get { return !isPlaying; } }
    }

    public class ParticleAnimator : Component
    {
        Color[] colors = { Color.white, Color.white, Color.white, Color.white, Color.white };

        // As Unity, five keys; get and set copy the array.
        public Color[] colorAnimation
        {
            get { return (Color[])colors.Clone(); }
            set { colors = (Color[])value.Clone(); }
        }
    }
}
