// Stand-in for Stan's Assets Android Native billing: set-up succeeds with no products and nothing owned; purchase and consume fail.
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
    private static T mInstance;

    public static T instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                mInstance = go.AddComponent<T>();
            }
            return mInstance;
        }
    }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public const string ON_BILLING_SETUP_FINISHED = "on_billing_setup_finished";
    public const string ON_RETRIEVE_PRODUC_FINISHED = "on_retrieve_produc_finished";
    public const string ON_PRODUCT_PURCHASED = "on_product_purchased";
    public const string ON_PRODUCT_CONSUMED = "on_product_consumed";

    public bool IsConnectd { get; private set; }
    public bool IsConnectingToServiceInProcess { get; private set; }
    public bool IsInventoryLoaded { get; private set; }
    public bool IsProductRetrievingInProcess { get; private set; }
    public AndroidInventory inventory = new AndroidInventory();

    public void loadStore()
    {
        // Reports success at once, inside this call, where the library connects to Google Play
        // billing and dispatches the result later, so listeners must be added before calling.
        IsConnectd = true;
        dispatch(ON_BILLING_SETUP_FINISHED, new BillingResult(BillingResult.OK, "Setup successful."));
    }

    public void retrieveProducDetails()
    {
        // The inventory stays empty: no products or purchases are filled in, and the result again
        // comes within the call.
        IsInventoryLoaded = true;
        dispatch(ON_RETRIEVE_PRODUC_FINISHED, new BillingResult(BillingResult.OK, "Inventory refresh done."));
    }

    // Nothing is paid: a purchase is answered as cancelled.
    public void purchase(string SKU)
    {
        dispatch(ON_PRODUCT_PURCHASED, new BillingResult(BillingResult.USER_CANCELED, "Not paid: " + SKU));
    }

    // Nothing is ever owned, so there is nothing to consume.
    public void consume(string SKU)
    {
        dispatch(ON_PRODUCT_CONSUMED, new BillingResult(BillingResult.ITEM_NOT_OWNED, "Item not owned: " + SKU));
    }
}

public class AndroidInventory
{
    public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
    public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
}

public class BillingResult
{
    public const int OK = 0;
    public const int USER_CANCELED = 1;
    public const int ITEM_NOT_OWNED = 8;

    public BillingResult(int response, string message)
    {
        this.response = response;
        this.message = message;
    }

    public int response { get; private set; }
    public string message { get; private set; }
    public GooglePurchaseTemplate purchase { get; private set; }
    public bool isSuccess { get { return response == OK; } }
}

public class GoogleProductTemplate
{
    public string SKU;
    public string title;
    public string price;
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string originalJson;
    public string signature;
}

// The native pop-up is logged.
public class AndroidMessage
{
    public static void Create(string title, string message)
    {
        Debug.Log("AndroidMessage: " + title + ": " + message);
    }
}
