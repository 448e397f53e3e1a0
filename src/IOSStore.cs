/*
 * Connects the iOS in-app purchase manager to the game. The constructor registers the transaction
 * listener, starts the init checker and subscribes to the server validation event. When the store
 * has loaded, the product list is published. Each purchased or restored transaction sends its
 * encrypted receipt to the server, and the transaction is finished only when the server's
 * validation reply names the product.
 */
using UnityEngine;
using System.Collections.Generic;
using UnionAssets.FLE;

public class IOSStore
{
    /// <summary>
    /// Holds the checker so it stays referenced until OnIOSStoreKitInited clears it.
    /// </summary>
    protected static IOSBillingInitChecker mIOSBillingInitChecker;
    public IOSStore()
    {
        IOSInAppPurchaseManager.instance.addEventListener(IOSInAppPurchaseManager.TRANSACTION_COMPLETE, OnIOSTransactionComplete);

        // The checker is given OnIOSStoreKitInited as its callback.
        mIOSBillingInitChecker = new IOSBillingInitChecker(OnIOSStoreKitInited);

        EventManager.Subscribe("Event.Store.IOSValidationComplete", OnEventIOSServerValidationComplete, true);
    }

    /// <summary>
    /// Call After loaded StoreKit
    /// </summary>
    static void OnIOSStoreKitInited()
    {

        Debug.LogWarning("IsInAppPurchasesEnabled: " + IOSInAppPurchaseManager.instance.IsInAppPurchasesEnabled);
        Debug.LogWarning("IsStoreLoaded: " + IOSInAppPurchaseManager.instance.IsStoreLoaded);
        Debug.LogWarning("products count: " + IOSInAppPurchaseManager.instance.products.Count);

        mIOSBillingInitChecker = null;

        List<Dictionary<string, object>> res = new List<Dictionary<string, object>>();

        foreach (IOSProductTemplate sp in IOSInAppPurchaseManager.instance.products)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            data.Add("Name", sp.title);
            data.Add("Price", sp.price);

            data.Add("iTunesID", sp.id);
            // Uses the same keys as the Google list, with GoogleID empty and the localized price
            // and currency filled in.
            data.Add("GoogleID", string.Empty);

            data.Add("LocalPrice", sp.localizedPrice);
            data.Add("Currency", sp.currencyCode);
            data.Add("CurrencySymbol", sp.currencySymbol);
            res.Add(data);
        }
        EventManager.Fire("Event.StoreItems", res);

    }

    static void OnIOSTransactionComplete(CEvent e)
    {

        IOSStoreKitResponse response = e.data as IOSStoreKitResponse;


        Debug.Log("STORE KIT GOT BUY: " + response.productIdentifier);
        Debug.Log("OnTransactionComplete: state: " + response.state);

        switch (response.state)
        {
            case InAppPurchaseState.Purchased:
            case InAppPurchaseState.Restored:
                Debug.Log("RECIPT: " + response.receipt);

                // Identifier refere to what product user has bought. It is the same id as you have specified in itunes connect.
                Debug.Log("[Store] SendIOSReceiptsForValidation");
                // The receipt is encrypted and sent with the product id; the server's reply
                // arrives later through Event.Store.IOSValidationComplete.
                Global.Instance.Server.ActAsGet("store", string.Empty  //id
                    , new KeyValuePair<string,string>("platform", "ios")
                    , new KeyValuePair<string,string>("product", response.productIdentifier)
                    , new KeyValuePair<string,string>("receipts", Global.Instance.Cryptor.Encrypt(response.receipt))
                    );

                // Success is announced here, before the server has validated the receipt, whereas
                // the Google path waits for consume.
                EventManager.Fire("Event.Buy.Responce", true, response.productIdentifier);
                break;
            case InAppPurchaseState.Deferred:
                // A deferred purchase counts as not bought and shows no popup.
                EventManager.Fire("Event.Buy.Responce", false);
                break;
            case InAppPurchaseState.Failed:
                IOSNativePopUpManager.showMessage(Localization.Get("Store_IAP_Fail"), response.error.description + " ErrCode:" + response.error.code);
                Debug.LogError("OnTransactionFailed " + response.error.description + " ErrCode:" + response.error.code);
                EventManager.Fire("Event.Buy.Responce", false);
                break;
        }

    }

    static void OnEventIOSServerValidationComplete(EventManager.ResponseData res)
    {
        string id = res.data[1] as string;
        string pid = null;
        // The product id in slot 2 is optional; with fewer than three entries pid stays null and
        // no transaction is finished.
        if (res.data.Count >= 3) {
			pid = res.data [2] as string;
        }

        Debug.Log("[Store] OnEventIOSServerValidationComplete: " + pid + ", " + id);
        if (!string.IsNullOrEmpty(pid))
        {
            IOSInAppPurchaseManager.instance.finishProduct(pid);
        }


    }
}
