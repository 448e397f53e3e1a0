/*
 * Exercises the CityEngine Lua library end to end. City() registers prefab assets and the script,
 * starts the test environment, builds the scene objects the library looks up by name, runs the
 * script and fails if LuaRunner logged anything. The script's OnEvent passes each event to the
 * handler stored under its name in table H, so tests add handlers that copy event data into Lua
 * globals, which Lua() reads back as text. The static fields ctl, falsework and glow are set
 * inside City() and read by the test bodies, so City() must run first. Host drives frames, mouse
 * and time, and TimeStamp.SetOffset moves the clock that the progress bars count against.
 */
using UnityEngine;
using Xunit;

// City scripting. A Lua script run by the game's LuaRunner drives the CityEngine library over the
// objects the City scene holds (built here as the code expects them).
public class CityTests
{
    /// <summary>
    /// Each test starts from a reset environment; the static fields are reassigned by every City()
    /// call, so no test relies on another's scene.
    /// </summary>
    public CityTests() { TestEnv.Reset(); }

    /// <summary>
    /// OnEvent calls a handler only when H holds one for that name, so events with no handler are
    /// ignored. Farm() always targets building 'Farm' at (10, 0, 5); `prefab or 'House'` replaces
    /// only nil, because an empty string is truthy in Lua and is passed through as ''.
    /// </summary>
    const string Lib = "CE = require 'CityEngine.cs'\nH = {}\n" +
        "function OnEvent(n, a) if H[n] then H[n](a) end end\n" +
        "function Farm(lv, prefab) CE.CreateOrUpdateBuilding('Farm', {x=10,y=0,z=5}, prefab or 'House', 'Farm', lv) end\n";
    /// <summary>
    /// The float button's UIFloatButton fields refer to its children by path, and all three
    /// progress bar fields point at S, which carries both the slider and the label.
    /// </summary>
    const string Btn = "{'name':'B','components':[{'type':'UISprite'},{'type':'BoxCollider'},{'type':'UIButton'},{'type':'UIFloatButton','fields':{" +
        "'LabelText':{'ref':'B/T'},'LabelUpText':{'ref':'B/U'},'LabelDisableText':{'ref':'B/D'},'LabelTopText':{'ref':'B/P'},'Icon':{'ref':'B'}," +
        "'PorgressBar':{'ref':'B/S'},'PorgressBar_Lable':{'ref':'B/S'},'PorgressBar_Slider':{'ref':'B/S'}}}],'children':[" +
        "{'name':'T','components':[{'type':'UILabel'}]},{'name':'U','components':[{'type':'UILabel'}]},{'name':'D','components':[{'type':'UILabel'}]}," +
        "{'name':'P','components':[{'type':'UILabel'}]},{'name':'S','components':[{'type':'UISlider'},{'type':'UILabel'}]}]}";

    /// <summary>
    /// Turns every single quote into a double quote, so the JSON above can sit in C# strings
    /// without escapes; texts written this way cannot contain an apostrophe.
    /// </summary>
    static string Json(string s) { return s.Replace('\'', '"'); }

    static UIFloatButtonController ctl;
    static Falsework falsework;
    static Material glow;

