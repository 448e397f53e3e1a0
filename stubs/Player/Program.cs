// The start: a console program that does the Unity player's part and no more. It builds the Login scene's
// objects (Global with its settings, Login with its bar and labels), runs the frame loop until the game quits
// (or --seconds pass), and prints what the game logs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Player
{
    // Global's inspector values by field name; the tests set them too.
    public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
    static UIProgressBar loadingBar;

    // The server URIs of the stand-in at root ("http://127.0.0.1:5080/").
    public static void UseServer(string root)
    {
        Settings["MemberURI"] = root + "member/<act>?v=<ver>";
        Settings["ApiURI"] = root + "api/<act>?v=<ver>";
        Settings["MemberURI_TestRel"] = root + "member-test/<act>?v=<ver>";
        Settings["ApiURI_TestRel"] = root + "api-test/<act>?v=<ver>";
    }

    static int Main(string[] args)
    {
        UseServer("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5080") + "/");
        // Environment GAME_<Field>=value, then arguments --<Field>=value, set Global's inspector fields.
        foreach (FieldInfo f in typeof(Global).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
            string env = Environment.GetEnvironmentVariable("GAME_" + f.Name);
            if (env != null) Settings[f.Name] = env;
        }
        string click = null;
        double seconds = double.PositiveInfinity;
        for (int i = 0; i < args.Length; i++) {
            string a = args[i];
            if (a == "--click" && i + 1 < args.Length) { click = args[++i]; continue; }
            if (a == "--seconds" && i + 1 < args.Length) { seconds = double.Parse(args[++i]); continue; }
            int eq = a.IndexOf('=');
            if (a.StartsWith("--") && eq > 2) { Settings[a.Substring(2, eq - 2)] = a.Substring(eq + 1); continue; }
            Console.Error.WriteLine("usage: Player [--<GlobalField>=value ...] [--click \"<debug button caption>\"] [--seconds N]");
            return 2;
        }

        Host.LogToConsole = true;
        Host.RegisterScene("Login", BuildLoginScene);
        Application.LoadLevel("Login");

        Stopwatch clock = Stopwatch.StartNew();
        float lastBar = -1f;
        string lastScene = null;
        while (!Host.QuitRequested && clock.Elapsed.TotalSeconds < seconds) {
            Host.Step(1f / 30f);
            if (click != null) { Host.ClickButton(click); click = null; }
            // Read even once the Login scene is gone, to show where the bar ended.
            if ((object)loadingBar != null && loadingBar.value != lastBar) {
                lastBar = loadingBar.value;
                Console.WriteLine("[player] loading bar " + lastBar.ToString("0.000"));
            }
            if (Host.LoadedScene != lastScene) {
                lastScene = Host.LoadedScene;
                Console.WriteLine("[player] scene loaded: " + lastScene + " (loading bar " + lastBar.ToString("0.000") + "; localization "
                    + string.Join(",", Localization.knownLanguages) + ", language " + Localization.language + ")");
            }
            Thread.Sleep(5);
        }
        PlayerPrefs.Save();
        return 0;
    }

    // The Login scene: Global (kept across scene loads, so made once) and Login with its progress bar and labels.
    public static void BuildLoginScene()
    {
        if (Global.Instance == null) {
            GameObject global = new GameObject("Global");
            global.SetActive(false);
            Global g = global.AddComponent<Global>();
            foreach (KeyValuePair<string, string> s in Settings) {
                FieldInfo f = typeof(Global).GetField(s.Key, BindingFlags.Public | BindingFlags.Instance);
                if (f == null) { Console.Error.WriteLine("[player] Global has no setting " + s.Key); continue; }
                f.SetValue(g, f.FieldType == typeof(bool) ? (object)bool.Parse(s.Value) : s.Value);
            }
            global.SetActive(true);
        }

        GameObject ui = new GameObject("UI Root");
        ui.SetActive(false);
        Login login = ui.AddComponent<Login>();
        login.loadingBar = loadingBar = NGUITools.AddChild(ui).AddComponent<UISlider>();
        loadingBar.value = 0f;
        login.labVersion = NGUITools.AddChild(ui).AddComponent<UILabel>();
        login.labLoading = NGUITools.AddChild(ui).AddComponent<UILabel>();
        login.activeWhenLoginOK = NGUITools.AddChild(ui);
        login.activeWhenLoginOK.SetActive(false);
        ui.SetActive(true);
    }
}
