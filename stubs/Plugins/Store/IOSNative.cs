// Stand-in for Stan's Assets IOS Native: StoreKit loads with no products and fails a purchase, Game Center never authenticates, local notifications are kept in a list.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

/// <summary>
/// Every reply comes within the call and nothing reaches StoreKit or Game Center:
/// IOSBillingInitChecker marks the IOSInAppPurchaseManager singleton loaded and runs its listener
/// inside its constructor, and GameCenterManager.init reports failure on its static dispatcher.
/// </summary>
public class ISN_Singleton<T> : SA_Singleton<T> where T : MonoBehaviour { }

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
    public const string TRANSACTION_COMPLETE = "transaction_complete";

    public bool IsInAppPurchasesEnabled { get { return false; } }
    public bool IsStoreLoaded { get; set; }
    public List<IOSProductTemplate> products = new List<IOSProductTemplate>();

    // Nothing is paid: the transaction fails.
    public void buyProduct(string productIdentifier)
    {
        dispatch(TRANSACTION_COMPLETE, new IOSStoreKitResponse { productIdentifier = productIdentifier, state = InAppPurchaseState.Failed,
            error = new IOSStoreKitError { code = 2, description = "Payment not made" } });
    }

    public void finishProduct(string productIdentifier)
    {
    }
}

// Calls back at once: the store counts as loaded, with no products.
public class IOSBillingInitChecker
{
    public IOSBillingInitChecker(Action listener)
    {
        IOSInAppPurchaseManager.instance.IsStoreLoaded = true;
        listener();
    }
}

public class IOSProductTemplate
{
    public string id;
    public string title;
    public string price;
    public string localizedPrice;
    public string currencyCode;
    public string currencySymbol;
}

public class IOSStoreKitError
{
    public int code;
    public string description;
}

public class IOSStoreKitResponse
{
    public string productIdentifier;
    public InAppPurchaseState state;
    public string receipt;
    public IOSStoreKitError error;
}

// The native pop-up is logged.
public class IOSNativePopUpManager
{
    public static void showMessage(string title, string message)
    {
        Debug.Log("IOSNativePopUpManager: " + title + ": " + message);
    }
}

public class IOSNotificationController : ISN_Singleton<IOSNotificationController>
{
    // Scheduled notifications as (seconds from now, message).
    public List<KeyValuePair<int, string>> notifications = new List<KeyValuePair<int, string>>();
    public int badgeNumber;

    public void ScheduleNotification(int time, string message, bool sound, int badges)
    {
        notifications.Add(new KeyValuePair<int, string>(time, message));
    }

    public void ApplicationIconBadgeNumber(int badges)
    {
        badgeNumber = badges;
    }

    public void CancelAllLocalNotifications()
    {
        notifications.Clear();
    }
}

public class ISN_Result
{
    public ISN_Result(bool succeeded) { IsSucceeded = succeeded; }
    public bool IsSucceeded { get; private set; }
}

public class GameCenterPlayerTemplate
{
    public string playerId = string.Empty;
    public string alias = string.Empty;
    public string displayName = string.Empty;
}

// init answers "not authenticated"; scores, achievements and the native views do nothing.
public class GameCenterManager : MonoBehaviour
{
    public static EventDispatcherBase dispatcher = new EventDispatcherBase();
    public static GameCenterPlayerTemplate player = new GameCenterPlayerTemplate();

    /// <summary>
    /// This stub always returns false, while IOS Native turns it true once Game Center
    /// authenticates the local player.
    /// </summary>
    public static bool IsPlayerAuthed { get { return false; } }

    public static void init()
    {
        dispatcher.dispatch("game_center_player_authenticated", new ISN_Result(false));
    }

    public static void reportScore(int score, string leaderboardId) { }
    public static void submitAchievement(float percent, string achievementId) { }
    public static void showLeaderBoards() { }
    public static void showAchievements() { }
}