    // Logs in, builds the City scene's objects, then runs the script as the scene's InsertGlobalLua does.
    static LuaRunner City(string script)
    {
        // House's collider is 6 high with its centre at y 3, so it spans y 0 to 6, while Text_Top
        // at y 8 is the point the follow UI and the scaffolding use as the building's top.
        TestEnv.Asset("Resources/House.prefab", Json("{'name':'House','components':[{'type':'BoxCollider','fields':{'size':[4,6,4],'center':[0,3,0]}},{'type':'MeshRenderer'}],'children':[{'name':'Text_Top','position':[0,8,0],'components':[{'type':'MeshRenderer'}]}]}"));
        TestEnv.Asset("Resources/Tower.prefab", Json("{'name':'Tower','components':[{'type':'BoxCollider','fields':{'size':[2,9,2]}}]}"));
        TestEnv.Asset("UI/Bar.prefab", Json("{'name':'Bar','components':[{'type':'UISlider'}],'children':[{'name':'L','components':[{'type':'UILabel'}]}]}"));
        TestEnv.Asset("UI/Tip.prefab", Json("{'name':'Tip','children':[{'name':'L','components':[{'type':'UILabel'}]}]}"));
        TestEnv.Asset("UI/Icon.prefab", Json("{'name':'I','components':[{'type':'UISprite'},{'type':'OnIconCollect','fields':{'Icon':{'ref':'I'},'OutLine':{'ref':'I/O'},'Arrows':{'ref':'I/O'}}}],'children':[{'name':'O','components':[{'type':'UISprite'}]}]}"));
        TestEnv.Script("city", Lib + script);
        TestEnv.Start();

        // The MainCamera tag lets Camera.main find it for Click(); at (10, 3, -30) with default
        // rotation it looks along +z at the farm at z 5.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(10, 3, -30);
        Camera game = cam.AddComponent<Camera>();
        cam.AddComponent<UICamera>();
        new GameObject("Buildings");
        var root = new GameObject("UI Root");
        root.transform.position = new Vector3(0, -1000, 0);
        root.AddComponent<UIRoot>();
        var ui = root.AddComponent<UnitWorldUIController>();
        ui.gameCamera = game;
        ui.uiCamera = NGUITools.AddChild(root).AddComponent<Camera>();
        ui.uiCamera.orthographic = true;
        GameObject floatButtons = NGUITools.AddChild(root);
        floatButtons.AddComponent<UIWidget>();
        floatButtons.AddComponent<Animation>().clip = new AnimationClip { name = "show", length = 0.2f };
        ctl = floatButtons.AddComponent<UIFloatButtonController>();
        ctl.labelTitle = NGUITools.AddChild(floatButtons).AddComponent<UILabel>();
        ctl.buttonPrefab = Prefab.Load(Json(Btn));
        new GameObject("Glow").AddComponent<GlowFlash>().glowMaterial = glow = new Material(Shader.Find("Glow")) { name = "glow" };
        new GameObject("HighLighter").AddComponent<HighLighter>();
        GameObject top = NGUITools.AddChild(root);
        top.AddComponent<DisplayHUDText>();
        top.AddComponent<TopAnnounce>();
        // The object stays inactive while the scaffold fields are filled, so Falsework's Awake
        // runs only on activation with all three already set.
        var falseworkObject = new GameObject("Falsework");
        falseworkObject.SetActive(false);
        falsework = falseworkObject.AddComponent<Falsework>();
        // Scaffold tops stand 20, 10 and 5 above their roots; FalseworkIsLoweredToTheBuildingTop
        // works from these heights.
        falsework.small_falsework = Scaffold(20); falsework.medium_falsework = Scaffold(10); falsework.big_falsework = Scaffold(5);
        falseworkObject.SetActive(true);
        var fx = new GameObject("Effect").AddComponent<Effect>();
        fx.effect_research = new GameObject("Research");
        fx.effect_research.AddComponent<ParticleSystem>().playOnAwake = false;

        // The clock starts at 1000; a bar added with end 1010 and length 100 therefore has 10 s of
        // 100 left, giving value 0.9 and the text "10s".
        TimeStamp.SetOffset(1000);
        LuaRunner runner = TestEnv.RunScript("Scripts/city.lua");
        // A runner error would otherwise surface only as a log line; the logs are joined into the
        // message so the failure shows them.
        Assert.False(TestEnv.Logged("LuaRunner"), string.Join("\n", TestEnv.Logs));
        return runner;
    }

    // A scaffolding whose "Top" child is h above it.
    static GameObject Scaffold(float h)
    {
        // Inactive so a scaffold shows only once ShowFalsework turns it on.
        var s = new GameObject("Scaffold");
        s.SetActive(false);
        new GameObject("Top").transform.parent = s.transform;
        s.transform.Find("Top").localPosition = new Vector3(0, h, 0);
        return s;
    }

