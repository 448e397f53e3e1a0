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
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState : TrackedReference
    {
        readonly Animation owner;
        float mTime, clock;
        bool mEnabled;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip.wrapMode;
            clock = Time.time;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float length { get { return clip.length; } }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool enabled { get { Sync(); return mEnabled; } set { Sync(); mEnabled = value; } }
        public float time { get { Sync(); return mTime; } set { Sync(); mTime = value; } }
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        // Brings time up to Time.time: it runs while the state is playing and its Animation is enabled and active.
        // A clip that does not loop stops (and rewinds) once it passes its end (its start when speed < 0).
        void Sync()
        {
            float now = Time.time;
            if (mEnabled && owner.isActiveAndEnabled)
            {
                mTime += (now - clock) * speed;
                if (wrapMode != WrapMode.Loop && wrapMode != WrapMode.PingPong && wrapMode != WrapMode.ClampForever
                    && (speed >= 0f ? mTime >= length : mTime <= 0f))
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
        // The clips and state names are what Instantiate copies; the states are built from them per instance.
        AnimationClip mClip;
        List<AnimationClip> clipList = new List<AnimationClip>();
        List<string> nameList = new List<string>();
        [NonSerialized] List<AnimationState> mStates;

        List<AnimationState> states
        {
            get
            {
                if (mStates == null)
                {
                    mStates = new List<AnimationState>();
                    for (int i = 0; i < clipList.Count; i++) mStates.Add(new AnimationState(this, clipList[i], nameList[i]));
                }
                return mStates;
            }
        }

        // The default clip; setting it adds its state when missing.
        public AnimationClip clip
        {
            get { return mClip; }
            set
            {
                mClip = value;
                if (value != null && !clipList.Contains(value)) AddClip(value, value.name);
            }
        }
        // The clips of the states (a prefab sets them).
        public AnimationClip[] clips
        {
            get { return clipList.ToArray(); }
            set
            {
                clipList.Clear();
                nameList.Clear();
                mStates = null;
                if (value != null) foreach (AnimationClip c in value) if (c != null) AddClip(c, c.name);
                if (mClip != null) clip = mClip;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = nameList.IndexOf(newName);
            if (i >= 0) { clipList.RemoveAt(i); nameList.RemoveAt(i); states.RemoveAt(i); }
            clipList.Add(clip);
            nameList.Add(newName);
            states.Add(new AnimationState(this, clip, newName));
        }

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return mClip != null && Play(mClip.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        // Every state is on layer 0, so both modes stop the others. A playing state goes on without rewinding.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in states) if (s != state) { s.enabled = false; s.time = 0f; }
            state.weight = 1f;
            state.enabled = true;
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        // Stopping rewinds, as Unity.
        public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) { s.enabled = false; s.time = 0f; }
        }
        public void Rewind() { foreach (AnimationState s in states) s.time = 0f; }
        public void Rewind(string name)
        {
            AnimationState s = this[name];
            if (s != null) s.time = 0f;
        }
        public void Sample() { }

        public bool isPlaying { get { return states.Exists(s => s.enabled); } }
        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
    }
}
