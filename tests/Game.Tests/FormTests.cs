using UnityEngine;
using Xunit;

// Forms and message boxes through the FormManager library, from a Lua script the game's LuaRunner runs.
public class FormTests
{
    public FormTests() { TestEnv.Reset(); }

    const string Code = @"
FM = require 'FormManager.cs'
seen = ''
a = FM.AddForm('Forms/Box.prefab'); b = FM.AddForm('Forms/Other.prefab'); d = FM.AddForm('Forms/DimBox.prefab')
again = tostring(FM.AddForm('Forms/Box.prefab').name == a.name)
mb = b:GetMember('Title')
local ok, err = pcall(FM.AddForm, 'Forms/None.prefab'); missing = tostring(err)
local act = {
  ShowA = function() a:Show({}) end, ShowB = function() b:Show({}) end, CloseB = function(x) b:Close(x) end,
  ShowD = function() d:Show({}) end, CloseD = function() d:Close(false) end,
  Ask = function() FM.ShowMsgBox('Quit', 'Sure?', 'yesnocancel', 'Event.Test.Answer', {id = '7'}, '', 'Yes', 'No', 'OK', false, -1, '', '', 0, 1) end,
  Gift = function(x) FM.ShowGiftMsgbox('Gift', x, 0, 'icon', 'Gold', 5) end,
  Load = function() FM.ShowLoading() end }
function OnEvent(name, x)
  if act[name] then act[name](x)
  elseif name == 'Event.Test.Answer' then seen = seen .. x.id .. tostring(x.response) .. tostring(x.isCancel) .. x.input
  elseif name:sub(1, 11) == 'Event.Test.' then seen = seen .. name:sub(12) .. x.n .. ';' end
end";

    static string Box(string name, bool dim)
    {
        return "{\"name\":\"" + name + "\",\"components\":[{\"type\":\"UIPanel\"},{\"type\":\"FormManagerMember\",\"fields\":{\"showDimmer\":"
            + (dim ? "true" : "false") + ",\"Members\":[{\"ref\":\"" + name + "/Title\"}]}}],\"children\":[{\"name\":\"Title\",\"components\":[{\"type\":\"UILabel\"}]}]}";
    }

    static GameObject Hidden(GameObject parent, string name)
    {
        GameObject go = NGUITools.AddChild(parent);
        go.name = name;
        go.SetActive(false);
        return go;
    }

    // The game after login with what the City scene's UI root holds: FormManager, the dimmer, the loading overlay,
    // a HUD panel at depth 10, and the script run by the LuaRunner InsertGlobalLua puts on Global.
    LuaRunner lua;
    GameObject root, hud;
    void Start()
    {
        TestEnv.Asset("Forms/Box.prefab", Box("Box", false));
        TestEnv.Asset("Forms/Other.prefab", Box("Other", false));
        TestEnv.Asset("Forms/DimBox.prefab", Box("DimBox", true));
        string script = TestEnv.Script("FormTest", Code);
        TestEnv.Start();
        root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        root.AddComponent<UIPanel>();
        NGUITools.AddChild(root).AddComponent<FormManager>();
        hud = NGUITools.AddChild(root);
        hud.AddComponent<UIPanel>().depth = 10;
        GameObject dimmerObject = Hidden(root, "Dimmer"), loadingObject = Hidden(root, "Loading");
        UIDimmer dimmer = dimmerObject.AddComponent<UIDimmer>();
        dimmer.DimmerSprite = dimmerObject.AddComponent<UISprite>();
        dimmer.ExcludePanels = new UIPanel[0];
        loadingObject.AddComponent<UILoading>().DimmerSprite = loadingObject.AddComponent<UISprite>();
        dimmerObject.SetActive(true); loadingObject.SetActive(true);
        lua = TestEnv.RunScript(script);
    }

    string LuaGlobal(string name)
    {
        lua.Lua.GetGlobal(name);
        string s = lua.Lua.ToString(-1);
        lua.Lua.Pop(1);
        return s;
    }

    static GameObject Form(int i) { return FormManager.Ins().transform.GetChild(i).gameObject; }

    static void Click(string button)
    {
        GameObject go = GameObject.Find("UIMessageBox/" + button);
        UIEventListener.Get(go).onClick(go);
        Host.Step();
    }

