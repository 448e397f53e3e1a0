// Stand-in for the Unity engine (UnityEngine): the host API that steps frames and sets input, and the engine core.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Host lets a test or tool drive the engine: it resets all static state, steps frames of a
    /// chosen dt, queues input, GUI clicks and scene builders, and collects log lines. Engine keeps
    /// the scene's objects and live behaviours, finds lifecycle methods by reflection, caches them
    /// per type, and logs any exception a call throws instead of passing it on. Step advances time
    /// and any scene load, calls Start until no behaviour is added, runs FixedUpdate once per whole
    /// fixed step that fits, then Update, coroutines, LateUpdate, OnGUI and end-of-frame
    /// coroutines, then due delayed destroys, and last activates a loaded scene.
    /// </summary>
    public static class Host
    {
        static string prefsFolder, resourcesFolder;
        static readonly object logLock = new object();

        public static void Reset()
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null) Engine.DestroyNow(go);
            Engine.objects.Clear(); Engine.behaviours.Clear(); Engine.coroutines.Clear(); Engine.doomed.Clear();
            Engine.pendingLoad = null; Engine.pendingOp = null;
            LoadedScene = ""; QuitRequested = false;
            Time.Reset(); Input.Reset(); GUI.clicks.Clear(); Resources.cache.Clear();
            PlayerPrefs.Reload();
        }

        public static void Step(float dt = 1f / 30f) { Engine.Step(dt); }

        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float dt = 1f / 30f)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > maxSeconds) return condition();
                Engine.Step(dt);
                Thread.Sleep(1);
            }
            return true;
        }

        public static void RunFor(float gameSeconds, float dt = 1f / 30f)
        {
            for (double t = dt; t <= gameSeconds + dt * 0.5; t += dt) Engine.Step(dt);
        }

        public static void RegisterScene(string name, Action build) { Engine.builders[name] = build; }
        public static string LoadedScene { get; internal set; } = "";
        public static bool QuitRequested { get; internal set; }

        public static event Action<LogType, string> Logged;
        public static bool LogToConsole { get; set; }
        internal static void Log(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (logLock)
            {
                Logged?.Invoke(type, text);
                if (LogToConsole) Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            }
        }

        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        public static void SetMouseButton(int button, bool down)
        {
            if (Input.mouse[button] == down) return;
            Input.mouse[button] = down;
            (down ? Input.mouseDownFrame : Input.mouseUpFrame)[button] = Time.frameCount + 1;
        }
        public static void SetTouches(params Touch[] touches) { Input.touches = touches ?? new Touch[0]; }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetKey(KeyCode key, bool down)
        {
            if (Input.keys.Contains(key) == down) return;
            if (!down) Input.keys.Remove(key);
            else { Input.keys.Add(key); Input.keyDownFrame[key] = Time.frameCount + 1; }
        }
        public static void ClickButton(string caption) { GUI.clicks.Add(caption); }
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static SystemLanguage Language { get; set; } = SystemLanguage.English;

        public static string PrefsFolder
        {
            get { return prefsFolder ??= Environment.GetEnvironmentVariable("GAME_PREFS_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs"); }
            set { prefsFolder = value; PlayerPrefs.Reload(); }
        }
        public static string ResourcesFolder
        {
            get { return resourcesFolder ??= Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources"); }
            set { resourcesFolder = value; Resources.cache.Clear(); }
        }
    }

    // The scene, the lifecycle and the frame loop.
    static partial class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pendingLoad;
        internal static AsyncOperation pendingOp;
        static double fixedTime;

        const int AWAKE = 0, ONENABLE = 1, START = 2, UPDATE = 3, LATEUPDATE = 4, FIXEDUPDATE = 5, ONGUI = 6, ONDISABLE = 7, ONDESTROY = 8;
        static readonly string[] names = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "FixedUpdate", "OnGUI", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, MethodInfo[]> lifecycle = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMethod(Type t, string name, bool oneArgOk)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (m.GetParameters().Length == 0 || oneArgOk && m.GetParameters().Length == 1)) return m;
            return null;
        }

        static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is System.Collections.IEnumerator e && !b.destroyed) b.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        static void Call(MonoBehaviour b, int which)
        {
            Type t = b.GetType();
            if (!lifecycle.TryGetValue(t, out MethodInfo[] ms))
                lifecycle[t] = ms = Array.ConvertAll(names, n => FindMethod(t, n, false));
            if (ms[which] != null) Invoke(b, ms[which], null);
        }

        // Calls methodName on every MonoBehaviour of go.
        internal static void Send(GameObject go, string methodName, object value)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                var key = (b.GetType(), methodName);
                if (!messages.TryGetValue(key, out MethodInfo m)) messages[key] = m = FindMethod(b.GetType(), methodName, true);
                if (m != null) Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        // A new tree enters the scene: register it and wake it when active.
        internal static void Enter(GameObject root)
        {
            Register(root);
            if (root.activeInHierarchy) Activate(root);
        }
        static void Register(GameObject go)
        {
            go.inScene = true;
            objects.Add(go);
            foreach (Transform c in go.transform.children) Register(c.gameObject);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                Call(b, AWAKE);
            }
            EnabledChanged(b);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.awoken || b.destroyed) return;
            bool on = b.enabledValue && b.go.activeInHierarchy;
            if (on == b.onEnabled) return;
            b.onEnabled = on;
            Call(b, on ? ONENABLE : ONDISABLE);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed && go.activeInHierarchy) Wake(b);
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf && go.activeInHierarchy && !t.destroyed) Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) Disable(b);
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf && !t.destroyed) Deactivate(t.gameObject);
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            doomed.Add(new KeyValuePair<Object, double>(obj, Time.now + delay - 1e-6));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.inScene && go.activeInHierarchy) Deactivate(go);
                Kill(go);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b) Unhook(b);
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // Its coroutines stop, and OnDisable runs if OnEnable is in effect.
        static void Disable(MonoBehaviour b)
        {
            StopCoroutines(b, null);
            if (b.onEnabled) { b.onEnabled = false; Call(b, ONDISABLE); }
        }

        static void Unhook(MonoBehaviour b)
        {
            Disable(b);
            if (b.awoken) Call(b, ONDESTROY);
        }

        static void Kill(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b) Unhook(b);
            foreach (Transform t in go.transform.children.ToArray()) Kill(t.gameObject);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Phase(int which, bool started)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed && b.onEnabled && b.started == started)
                {
                    if (which == START) b.started = true;
                    Call(b, which);
                }
        }

        // At a frame's start the load moves on (0.5, then 1); a loaded scene is activated at that frame's end,
        // after OnGUI, and only then isDone.
        static void AdvanceSceneLoad()
        {
            if (pendingLoad != null) pendingOp.progress = pendingOp.progress < 0.5f ? 0.5f : 1f;
        }

        static void ActivateScene()
        {
            if (pendingLoad == null || pendingOp.progress < 1f) return;
            string name = pendingLoad;
            AsyncOperation op = pendingOp;
            pendingLoad = null; pendingOp = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT == null && !go.keep) DestroyNow(go);
            Host.LoadedScene = name;
            if (builders.TryGetValue(name, out Action build))
                try { build(); } catch (Exception e) { Debug.LogError(e.ToString()); }
            op.isDone = true;
        }

        internal static void Step(float dt)
        {
            Time.Advance(dt);
            AdvanceSceneLoad();
            int count;
            do { count = behaviours.Count; Phase(START, false); } while (behaviours.Count != count);
            for (fixedTime += dt; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Phase(FIXEDUPDATE, true);
                Time.deltaTime = dt;
            }
            Phase(UPDATE, true);
            RunCoroutines(false);
            Phase(LATEUPDATE, true);
            Phase(ONGUI, true);
            RunCoroutines(true);
            foreach (KeyValuePair<Object, double> d in doomed.ToArray())
                if (d.Value <= Time.now) { doomed.Remove(d); if (!d.Key.destroyed) DestroyNow(d.Key); }
            ActivateScene();
            behaviours.RemoveAll(b => b.destroyed);
        }
    }
}
