using UnityEngine;
using Xunit;

// The game network (link UDID, Game Center sign-in, achievements) and local notifications.
public class NetworkTests
{
    public NetworkTests() { TestEnv.Reset(); }

    // The login links the account to the game network; the desktop player's network answers at once.
    [Fact]
    public void LoginLinksTheUdid()
    {
        int linked = 0;
        EventManager.EventHandler h = r => linked++;
        EventManager.Subscribe("Event.LinkUDID.OK", h, false);
        try
        {
            TestEnv.Start();
            Assert.Equal(1, linked);
        }
        finally { EventManager.Unsubscribe("Event.LinkUDID.OK", h); }
    }

    // On iOS the login's link step starts Game Center, which signs nobody in on the stand-in: nothing is linked. A
    // player who does sign in is linked to the server, unless a login key is already stored.
    [Theory]
    [InlineData(false, null, false)]
    [InlineData(true, null, true)]
    [InlineData(true, "key", false)]
    public void GameCenterSignInLinksOnlyANewPlayer(bool signedIn, string loginKey, bool posted)
    {
        Host.Platform = RuntimePlatform.IPhonePlayer;
        TestEnv.Start();
        Assert.True(TestEnv.Logged("Player Authed Failed"));
        if (loginKey != null) PlayerPrefs.SetString("LoginKey", loginKey);
        Assert.True(Global.Instance.Server.IsQueueEmpty());
        TestEnv.Logs.Clear();
        if (signedIn) GameCenterManager.dispatcher.dispatch("game_center_player_authenticated", new ISN_Result(true));
        else IOSGameNetwork.ConnectManually();
        Assert.Equal(!signedIn, TestEnv.Logged("Player Authed Failed"));
        Assert.Equal(posted, !Global.Instance.Server.IsQueueEmpty());
    }

    // An achievement counts as new once per device, remembered across starts.
    [Fact]
    public void AchievementIsMarkedUnlockedOncePerDevice()
    {
        IOSGameNetwork.UnlockAchievement("first_win");
        Host.Reset();
        Assert.False(CommonGameNetwork.MarkAchievementUnlockInLocal("first_win"));
        Assert.True(CommonGameNetwork.MarkAchievementUnlockInLocal("second_win"));
    }

    // Each reminder type keeps its latest setting, past ones are dropped, rescheduling does not stack reminders,
    // and cancelling clears them and the badge.
    [Fact]
    public void LocalNotificationsAreScheduledOncePerTypeAndCancelled()
    {
        var center = ISN_Singleton<IOSNotificationController>.instance;
        CommonGameNetwork.CleanNotificationMap();
        CommonGameNetwork.SetNotification(600, "ships built", CommonGameNetwork.NotificationType.ShipBuild);
        CommonGameNetwork.SetNotification(300, "ships ready", CommonGameNetwork.NotificationType.ShipBuild);
        CommonGameNetwork.SetNotification(0, "fuel full", CommonGameNetwork.NotificationType.Fuel);
        center.badgeNumber = 3;
        IOSGameNetwork.ScheduleAllLocalNotification();
        IOSGameNetwork.ScheduleAllLocalNotification();
        var n = Assert.Single(center.notifications);
        Assert.Equal("ships ready", n.Value);
        Assert.InRange(n.Key, 299, 300);
        Assert.Equal(0, center.badgeNumber);
        IOSGameNetwork.CancelAllLocalNotification();
        Assert.Empty(center.notifications);
    }
}
