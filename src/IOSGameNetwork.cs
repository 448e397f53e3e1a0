/*
 * Wraps Game Center on iOS. Init registers the authentication listener once and starts sign-in; a
 * successful sign-in links the Game Center player to the game account on the server. The other
 * methods report scores and achievements and schedule local notifications, taking notification and
 * achievement state from CommonGameNetwork.
 */
using UnityEngine;
using System.Collections.Generic;
using UnionAssets.FLE;

public class IOSGameNetwork
{
    public static string Name = "GameCenter";

    static bool mIOSGameCenterIsInited = false;

    public static void Init()
    {
        if (!mIOSGameCenterIsInited)
        {
            // The listener is added before init so the authentication result is not missed; the
            // flag keeps repeated calls from adding it twice.
            GameCenterManager.dispatcher.addEventListener("game_center_player_authenticated", OnAuth);

            //Init game center
            GameCenterManager.init();
            mIOSGameCenterIsInited = true;
        }

    }

    public static void ConnectManually()
    {
        // Starts sign-in again without adding a listener; the link step runs only if Init added
        // one earlier.
        GameCenterManager.init();
    }

    static void OnAuth(CEvent e)
    {
        ISN_Result res = e.data as ISN_Result;

        if (res.IsSucceeded)
        {
            Debug.Log("Player Authed ID: " + GameCenterManager.player.playerId + "\nAlias: " + GameCenterManager.player.alias);

            LinkUDID(false);
        }
        else
        {
            Debug.Log("Player Authed Failed");
        }
    }

    public static bool IsConnected()
    {
        return GameCenterManager.IsPlayerAuthed;
    }

    public static void ReportTrophy(int value)
    {
        string trophy = "com.alvilio.ssw.trophy";
        GameCenterManager.reportScore(value, trophy);
    }


    public static void UnlockAchievement(string id)
    {
        bool isUnlock = CommonGameNetwork.MarkAchievementUnlockInLocal(id);

        // Submitted at 100 percent, and only on the first local unlock of an id.
        if (isUnlock)
        {
            GameCenterManager.submitAchievement(100f, "com.alvilio.com.ssw." + id);
        }

    }

    public static void showLeaderBoardUI()
    {
        GameCenterManager.showLeaderBoards();
    }

    public static void showAchievementsUI()
    {
        GameCenterManager.showAchievements();
    }


    public static void ScheduleAllLocalNotification()
    {
        // Cancelling first makes each call replace the whole set instead of adding duplicates;
        // each pending entry fires after its remaining seconds.
        CancelAllLocalNotification();


        List<CommonGameNetwork.Notification> list = CommonGameNetwork.GetNotifications();
        foreach (CommonGameNetwork.Notification n in list)
        {
            ISN_Singleton<IOSNotificationController>.instance.ScheduleNotification(n.sec, n.msg, true, 1);
            Debug.Log("ScheduleLocalNotification: " + n.sec + ", " + n.msg);
        }
    }

    public static void CancelAllLocalNotification()
    {
        // Clears the badge count as well as the queued notifications.
        ISN_Singleton<IOSNotificationController>.instance.ApplicationIconBadgeNumber(0);
        ISN_Singleton<IOSNotificationController>.instance.CancelAllLocalNotifications();
    }

    public static void LinkUDID(bool force = false)
    {
        // Without force, linking is skipped whenever a LoginKey is already stored.
        if (!force)
        {
            string netLoginKey = PlayerPrefs.GetString("LoginKey", string.Empty);
            if (netLoginKey != string.Empty) return;
        }


        // Placeholder values are sent in the editor; the Game Center player is read only outside
        // it.
        string netId = "editor_mode_no_id";
        string netName = "editor_mode_no_name";

        if (!Application.isEditor)
        {
            netId = GameCenterManager.player.playerId;
            netName = GameCenterManager.player.displayName;
        }

        Dictionary<string, object> kv = new Dictionary<string, object>();
        kv.Add("platform", "ios");
        kv.Add("netid", netId);
        kv.Add("netname", netName);

        // The force key is sent only when force is true.
        if (force)
        {
            kv.Add("force", force);
        }

        Global.Instance.Server.ActAsPost("link_gamenet", kv
            , string.Empty, false, null);
    }
}
