/*
 * Tests LuaRunner: requiring each C# library, a module stored as text, calling GameObject from
 * Lua, events passed from the game into OnEvent and back out through FormManager, and how errors
 * surface. GetGlobal reads the globals that scripts set.
 */
using System.Collections.Generic;
using UniLua;
using UnityEngine;
using Xunit;

// The Lua runtime (LuaRunner, UniLua.LuaFile, libraries, events both ways, GetFromLua).
public class LuaTests
{
    public LuaTests() { TestEnv.Reset(); }

    /// <summary>
    /// Converts the global on top of the stack. Numbers become double, booleans become bool and
    /// anything else goes through ToString. It pops the value so the stack stays balanced.
    /// </summary>
    internal static object GetGlobal(ILuaState lua, string name)
    {
        lua.GetGlobal(name);
        object v = lua.Type(-1) == LuaType.LUA_TNUMBER ? lua.ToNumber(-1) : lua.Type(-1) == LuaType.LUA_TBOOLEAN ? lua.ToBoolean(-1) : (object)lua.ToString(-1);
        lua.Pop(1);
        return v;
    }

    [Fact]
    public void BundledScriptOpensEveryLibraryAndTradesEventsWithTheGame()
    {
        // The test requires this .txt file under util/TxtedLua as Scripts.util.helper.
        TestEnv.Asset("Scripts/util/TxtedLua/helper.txt", "return { k = 7 }");
        string main = TestEnv.Script("main", @"
local t = {}
for _, n in ipairs({'GsAPI.cs','CityEngine.cs','BattleEngine.cs','FormManager.cs','LuaGUIHelper.cs','UnityEngine.GameObject','Arrow.cs','libStore.cs'}) do
  t[#t+1] = type(require(n))
end
libs = table.concat(t, ',')
k = require('Scripts.util.helper').k
local go = require 'UnityEngine.GameObject'
box = go.GameObject_Name(go.Find('Box/Lid'))
local fm = require 'FormManager.cs'
function OnEvent(name, a)
  if name:find('^Event%.Test') then got = (got or '') .. name .. ';' end
  if name == 'Event.Test.Ping' then
    fm.FireEventEndOfFrame('Event.Test.Now', { n = a, t = { 5, 'x', { deep = true } } })
    fm.FireDelayEvent('Event.Test.Later', {}, 1)
  end
end");
        TestEnv.Start();
        new GameObject("FormManager").AddComponent<FormManager>();
        new GameObject("Lid").transform.parent = new GameObject("Box").transform;
        var lua = TestEnv.RunScript(main).Lua;
        Assert.Equal("table,table,table,table,table,table,table,table", GetGlobal(lua, "libs"));
        // Lua numbers come back as double, so the expected value is 7.0.
        Assert.Equal(7.0, GetGlobal(lua, "k"));
        Assert.Equal("Lid", GetGlobal(lua, "box"));

        var fired = new List<EventManager.ResponseData>();
        EventManager.Subscribe("Event.Test.Now", r => fired.Add(r));
        EventManager.Subscribe("Event.Test.Later", r => fired.Add(r));
        // OnEvent runs at once and asks for an end-of-frame event and a one-second delayed event.
        // Neither has fired yet.
        EventManager.Fire("Event.Test.Ping", 3);
        Assert.Empty(fired);
        Host.Step();
        // A Lua table arrives as a Dictionary<object, object>. Its array part is keyed 1.0, 2.0,
        // 3.0, and nested tables convert the same way.
        var p = Assert.IsType<Dictionary<object, object>>(Assert.Single(fired).data[1]);
        Assert.Equal(3.0, p["n"]);
        var t = (Dictionary<object, object>)p["t"];
        Assert.Equal(5.0, t[1.0]);
        Assert.Equal("x", t[2.0]);
        Assert.Equal(true, ((Dictionary<object, object>)t[3.0])["deep"]);
        // At 0.8 seconds the delayed event is still held; by 1.1 seconds it has fired.
        Host.RunFor(0.8f);
        Assert.Single(fired);
        Host.RunFor(0.3f);
        Assert.Equal("Event.Test.Later", fired[1].data[0]);
        // OnEvent also receives the events the script itself sent, in the order they fired.
        Assert.Equal("Event.Test.Ping;Event.Test.Now;Event.Test.Later;", GetGlobal(lua, "got"));
    }

    [Fact]
    public void LibraryErrorsReachPcallAndScriptErrorsAreLogged()
    {
        string main = TestEnv.Script("errs", @"
local fm = require 'FormManager.cs'
ok1, e1 = pcall(require('LuaGUIHelper.cs').GetLng)
ok2, e2 = pcall(fm.FireEventEndOfFrame, 'E', 5)
ok3, e3 = pcall(fm.FireEventEndOfFrame, 'E', { [true] = 1 })
function OnEvent(name) error('bad handler') end
error('bad script')");
        TestEnv.Start();
        var lua = TestEnv.RunScript(main).Lua;
        Assert.Equal(false, GetGlobal(lua, "ok1"));
        Assert.Contains("Request 1 param", (string)GetGlobal(lua, "e1"));
        Assert.Contains("table expected", (string)GetGlobal(lua, "e2"));
        Assert.Contains("key only support string, number", (string)GetGlobal(lua, "e3"));
        // A top-level script error is logged with the script path, and a handler error is logged
        // with the event name.
        Assert.True(TestEnv.Logged("LuaRunner: Scripts/errs.lua:") && TestEnv.Logged("bad script"));
        EventManager.Fire("Event.Test.X");
        Assert.True(TestEnv.Logged("LuaRunner: OnEvent(Event.Test.X):"));
    }
}