    // A form opened over another closes it; closing the top form reopens the one below, unless the chain is stopped.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OpeningAFormOverAnotherChainsThemAndClosingReturns(bool stopChain)
    {
        Start();
        EventManager.Fire("ShowA");
        Assert.True(Form(0).activeSelf);
        EventManager.Fire("ShowB");
        Assert.False(Form(0).activeSelf);
        Assert.True(Form(1).GetComponent<FormManagerMember>().isVisible);
        lua.Lua.GetGlobal("mb");
        Assert.Same(Form(1).transform.Find("Title").gameObject, lua.Lua.ToUserData(-1));
        EventManager.Fire("CloseB", stopChain);
        Host.Step();
        Assert.False(Form(1).activeSelf);
        Assert.Equal(!stopChain, Form(0).GetComponent<FormManagerMember>().isVisible);
    }

    // A form added again is the one made before.
    [Fact]
    public void AFormAddedAgainIsReusedAndAMissingOneRaisesALuaError()
    {
        Start();
        Assert.Contains("load Form faild:Forms/None.prefab", LuaGlobal("missing"));
        Assert.Equal("true", LuaGlobal("again"));
        Assert.Equal(3, FormManager.Ins().transform.childCount);
    }

    // The answer goes to the Lua event with the script's own data plus response, isCancel and the typed input.
    [Fact]
    public void MessageBoxAnswersTheLuaEvent()
    {
        Start();
        EventManager.Fire("Ask");
        Assert.NotNull(GameObject.Find("UIMessageBox/ButtonYes"));
        GameObject.Find("UIMessageBox/Input").GetComponent<UIInput>().value = "hi";
        Click("ButtonCancel");
        Assert.Equal("7falsetruehi", LuaGlobal("seen"));
    }

    // Gift messages queue: the second shows only when the first is closed.
    [Fact]
    public void GiftMessagesShowOneAtATime()
    {
        Start();
        EventManager.Fire("Gift", "first");
        EventManager.Fire("Gift", "second");
        Assert.Equal("first", GameObject.Find("UIMessageBox/Text").GetComponent<UILabel>().text);
        Click("ButtonOK");
        Assert.Equal("second", GameObject.Find("UIMessageBox/Text").GetComponent<UILabel>().text);
        Click("ButtonOK");
        Assert.Null(GameObject.Find("UIMessageBox"));
        Assert.Equal(2, TestEnv.Logs.FindAll(l => l.Contains("UIMessageBox: Gift")).Count);
    }

    // The overlay shows from Lua and a relogin message box hides it.
    [Fact]
    public void LoadingOverlayShowsAndTheReloginBoxHidesIt()
    {
        Start();
        EventManager.Fire("Load");
        Host.Step();
        Assert.True(UILoading.instance.gameObject.activeSelf);
        EventManager.Fire("Event.OnShowReloginMessageBox");
        Assert.False(UILoading.instance.gameObject.activeSelf);
    }

    // A dimmed form puts the dimmer on its own panel above the topmost other panel (the HUD), under the form;
    // closing the form hides the dimmer again.
    [Fact]
    public void DimmerGoesAboveTheTopPanelUnderTheForm()
    {
        Start();
        EventManager.Fire("ShowD");
        Host.Step();
        UIPanel dim = UIDimmer.instance.GetComponent<UIPanel>();
        Assert.NotNull(dim);
        Assert.True(dim.depth > hud.GetComponent<UIPanel>().depth);
        Assert.True(Form(2).GetComponent<UIPanel>().depth > dim.depth);
        EventManager.Fire("CloseD");
        Host.Step();
        Assert.False(UIDimmer.instance.gameObject.activeSelf);
        Assert.True(UIDimmer.instance.GetComponent<UIPanel>() == null);
    }

    // Events held by DelayedEventManager wait while the API worker is stopped and fire in time order once a new
    // one resumes firing.
    [Fact]
    public void HeldEventsWaitWhileTheApiWorkerIsStopped()
    {
        Start();
        DelayedEventManager.Fire(1f, "Event.Test.B", new System.Collections.Generic.Dictionary<string, object> { { "n", 1 } });
        Global.Instance.Server.SetApiCallWorkerStop(true);
        Host.RunFor(2f);
        Assert.Equal("", LuaGlobal("seen"));
        DelayedEventManager.Fire(0f, "Event.Test.C", new System.Collections.Generic.Dictionary<string, object> { { "n", 2 } });
        Host.Step();
        Assert.Equal("B1;C2;", LuaGlobal("seen"));
    }
}
