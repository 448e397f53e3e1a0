// Stand-in for the Unity engine (UnityEngine): Behaviour (enabled) and MonoBehaviour (scripts and coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Only a MonoBehaviour's enabled change reaches Engine.EnabledChanged, and setting the value
    /// it already has does nothing.
    /// </summary>
    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour b) Engine.EnabledChanged(b);
            }
        }
        public bool isActiveAndEnabled { get { return enabledValue && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state: Awake done, OnEnable in effect (cleared by OnDisable), Start done.
        [NonSerialized] internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go == null || !go.inScene || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, routine); }
    }
}