    // Runs Lua code; the value of an expression comes back as text.
    static string Lua(LuaRunner r, string code, bool expr = true)
    {
        // An expression is wrapped in tostring so nil comes back as "nil"; plain code gets `return
        // ''` appended so a value is always on the stack for the Pop that follows.
        Assert.Equal(UniLua.ThreadStatus.LUA_OK, r.Lua.L_DoString(expr ? "return tostring(" + code + ")" : code + " return ''"));
        string s = r.Lua.ToString(-1);
        r.Lua.Pop(1);
        return s;
    }

    static void Click(Vector3 world)
    {
        // Press and release fall in separate steps, so the press and the release are each handled
        // in a frame of their own.
        Host.SetMousePosition(Camera.main.WorldToScreenPoint(world));
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();
    }

    static string Label(GameObject go) { return go.GetComponentInChildren<UILabel>().text; }

    [Fact]
    public void ScriptBuildsTheCityAndAnswersClicksTimersAndCollects()
    {
        LuaRunner r = City(@"Farm(3)
CE.AddButton('up', 'Farm', 'Upgrade', '{Building_In_Complete}', 'ic', 'Event.Up', {id=7}, true, 1, 4, nil, false, 'top')
CE.AddButton('go', 'Farm', 'Go', nil, 'ic2', 'Event.Go', {}, false, 0, 0, 'Locked', false, '')
CE.AddProgressBar('Farm', 1010, 100, 'UI/Bar.prefab', {k='bar'})
CE.AddTooltip('Farm', 'UI/Tip.prefab', 'Hello')
CE.ShowHUDText('Farm', '+5', 255, 0, 0, 255)
CE.ShowTopAnnounce('{Building_In_Complete}!', 3)
CE.ShowFalsework('Farm', 2)
CE.PlayUpgrade('Farm', 1)
H['Event.City.BuildingSelected'] = function(a) sel = a.LuaFile end
H['Event.Up'] = function(a) up = a.id; CE.UnselectBuilding('Farm') end
H['Event.TimerComplete'] = function(a) timer = a.k; CE.HideFalsework('Farm', 2); CE.AddCollectIcon('Farm', true, 'UI/Icon.prefab', 'gold') end
H['Event.City.CollectComplete'] = function(a) got = a.LuaFile; CE.ChangeScene('Battle') end
H['Event.Game.ChangeSceneComplete'] = function() done = true end
H['Event.ChangeValue'] = function(a) supplies = a.Value end");
        GameObject farm = GameObject.Find("Buildings/Farm");
        // The prefab's collider size is copied onto the building root, and the instance's own
        // collider under "prefab" is disabled.
        Assert.Equal(new Vector3(4, 6, 4), farm.GetComponent<BoxCollider>().size);
        Assert.False(farm.transform.Find("prefab").GetComponent<BoxCollider>().enabled);
        var ui = UnitWorldUIController.LastInstance;
        GameObject follow = ui.GetFollowUI("Farm", UnitWorldUIController.FollowPoint.Top);
        Assert.Same(farm.transform.Find("prefab/Text_Top"), follow.GetComponent<UIFollowTarget>().target);
        Assert.Equal("Farm Lv3", Label(follow.transform.Find("Control - BuildingName(Clone)").gameObject));
        Assert.Equal("Hello", Label(follow.transform.Find("Tip(Clone)").gameObject));
        UISlider bar = follow.GetComponentInChildren<UISlider>();
        Assert.Equal(0.9f, bar.value, 2);
        Assert.Equal("10s", bar.GetComponentInChildren<UILabel>().text);
        UILabel hud = GameObject.Find("Farm_hudtext").GetComponentInChildren<UILabel>();
        Assert.Equal("+5", hud.text);
        Assert.Equal(Color.red, hud.color);
        UILabel news = TopAnnounce.LastInstance.GetComponentInChildren<UILabel>();
        Assert.Equal(("Complete!", Color.yellow), (news.text, news.color));
        Assert.True(falsework.medium_falsework.activeSelf);
        // The medium scaffold's top starts at 10 and is lowered to the building top 8, so its root
        // sits at y -2.
        Assert.Equal(new Vector3(10, -2, 5), falsework.medium_falsework.transform.position);
        Assert.Equal(new Vector3(10, 0, 5), Effect.LastInstance.effect_research.transform.position);
        Assert.True(Effect.LastInstance.effect_research.GetComponent<ParticleSystem>().isPlaying);

        // A supplies bar reports its value to Lua.
        var supplies = new GameObject("Supplies").AddComponent<UISlider>();
        // SuppliesProgressBar.CallBack runs on each slider change, and setting 0.5 reaches Lua as
        // Event.ChangeValue, whose handler stores the value.
        supplies.onChange.Add(new EventDelegate(supplies.gameObject.AddComponent<SuppliesProgressBar>().CallBack));
        supplies.value = 0.5f;
        Assert.Equal("0.5", Lua(r, "supplies"));

        // A click on the building selects it: highlight (the glow material stays), event to Lua, float buttons.
        Renderer rend = farm.transform.Find("prefab").GetComponent<Renderer>(), glowing = farm.transform.Find("prefab/Text_Top").GetComponent<Renderer>();
        // A distinct material on the building shows the highlight swaps it and the unselect
        // restores the same instance, while Text_Top keeps the glow material untouched.
        Material orig = rend.sharedMaterial = new Material(Shader.Find("Diffuse"));
        glowing.sharedMaterial = glow;
        Click(farm.transform.position + new Vector3(0, 3, 0));
        Assert.Equal("Farm", Lua(r, "sel"));
        Assert.Equal(("SSW2/Blink2", glow), (rend.sharedMaterial.shader.name, glowing.sharedMaterial));
        // The expected glow is the pulse sampled at Time.time minus 1/30 s: 2 * PingPong(t * 6,
        // 2).
        Assert.Equal(2 * Mathf.PingPong((Time.time - 1f / 30f) * 6f, 2f), glow.GetFloat("_SelfIllumination"), 3);
        Assert.True(ctl.gameObject.activeSelf);
        Assert.Equal("Farm Lv3", ctl.labelTitle.text);
        Assert.Equal("Farm", Lua(r, "CE.GetSelectedBuilding()"));
        GameObject upButton = GameObject.Find("Farm-up"), goButton = GameObject.Find("Farm-go");
        // The two float buttons sit 130 apart around the centre, and the controller's collider is
        // sized 230 by 100 to cover them.
        Assert.Equal((-65f, 65f), (upButton.transform.localPosition.x, goButton.transform.localPosition.x));
        Assert.Equal(new Vector3(230, 100, 1), ctl.GetComponent<BoxCollider>().size);
        var upFloatButton = upButton.GetComponent<UIFloatButton>();
        // AddButton's 1 and 4 give progress 1/4 = 0.25, and the '{Building_In_Complete}' key comes
        // back as "Complete", as in the announcement above.
        Assert.Equal(("Complete", "top", 0.25f), (upFloatButton.LabelUpText.text, upFloatButton.LabelTopText.text, upFloatButton.PorgressBar_Slider.value));
        Assert.True(upButton.GetComponent<UIButton>().isEnabled);
        Assert.False(goButton.GetComponent<UIButton>().isEnabled);
        Assert.Equal("Locked", goButton.GetComponent<UIFloatButton>().LabelDisableText.text);

        // Pressing a button fires its event with its data; the script unselects.
        UIEventListener.Get(upButton).onClick(upButton);
        Assert.Equal("7", Lua(r, "up"));
        Assert.Same(orig, rend.sharedMaterial);
        Assert.Equal("", Lua(r, "CE.GetSelectedBuilding()"));
        // Half a second covers the 0.2 s "show" clip that hides the panel.
        Host.RunFor(0.5f);
        Assert.False(ctl.gameObject.activeSelf);

        // The timer ends on the server clock; the script hides the scaffolding and shows a collect icon.
        TimeStamp.SetOffset(2000);
        Host.RunFor(1.1f);
        Assert.Equal("bar", Lua(r, "timer"));
        Assert.Equal("Complete", bar.GetComponentInChildren<UILabel>().text);
        // By now the HUD text has been destroyed, which Unity's == treats as null.
        Assert.True(hud == null);
        Assert.False(falsework.medium_falsework.activeSelf);
        OnIconCollect icon = follow.GetComponentInChildren<OnIconCollect>();
        Assert.Equal(("gold", new Color(1f, 0.3f, 0.3f)), (icon.GetComponent<UISprite>().spriteName, icon.Icon.color));

        // A click on the building now collects; the script changes the scene.
        Click(farm.transform.position + new Vector3(0, 3, 0));
        Assert.Equal("Farm", Lua(r, "got"));
        // The scene change completes over later frames, so the test waits up to 5 s for the
        // handler to set done.
        Assert.True(Host.RunUntil(() => Lua(r, "done") == "true", 5f));
        Assert.Equal("Battle", Host.LoadedScene);
        // Only lines starting with "Log" are allowed; any other log line fails the test and is
        // printed.
        Assert.Equal("", string.Join("\n", TestEnv.Logs.FindAll(l => !l.StartsWith("Log"))));
    }

    [Fact]
    public void ACallWithNewValuesUpdatesTheBuildingInPlace()
    {
        // Three calls leave one building with one model: the Tower collider from the second call
        // stays, and so does the label "Farm Lv4", after Farm(5, ''). Tower has no Text_Top, so
        // the follow UI tracks the model root.
        LuaRunner r = City("Farm(3) Farm(4, 'Tower') Farm(5, '')");
        Host.Step();
        GameObject farm = GameObject.Find("Buildings/Farm");
        Assert.Equal(1, GameObject.Find("Buildings").transform.childCount);
        Assert.Equal(1, farm.transform.childCount);
        Assert.Equal(new Vector3(2, 9, 2), farm.GetComponent<BoxCollider>().size);
        GameObject follow = UnitWorldUIController.LastInstance.GetFollowUI("Farm", UnitWorldUIController.FollowPoint.Top);
        Assert.Same(farm.transform.Find("prefab"), follow.GetComponent<UIFollowTarget>().target);
        Assert.Equal("Farm Lv4", Label(follow));

        // So is a building under another parent, which the calls that name it find there.
        new GameObject("Port");
        // The last argument puts Dock under Port; two calls still give one child, and
        // ShowFalsework finds Dock there by name.
        Lua(r, "for lv = 1, 2 do CE.CreateOrUpdateBuilding('Dock', {x=0,y=0,z=0}, 'House', 'Dock', lv, 'Port') end CE.ShowFalsework('Dock', 2)", false);
        Assert.Equal(1, GameObject.Find("Port").transform.childCount);
        Assert.True(falsework.medium_falsework.activeSelf);
    }

    // What a script does for a building other than the one shown leaves the shown one alone.
    [Fact]
    public void CallsForAnotherBuildingLeaveTheShownOneAlone()
    {
        LuaRunner r = City(@"Farm(1) CE.CreateOrUpdateBuilding('Barn', {x=0,y=0,z=0}, 'House', 'Barn', 1)
for _, b in ipairs({'Farm', 'Barn'}) do CE.AddButton('up', b, 'Up', nil, 'ic', 'Event.Up', {}, true, 1, 4, nil, false, '') end
CE.ShowFalsework('Farm', 1) CE.SelectBuilding('Farm', true)");
        var btn = GameObject.Find("Farm-up");
        var slider = btn.GetComponent<UIFloatButton>().PorgressBar_Slider;
        // Every call names Barn, so the Farm button's progress, enabled state, the small scaffold
        // and the selection must stay as they were.
        Lua(r, "CE.UnselectBuilding('Barn') CE.SetButtonProgressBar('Barn', 0, true, 2, 2) CE.HideFalsework('Barn', 1)", false);
        Host.RunFor(0.5f);
        Assert.True(ctl.gameObject.activeSelf);
        Assert.Equal((0.25f, true, true), (slider.value, btn.GetComponent<UIButton>().isEnabled, falsework.small_falsework.activeSelf));
        Lua(r, "CE.SetButtonProgressBar('Farm', 0, true, 2, 2) CE.HideFalsework('Farm', 1)", false);
        // With the same arguments for Farm, progress 2/2 becomes 1 and the button turns disabled,
        // while the selection still stays.
        Assert.Equal((1f, false, false), (slider.value, btn.GetComponent<UIButton>().isEnabled, falsework.small_falsework.activeSelf));
        Assert.Equal("Farm", Lua(r, "CE.GetSelectedBuilding()"));
    }

    // The scaffolding's top is lowered to the building's top point (y 8), by at most 5 and never raised; shown
    // again, it stays there.
    [Theory]
    [InlineData(1, -5f)]
    [InlineData(2, -2f)]
    [InlineData(3, 0f)]
    public void FalseworkIsLoweredToTheBuildingTop(int type, float y)
    {
        // Shown twice: small top 20 would drop 12 but is capped at 5, giving y -5; medium drops 2
        // to y -2; big's top 5 is below 8 and is not raised, staying at 0. The second show leaves
        // each where it is.
        City("Farm(1) for i = 1, 2 do CE.ShowFalsework('Farm', " + type + ") end");
        GameObject scaffold = type == 1 ? falsework.small_falsework : type == 2 ? falsework.medium_falsework : falsework.big_falsework;
        Assert.Equal(new Vector3(10, y, 5), scaffold.transform.position);
    }

    [Fact]
    public void MissingBuildingsAndArgumentsRaiseLuaErrors()
    {
        LuaRunner r = City("");
        // pcall returns false and the message; select(2, ...) keeps the message. The 13 in the
        // second message matches AddButton's full argument count.
        Assert.Contains("Can not found", Lua(r, "select(2, pcall(CE.AddButton, 'up', 'Nowhere', 'Up', nil, 'ic', 'E', {}, true, 0, 0, nil, false, ''))"));
        Assert.Contains("Request 13 param", Lua(r, "select(2, pcall(CE.AddButton, 'up', 'Nowhere'))"));
        Assert.Contains("Not found this building", Lua(r, "select(2, pcall(CE.ShowFalsework, 'Nowhere', 1))"));
        Assert.Null(GameObject.Find("Buildings/Nowhere"));
    }

    // A bar replaced by a new one or hidden before its time never reports the timer complete.
    [Fact]
    public void ReplacedOrHiddenBarsNeverComplete()
    {
        // Both bars end at 1005. The second replaces the first and the hide removes it, so moving
        // the clock to 2000 completes neither.
        LuaRunner r = City(@"Farm(1) H['Event.TimerComplete'] = function(a) done = a.k end
CE.AddProgressBar('Farm', 1005, 10, 'UI/Bar.prefab', {k='a'}) CE.AddProgressBar('Farm', 1005, 10, 'UI/Bar.prefab', {k='b'}) CE.HideProgressBar('Farm')");
        TimeStamp.SetOffset(2000);
        Host.RunFor(2f);
        Assert.Equal("nil", Lua(r, "done"));
        // Passing true includes inactive sliders, so the bar must be gone and not just hidden.
        Assert.Empty(UnitWorldUIController.LastInstance.GetFollowUI("Farm", UnitWorldUIController.FollowPoint.Top).GetComponentsInChildren<UISlider>(true));
    }
}
