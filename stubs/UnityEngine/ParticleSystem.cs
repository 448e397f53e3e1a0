// Stand-in for the Unity engine (UnityEngine): ParticleSystem and the legacy ParticleAnimator, plain state on game
// time (no particles).
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Components get no Awake here, so playOnAwake counts the system as started when it was created,
        // until the first Play or Stop. A run ends duration + startLifetime after Play unless loop.
        [NonSerialized] float start = Time.time;
        [NonSerialized] bool started, touched;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;

        public void Play() { if (!isPlaying) start = Time.time; started = touched = true; }
        public void Stop() { started = false; touched = true; }
        // Removes the live particles: a run that no longer emits ends now.
        public void Clear() { if (isPlaying && !loop && Time.time >= start + duration) Stop(); }

        public bool isPlaying
        {
            get { return (started || !touched && playOnAwake) && (loop || Time.time < start + duration + startLifetime); }
        }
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
