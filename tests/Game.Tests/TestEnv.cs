using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine, the event bus and the server stand-in are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What every test starts from: the server stand-in (in this process, on a free port) serving a copy of the
// repository's Assets plus the scripts the tests write, and a fresh engine.
public static class TestEnv
{
    public static readonly string RepoRoot = FindRepoRoot();
    public static readonly string AssetsDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly List<string> Logs = new List<string>();
    static string serverRoot;

    static string FindRepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Game.sln"))) dir = dir.Parent;
        return dir.FullName;
    }

    // "http://127.0.0.1:<port>/" of the server stand-in, started on first use.
    public static string ServerRoot
    {
        get
        {
            if (serverRoot == null)
            {
                CopyDir(Path.Combine(RepoRoot, "Assets"), AssetsDir);
                Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", AssetsDir);
                GameServerHost.StartAsync(new[] { "--port", "0" }).GetAwaiter().GetResult();
                serverRoot = GameServerHost.BaseAddress;
                Host.Logged += (type, message) => Logs.Add(type + ": " + message);
            }
            return serverRoot;
        }
    }

    static void CopyDir(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
    }

    // A file of the served assets, e.g. "Forms/Box.prefab" (bundle forms.unity3d) or "Resources/House.prefab"
    // (Resources.Load("House")). Write it before TestEnv.Start: the login downloads every bundle.
    public static void Asset(string path, string text)
    {
        string file = Path.Combine(ServerRoot == null ? null : AssetsDir, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }

    // A Lua script the game can load as "Scripts/<name>.lua" (bundled as Scripts/TxtedLua/<name>.txt).
    public static string Script(string name, string code)
    {
        Asset("Scripts/TxtedLua/" + name + ".txt", code);
        return "Scripts/" + name + ".lua";
    }

    // A fresh engine: no objects, no input, empty PlayerPrefs, the server answering logins OK, Game Center not yet
    // started, and no subscriptions left by objects of earlier tests.
    public static void Reset()
    {
        string root = ServerRoot;
        Host.Reset();
        Host.PrefsFolder = Path.Combine(AssetsDir, "..", "prefs-" + Guid.NewGuid().ToString("N"));
        Host.ResourcesFolder = Path.Combine(AssetsDir, "Resources");
        Host.Platform = RuntimePlatform.WindowsPlayer;
        Host.Language = SystemLanguage.English;
        Logs.Clear();
        GameServerHost.LoginReply = "OK";
        Localization.language = string.Empty;
        Global.NowBackButtons.Clear();
        typeof(IOSGameNetwork).GetField("mIOSGameCenterIsInited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        GameCenterManager.dispatcher = new UnionAssets.FLE.EventDispatcherBase();
        DelayedEventManager.ClearDelayed();
        var subscriptions = (System.Collections.IDictionary)typeof(EventManager)
            .GetField("mSubscriptions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        foreach (System.Collections.IList list in subscriptions.Values)
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var handler = (Delegate)list[i].GetType().GetField("handler").GetValue(list[i]);
                if (handler.Target is UnityEngine.Object o && o == null) list.RemoveAt(i);
            }
        Player.Settings.Clear();
        Player.UseServer(root);
        Host.RegisterScene("Login", Player.BuildLoginScene);
    }

    // Starts the game as the player does and runs it until the scene loads (the City scene after a login).
    public static void Start()
    {
        Application.LoadLevel("Login");
        Assert.True(Host.RunUntil(() => Host.LoadedScene == "City", 20f), "City not loaded; log:\n" + string.Join("\n", Logs));
    }

    // As a scene does: an object with InsertGlobalLua puts a LuaRunner on Global, which runs the script on its
    // Start. The object is activated only once luaFile is set, as a scene's objects are.
    public static LuaRunner RunScript(string file)
    {
        var go = new GameObject("InsertGlobalLua");
        go.SetActive(false);
        go.AddComponent<InsertGlobalLua>().luaFile = file;
        go.SetActive(true);
        Host.Step();
        return Global.Instance.GetComponent<LuaRunner>();
    }

    public static bool Logged(string part)
    {
        return Logs.Exists(l => l.Contains(part));
    }
}
