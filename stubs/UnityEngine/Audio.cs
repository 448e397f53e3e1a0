// Stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource, plain state on game time (nothing heard).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds; the prefab/asset loader sets it.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        // Playing is judged from Time.time: a Play lasts clip.length unless loop.
        // Components get no Awake here, so playOnAwake counts the source as started when it was created,
        // until the first Play or Stop.
        [NonSerialized] float start = Time.time, oneShotEnd = float.NegativeInfinity;
        [NonSerialized] bool started, touched;

        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        public void Play() { start = Time.time; started = touched = true; }
        public void Stop() { started = false; touched = true; oneShotEnd = float.NegativeInfinity; }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
        }

        public bool isPlaying
        {
            get
            {
                if (Time.time < oneShotEnd) return true;
                if (!(started || !touched && playOnAwake) || clip == null) return false;
                return loop || Time.time < start + clip.length;
            }
        }
    }
}
