using System;
using UnityEngine;
using Xunit;

// Login and update.
public class LoginTests : IDisposable
{
    public LoginTests() { TestEnv.Reset(); }
    public void Dispose() { GameServerHost.UpdateRoot = GameServerHost.UpdateRootBackup = null; }

    [Fact]
    public void LoginDownloadsTheUpdateAndLoadsTheCity()
    {
        TestEnv.Start();

        // One bundle a top-level asset folder but Resources (tests add folders such as Scripts).
        Assert.Equal(System.IO.Directory.GetDirectories(TestEnv.AssetsDir).Length - 1, Global.Instance.AssetBundleMgr.getAllPreDownloadBundle().Count);
        // A key that only the bundled table holds: the table came with the update.
        Assert.Equal("Loading...", Localization.Get("NowLoading"));
        Assert.Equal("1000,1000", BaseAPICall.ClientVersion);
        Assert.True(Global.Instance.Server.IsOnline);
    }

    // Out of date: a box instead of the City. Its button opens the server's url (desktop), or the store
    // page and then the store box comes back (iPhone).
    [Theory]
    [InlineData(RuntimePlatform.WindowsPlayer, "VersionOutOfDateDownload", "download/")]
    [InlineData(RuntimePlatform.IPhonePlayer, "VersionOutOfDateStore", "market://details?id=")]
    public void OutOfDateShowsTheDownloadBox(RuntimePlatform platform, string text, string url)
    {
        GameServerHost.LoginReply = "outofdate";
        Host.Platform = platform;
        Application.LoadLevel("Login");
        Assert.Equal(string.Format(Localization.Get(text), "AppStore"), MsgBox.Wait());
        MsgBox.Press("ButtonOK");
        Host.RunFor(1f);
        Assert.True(TestEnv.Logged("Application.OpenURL: " + (url.Contains(":") ? url : TestEnv.ServerRoot + url)));
        Assert.Equal(platform == RuntimePlatform.IPhonePlayer, GameObject.Find("UIMessageBox") != null);
        Assert.Equal("Login", Host.LoadedScene);
    }

    [Fact]
    public void TimeoutLogsInAgainWithTheServerTime()
    {
        GameServerHost.LoginReply = "timeout";
        TimeStamp.SetOffset(0);
        TestEnv.Start();
        Assert.True(TestEnv.Logged("\"timeout\""));
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Assert.InRange(TimeStamp.getServerTimeStamp(), now - 20, now + 2);
    }

    [Theory]
    [InlineData(true)]  // the stored UDID is the device id: a new random one
    [InlineData(false)] // another stored UDID: back to the device id
    public void KeyNotMatchSwapsTheUdidAndLogsInAgain(bool storedIsDevice)
    {
        string device = SystemInfo.deviceUniqueIdentifier;
        PlayerPrefs.SetString("UDID", storedIsDevice ? device : "old-udid");
        PlayerPrefs.SetString("LoginKey", "stale");
        GameServerHost.LoginReply = "keynotmatch";
        Application.LoadLevel("Login");
        Assert.Equal(Localization.Get("LoginKeyNotMatch"), MsgBox.Wait());
        GameServerHost.LoginReply = "OK";
        MsgBox.Press("ButtonOK");
        Assert.True(Host.RunUntil(() => Host.LoadedScene == "City"));
        string udid = PlayerPrefs.GetString("UDID");
        Assert.True(storedIsDevice ? Guid.TryParse(udid, out _) : udid == device, udid);
        Assert.Equal(udid, Global.Instance.UDID);
        Assert.False(PlayerPrefs.HasKey("LoginKey"));
    }

    // The member URI answers "temptotest"; only the test-release one lets the login reach the City.
    [Fact]
    public void TempToTestSwitchesToTheTestReleaseUris()
    {
        GameServerHost.LoginReply = "temptotest";
        TestEnv.Start();
        Assert.True(Global.Instance.TestRelMode);
        Assert.Equal(Player.Settings["ApiURI_TestRel"], Global.Instance.Server.ApiURI);
    }

    // An update root that fails gives way to the backup root, for the list and the bundles.
    [Fact]
    public void AFailedUpdateRootFallsBackToTheBackup()
    {
        GameServerHost.UpdateRoot = TestEnv.ServerRoot + "nope/";
        GameServerHost.UpdateRootBackup = TestEnv.ServerRoot + "update/";
        TestEnv.Start();
    }

    [Theory]
    [InlineData("member/", "Incorrect update file format")] // fetched, but "[]" names no bundle
    [InlineData("nope/", "404")]                            // not fetched
    public void ABadUpdateListOffersARelogin(string root, string text)
    {
        GameServerHost.UpdateRoot = TestEnv.ServerRoot + root;
        Application.LoadLevel("Login");
        Assert.Contains(text, MsgBox.Wait());
        Assert.Equal(Localization.Get("DowloadFailedErrorTitle"), MsgBox.Label("Title"));
        Assert.Equal("Login", Host.LoadedScene);
    }

    [Fact]
    public void DebugModeLogsInOnlyWhenAnAccountIsClicked()
    {
        Player.Settings["DebugMode"] = "true";
        Application.LoadLevel("Login");
        Assert.False(Host.RunUntil(() => TestEnv.Logged("cbLoginComplate"), 1f));
        Host.ClickButton("User1 (test-udid)");
        Assert.True(Host.RunUntil(() => Host.LoadedScene == "City"));
        Assert.Equal("test-udid", Global.Instance.UDID);
    }
}

// The game's message box (UIMessageBox.Show): wait for it, read a label, press a button.
static class MsgBox
{
    public static string Wait()
    {
        Assert.True(Host.RunUntil(() => GameObject.Find("UIMessageBox") != null, 20f), string.Join("\n", TestEnv.Logs));
        return Label("Text");
    }

    public static string Label(string name) { return GameObject.Find("UIMessageBox/" + name).GetComponent<UILabel>().text; }

    public static void Press(string button)
    {
        GameObject go = GameObject.Find("UIMessageBox/" + button);
        UIEventListener.Get(go).onClick(go);
    }
}
