// Stand-in for the Unity engine (UnityEngine): legacy Animation, AnimationState and AnimationClip; nothing moves,
// but a clip plays and finishes on game time (Time.time).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        readonly Animation owner;
        readonly AnimationClip clip;
        float mTime, clock;
        bool mEnabled;

        internal AnimationState(Animation owner, AnimationClip clip)
        {
            this.owner = owner;
            this.clip = clip;
            clock = Time.time;
        }

        public string name { get { return clip.name; } }
        public float length { get { return clip.length; } }
        public float speed { get; set; } = 1f;
        public bool enabled { get { Sync(); return mEnabled; } set { Sync(); mEnabled = value; } }
        public float time { get { Sync(); return mTime; } set { Sync(); mTime = value; } }

        // Brings time up to Time.time: it runs while the state is playing and its Animation is enabled and active.
        // The clip stops (and rewinds) once it passes its end (its start when speed < 0).
        void Sync()
        {
            float now = Time.time;
            if (mEnabled && owner.isActiveAndEnabled)
            {
                mTime += (now - clock) * speed;
                if (speed >= 0f ? mTime >= length : mTime <= 0f)
                {
                    mEnabled = false;
                    mTime = 0f;
                }
            }
            clock = now;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The clips are what Instantiate copies; the states are built from them per instance.
        AnimationClip mClip;
        List<AnimationClip> clipList = new List<AnimationClip>();
        [NonSerialized] List<AnimationState> mStates;

        List<AnimationState> states { get { return mStates ??= clipList.ConvertAll(c => new AnimationState(this, c)); } }

        // The default clip; setting it adds its state (in place of one of the same name) when missing.
        public AnimationClip clip
        {
            get { return mClip; }
            set
            {
                mClip = value;
                if (value == null || clipList.Contains(value)) return;
                int i = clipList.FindIndex(c => c.name == value.name);
                if (i >= 0) { clipList.RemoveAt(i); states.RemoveAt(i); }
                states.Add(new AnimationState(this, value));
                clipList.Add(value);
            }
        }

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

        public bool Play() { return mClip != null && Play(mClip.name); }
        // Every state is on layer 0, so playing one stops the others. A playing state goes on without rewinding.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in states) if (s != state) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            return true;
        }

        public bool isPlaying { get { return states.Exists(s => s.enabled); } }
        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
    }
}
