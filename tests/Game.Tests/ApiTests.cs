using System;
using System.Collections.Generic;
using UniLua;
using UnityEngine;
using Xunit;

// The server API queue, retries and reply events, the Lua GsAPI library, the web socket and the ping.
public class ApiTests
{
    // OnEvent gets every event: name=first argument/whether the request queue was empty then.
    readonly string script = TestEnv.Script("apitest", @"api = require 'GsAPI.cs'
got = ''
function OnEvent(name, a) got = got .. name .. '=' .. tostring(a) .. '/' .. tostring(api.IsRequestQueueEmpty()) .. ';' end");

    public ApiTests() { TestEnv.Reset(); }

    // After the login, a LuaRunner that InsertGlobalLua puts on Global runs the script.
    LuaRunner StartLua()
    {
        TestEnv.Start();
        return TestEnv.RunScript(script);
    }

    static void Do(LuaRunner lua, string code) { Assert.Equal(ThreadStatus.LUA_OK, lua.Lua.L_DoString(code)); }

    static string Got(LuaRunner lua)
    {
        lua.Lua.GetGlobal("got");
        string s = lua.Lua.ToString(-1);
        lua.Lua.Pop(1);
        return s;
    }

    // The GET's query and the POST's fields reach the server; each reply instruction fires as an event.
    // The POST is held at the queue's head while the GET is pending.
    [Fact]
    public void LuaCallsReachTheServerAndTheirRepliesFireAsEvents()
    {
        LuaRunner lua = StartLua();
        Do(lua, "api.ActAsGet('store', {platform = 'google'}) api.ActAsPost('store', {platform = 'ios', product = 'p1'})");
        Assert.True(Host.RunUntil(() => Got(lua).Contains("p1")), Got(lua));
        Assert.Equal("Event.Store.GoogleValidationComplete=false/false;Event.Store.IOSValidationComplete=p1/true;", Got(lua));
    }

    [Theory]
    [InlineData(false, "http://127.0.0.1:1/<act>", 3)] // API call, connection refused: resent twice
    [InlineData(true, "http://127.0.0.1:1/<act>", 1)]  // member call, connection refused: not resent
    [InlineData(true, "nope/<act>", 3)]                 // member call, HTTP 404: resent twice
    public void AFailedCallIsResentAtMostTwiceThenOffersARelogin(bool member, string target, int sends)
    {
        TestEnv.Start();
        string uri = target.StartsWith("http") ? target : TestEnv.ServerRoot + target;
        Global.Instance.Server.Reinit(uri, uri);
        if (member) Global.Instance.Server.ActMemberApi("fail", new Dictionary<string, object>());
        else Global.Instance.Server.ActAsGet("fail", string.Empty);
        MsgBox.Wait();
        Assert.Equal(sends, TestEnv.Logs.FindAll(l => l.Contains("API fail error")).Count);
        Assert.Equal(Localization.Get("Error"), MsgBox.Label("Title"));
    }

    // The update list is text, not JSON: the error box, whose button logs in anew.
    [Fact]
    public void AReplyThatIsNotAListOfInstructionsShowsTheErrorBox()
    {
        TestEnv.Start();
        Global.Instance.Server.Reinit(Player.Settings["MemberURI"], TestEnv.ServerRoot + "update/<act>");
        Global.Instance.Server.ActAsGet(GameServerHost.UpdateListName, string.Empty);
        Assert.Equal(Localization.Get("CannotDecodeJson"), MsgBox.Wait());
        MsgBox.Press("ButtonOK");
        Assert.True(Host.RunUntil(() => Host.LoadedScene == "Login"));
        Assert.True(Host.RunUntil(() => Host.LoadedScene == "City"));
    }

    [Fact]
    public void WebSocketMessagesComeBackAsEvents()
    {
        LuaRunner lua = StartLua();
        Do(lua, "api.StartWebSocket()");
        // Sent each frame: nothing goes out until the socket is open.
        Assert.True(Host.RunUntil(() => { Do(lua, "api.WebSocketSend('hello')"); return Got(lua).Contains("Event.Socket.Echo=hello"); }));
    }

    [Theory]
    [InlineData(true, 10.1f)]   // GsAPI pings over the open socket every 10 s online
    [InlineData(false, 100.1f)] // TimeStamp pings over HTTP every 100 s; its lag is measured from that ping
    public void APongSetsTheServerTime(bool socket, float seconds)
    {
        LuaRunner lua = StartLua();
        if (socket)
        {
            Do(lua, "api.StartWebSocket()");
            Assert.True(Host.RunUntil(() => { Do(lua, "api.WebSocketSend('x')"); return Got(lua).Contains("Echo"); }));
        }
        TimeStamp.SetOffset(0);
        Host.RunFor(seconds / 2);
        Assert.False(Host.RunUntil(() => TimeStamp.getServerTimeStamp() > 1e9, 0.5f, 0f));
        Host.RunFor(seconds / 2);
        Assert.True(Host.RunUntil(() => TimeStamp.getServerTimeStamp() > 1e9, 10f, 0f));
        Assert.InRange(TimeStamp.getServerTimeStamp(), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - (socket ? 60 : 5), DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 2);
    }
}
