/*
 * Runs Lua scripts against the LuaGUIHelper library after a full login and checks the globals they
 * leave: the server stamp after an offset and after a pong, and the helper's time and text
 * formatting. Each script is written before TestEnv.Start.
 */
using UnityEngine;
using Xunit;

// Server time and the LuaGUIHelper library, called from a script the game runs.
public class TimeTests
{
    public TimeTests() { TestEnv.Reset(); }

    [Fact]
    public void ScriptReadsServerTimeAfterOffsetAndPong()
    {
        // Each fired event stores the current server stamp in a global named after that event, so
        // the readings don't overwrite each other.
        string file = TestEnv.Script("time", @"local h = require 'LuaGUIHelper.cs'
function OnEvent(name) _G[name] = h.GetServerStamp() end");
        TestEnv.Start();
        var lua = TestEnv.RunScript(file).Lua;
        TimeStamp.SetOffset(1000000);
        EventManager.Fire("Event.Test.Read");
        Assert.Equal(1000000, (double)LuaTests.GetGlobal(lua, "Event.Test.Read"), 0);

        // As at login: the next pong (here with no frame in between, so no lag) sets the server time.
        TimeStamp.Reset();
        EventManager.Fire("Event.City.Pong", "Thu, 01 Jan 2015 00:00:00 GMT");
        Assert.Equal(1420070400, (double)LuaTests.GetGlobal(lua, "Event.City.Pong"), 0);
        // Later pongs are ignored.
        Host.Step();
        EventManager.Fire("Event.City.Pong", "Fri, 02 Jan 2015 00:00:00 GMT");
        Assert.Equal(1420070400, (double)LuaTests.GetGlobal(lua, "Event.City.Pong"), 0);
    }

    [Fact]
    public void HelperFunctionsFormatTimeAndText()
    {
        // The expected strings show 3725 s (1 h 2 m 5 s) cut to two units, 90061 s (1 d 1 h 1 m 1
        // s) given the three units asked for, and 59 s alone.
        string file = TestEnv.Script("texts", @"local h = require 'LuaGUIHelper.cs'
r1, r2, r3 = h.GetRemainTime(3725), h.GetRemainTime(90061, 3), h.GetRemainTime(59)
gmt, unix = h.UNIXtoGMTTime(1420070400), h.GMTTimetoUNIX('Thu, 01 Jan 2015 00:00:00 GMT')
ok, err = pcall(h.GMTTimetoUNIX, 'yesterday')
lng, esc = h.GetLng('Quit'), h.EscapLng('{Building_In_Complete}: {0}')");
        TestEnv.Start();
        var lua = TestEnv.RunScript(file).Lua;
        Assert.Equal("1h 2m", LuaTests.GetGlobal(lua, "r1"));
        Assert.Equal("1d 1h 1m", LuaTests.GetGlobal(lua, "r2"));
        Assert.Equal("59s", LuaTests.GetGlobal(lua, "r3"));
        Assert.Equal("Thu, 01 Jan 2015 00:00:00 GMT", LuaTests.GetGlobal(lua, "gmt"));
        Assert.Equal(1420070400.0, LuaTests.GetGlobal(lua, "unix"));
        Assert.Equal(false, LuaTests.GetGlobal(lua, "ok"));
        Assert.Equal("Quit the game?", LuaTests.GetGlobal(lua, "lng"));
        Assert.Equal("Complete: {0}", LuaTests.GetGlobal(lua, "esc"));
    }
}
