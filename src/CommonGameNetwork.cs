/*
 * Holds the shared local notification queue and the local achievement flags that the platform
 * network classes use. Its own connect, leaderboard, achievement and scheduling methods do
 * nothing, and IsConnected always returns false. Callers queue one notification per type with
 * SetNotification and later read the still-pending ones, with their remaining delay, from
 * GetNotifications.
 */
using UnityEngine;
using System.Collections.Generic;

// GameNetwork: for iOS > Game Center, for Android = Google Play Service
public class CommonGameNetwork
{
    public static string Name = "GameNetwork";

    public enum NotificationType
    {
        Building = 1,
        ShipBuild = 2,
        EP = 3,
        Fuel = 4,
        Warp = 5,
        Fleet = 6,
        GVGStatus = 7,
        END_OF_TYPE = 8,
    }

    public struct Notification
    {
        public System.DateTime fireTime;
        public int sec;
        public string msg;
        public NotificationType type;
    }

    //notification 
    static Dictionary<NotificationType, Notification> mPendingNotifications = new Dictionary<NotificationType, Notification>();

    public static void Init()
    {

    }

    public static void ReportTrophy(int value)
    {

    }

    public static void ConnectManually()
    {

    }

    public static bool IsConnected()
    {
        return false;
    }

    public static void LinkUDID(bool force = false)
    {
        // Reports the link as done at once; nothing is sent anywhere.
        EventManager.Fire("Event.LinkUDID.OK");
    }

    public static void showLeaderBoardUI()
    {
    }

    public static void showAchievementsUI()
    {
    }

    public static void UnlockAchievement(string id)
    {
    }

    public static void ScheduleAllLocalNotification()
    {
    }
    public static void CancelAllLocalNotification()
    {
    }

    /// <summary>
    /// Returns true only when nothing is stored yet under the id's key. It then stores a marker and
    /// saves it, so every later call with the same id returns false.
    /// </summary>
    public static bool MarkAchievementUnlockInLocal(string id)
    {
        string unlockKey = "Achievement_" + id;

        bool isUnlock = string.IsNullOrEmpty(PlayerPrefs.GetString(unlockKey));

        if (isUnlock)
        {
            PlayerPrefs.SetString(unlockKey, "true");
            PlayerPrefs.Save();
        }
        return isUnlock;
    }

    public static void CleanNotificationMap()
    {
        mPendingNotifications.Clear();
    }

    public static void SetNotification(int sec_offset, string message, NotificationType type)
    {
        // Add is used only for a new type, because Dictionary.Add throws on an existing key; the
        // else branch overwrites the entry through the indexer.
        if (!mPendingNotifications.ContainsKey(type))
        {

            Notification n;
            n.sec = sec_offset;
            n.msg = message;
            n.fireTime = System.DateTime.UtcNow;
            n.type = type;
            mPendingNotifications.Add(type, n);
        }
        else
        {

            // Notification is a struct, so this is a copy that must be written back; changing n
            // alone would leave the stored entry unchanged.
            Notification n = mPendingNotifications[type];
            n.sec = sec_offset;
            n.msg = message;
            n.fireTime = System.DateTime.UtcNow;
            n.type = type;
            mPendingNotifications[type] = n;
        }

        Debug.Log("SetNotification " + sec_offset + " " + message + " " + type);

    }

    public static List<Notification> GetNotifications()
    {
        List<Notification> ret = new List<Notification>();

        foreach (KeyValuePair<NotificationType, Notification> kv in mPendingNotifications)
        {
            // The remaining delay is the original offset minus the time since it was set. An entry
            // queued with 600 seconds and read 120.4 seconds later returns 479 after truncation.
            // Entries at or past zero are left out of the result but stay in the map.
            System.TimeSpan span = System.DateTime.UtcNow - kv.Value.fireTime;
            double passed = span.TotalSeconds;

            double newOffset = kv.Value.sec - passed;
            if (newOffset > 0)
            {
                Notification n = kv.Value;
                n.sec = (int)newOffset;

                ret.Add(n);
            }
        }

        return ret;
    }
}
