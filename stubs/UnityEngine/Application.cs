// Stand-in for the Unity engine (UnityEngine): Application, Time, Input, Screen, Debug, SystemInfo and Caching.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform { get { return Host.Platform; } }
        public static SystemLanguage systemLanguage { get { return Host.Language; } }
        /// <summary>
        /// Always false here, while Unity gives true when running inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool genuineCheckAvailable { get { return false; } }
        /// <summary>
        /// The player always counts as genuine and no check is offered here, unlike Unity, which
        /// can report an altered build.
        /// </summary>
        public static bool genuine { get { return true; } }
        /// <summary>
        /// This only logs the URL, whereas Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { Host.QuitRequested = true; }

        // The scene loads over the next frames: the current roots not kept by DontDestroyOnLoad are destroyed
        // and the scene builder registered with Host.RegisterScene runs (an unknown scene is empty).
        public static AsyncOperation LoadLevelAsync(string name)
        {
            Engine.pendingLoad = name;
            Engine.pendingOp = new AsyncOperation();
            return Engine.pendingOp;
        }
        public static void LoadLevel(string name) { LoadLevelAsync(name).progress = 0.5f; }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static double now;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// This is fixed at 0.02 and read-only here; Unity starts at the same value but lets
        /// scripts set it.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float dt) { frameCount++; now += dt; deltaTime = dt; }
        internal static void Reset() { now = 0; deltaTime = 0; frameCount = 0; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are the host's sizes, not the real window as in Unity.
        /// </summary>
        public static int width { get; internal set; } = 960;
        public static int height { get; internal set; } = 640;
    }

    public static class Input
    {
        internal static readonly bool[] mouse = new bool[8];
        internal static readonly int[] mouseDownFrame = new int[8], mouseUpFrame = new int[8];
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly Dictionary<KeyCode, int> keyDownFrame = new Dictionary<KeyCode, int>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static bool GetMouseButton(int button) { return mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDownFrame[button] == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return mouseUpFrame[button] == Time.frameCount; }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keyDownFrame.TryGetValue(key, out int f) && f == Time.frameCount; }

        internal static void Reset()
        {
            Array.Clear(mouse); Array.Clear(mouseDownFrame); Array.Clear(mouseUpFrame);
            keys.Clear(); keyDownFrame.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Log(LogType.Log, message); }
        public static void LogWarning(object message) { Host.Log(LogType.Warning, message); }
        /// <summary>
        /// The context object is ignored; Unity uses it to link the message to that object in the
        /// Editor.
        /// </summary>
        public static void LogWarning(object message, Object context) { Host.Log(LogType.Warning, message); }
        public static void LogError(object message) { Host.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { Host.Log(LogType.Error, message); }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        /// <summary>
        /// A fixed name here, unlike Unity, which reports the device.
        /// </summary>
        public static string deviceModel { get { return "PC"; } }
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + (System.IO.File.Exists("/etc/machine-id") ? System.IO.File.ReadAllText("/etc/machine-id").Trim() : "")));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Clears nothing and always reports success.
        /// </summary>
        public static bool CleanCache() { return true; }
    }
}
