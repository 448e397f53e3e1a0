using System;
using UnityEngine;
using Xunit;

// Job 1: login and update.
public class LoginTests
{
    public LoginTests() { TestEnv.Reset(); }

    [Fact]
    public void LoginDownloadsTheUpdateAndLoadsTheCity()
    {
        TestEnv.Start();

        Assert.Equal(2, Global.Instance.AssetBundleMgr.getAllPreDownloadBundle().Count);
        Assert.Equal(new[] { "ENG", "CHS", "CHT", "JPN" }, Localization.knownLanguages);
        Assert.Equal("Connecting to the server...", Localization.Get("Loading_Connect"));
        Assert.Equal("1000,1000", BaseAPICall.ClientVersion);
        Assert.True(Global.Instance.Server.IsOnline);
        Assert.NotNull(HTTP.Request.cookies.GetCookies(new Uri(Global.Instance.Server.ApiURI.Replace("<act>", "x")))["session"]);
    }
}
