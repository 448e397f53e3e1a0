/*
 * Drives Google billing setup as a chain of event callbacks: connect, load the inventory, resend
 * receipts for purchases still owned, then attach purchase listeners and publish the product list.
 * A purchase is not reported as done when it is bought. Its receipt goes to the server, the
 * server's validation event triggers consume, and only the consumed event fires a successful
 * Event.Buy.Responce with the SKU. A failed connection hands over to libStore.LoadOtherStore.
 */
using UnityEngine;
using System.Collections.Generic;
using UnionAssets.FLE;

public class GoogleStore
{
    public GoogleStore()
    {
        Debug.Log("Android LoadStore start.");


        // When billing is already connected no setup event will come, so Step1 is called directly
        // with null.
        if (SA_Singleton<AndroidInAppPurchaseManager>.instance.IsConnectd)
        {
            // does inventory connected
            Step1_OnAndroidBillingConnected(null);
        }
        else
        {
            // The listener is added before loadStore so the setup result cannot be missed.
            // loadStore is skipped while a connection attempt is already in progress, whose result
            // arrives through the same event.
            SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener(AndroidInAppPurchaseManager.ON_BILLING_SETUP_FINISHED, Step1_OnAndroidBillingConnected);

            if (!SA_Singleton<AndroidInAppPurchaseManager>.instance.IsConnectingToServiceInProcess)
            {
                SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
            }
        }
    }

    static void Step1_OnAndroidBillingConnected(CEvent e)
    {
        Debug.Log("OnAndroidBillingConnected");

        // The null case comes only from the constructor's already-connected path, where there is
        // no result to read and no listener to remove.
        if (e == null)
        {
            Step1_OnAndroidBillingConnectFinished();
            return;
        }

        BillingResult result = e.data as BillingResult;


        // Removed here so a later setup event does not run this chain a second time.
        SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener(AndroidInAppPurchaseManager.ON_BILLING_SETUP_FINISHED, Step1_OnAndroidBillingConnected);


        if (result.isSuccess)
        {
            Step1_OnAndroidBillingConnectFinished();
        }
        else
        {
            Debug.Log("OnAndroidBillingConnected Failed: " + result.message + ";  " + result.response);

            libStore.LoadOtherStore();
        }
    }

    static void Step1_OnAndroidBillingConnectFinished()
    {
        Debug.Log("OnBillingConnected COMPLETE");

        // When the inventory is already loaded this only logs; listener setup and the item list
        // are reached only through Step2.
        if (SA_Singleton<AndroidInAppPurchaseManager>.instance.IsInventoryLoaded)
        {
            Debug.Log("OnAndroidBillingConnectFinished: IsInventoryLoaded COMPLETE");
        }
        else
        {
            // Follows the connect step's pattern: listen first, then start retrieval unless it is
            // already in progress.
            SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener(AndroidInAppPurchaseManager.ON_RETRIEVE_PRODUC_FINISHED, Step2_OnAndroidRetrieveProductsFinished);

            if (!SA_Singleton<AndroidInAppPurchaseManager>.instance.IsProductRetrievingInProcess)
            {
                SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
            }
        }
    }

    static void Step2_OnAndroidRetrieveProductsFinished(CEvent e)
    {
        Debug.Log("OnAndroidRetriveProductsFinised");

        BillingResult result = e.data as BillingResult;

        SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener(AndroidInAppPurchaseManager.ON_RETRIEVE_PRODUC_FINISHED, Step2_OnAndroidRetrieveProductsFinished);


        if (result.isSuccess)
        {

            Debug.Log("OnAndroidRetriveProductsFinised COMPLETE");

            // Subscribed before any receipt below is sent, so every validation reply finds a
            // handler.
            EventManager.Subscribe("Event.Store.GoogleValidationComplete", OnEventGoogleServerValidationComplete, true);

            //Consume GoogleProduct
            foreach(GooglePurchaseTemplate purchase in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases)
            {
                // Purchases still listed in the inventory have not been consumed, so their
                // receipts are sent again, and each one is consumed once the server validates it.
                string receipt = purchase.originalJson;
                string sig = purchase.signature;

                SendGoogleReceipt(receipt, sig);
            }


            OnGoogleStoreKitInited();
        }
        else
        {
            Debug.Log("OnAndroidRetriveProductsFinised FAILED: " + result.message + ";  " + result.response);
        }
    }

    /// <summary>
    /// Call After loaded StoreKit
    /// </summary>
    static void OnGoogleStoreKitInited()
    {
        // These listeners are attached only after the inventory step succeeds, so purchase and
        // consume events raised before then are not handled here.
        SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener(
            AndroidInAppPurchaseManager.ON_PRODUCT_PURCHASED,
            OnGoogleProductPurchased);

        SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener(
            AndroidInAppPurchaseManager.ON_PRODUCT_CONSUMED,
            OnGoogleProductConsumed);

        Debug.LogWarning("IsConnectd Google Store: " + SA_Singleton<AndroidInAppPurchaseManager>.instance.IsConnectd);
        Debug.LogWarning("IsInventoryLoaded: " + SA_Singleton<AndroidInAppPurchaseManager>.instance.IsInventoryLoaded);
        Debug.LogWarning("products count: " + SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products.Count);



        List<Dictionary<string, object>> res = new List<Dictionary<string, object>>();

        foreach (GoogleProductTemplate sp in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            data.Add("Name", sp.title);
            data.Add("Price", sp.price);

            // Fields this platform does not supply are set to empty strings so each item has the
            // same keys as the iOS list; LocalPrice repeats price.
            data.Add("iTunesID", string.Empty);
            data.Add("GoogleID", sp.SKU);

            data.Add("LocalPrice", sp.price);
            data.Add("Currency", string.Empty);
            data.Add("CurrencySymbol", string.Empty);
            res.Add(data);
        }
        EventManager.Fire("Event.StoreItems", res);


    }


    static void OnGoogleProductPurchased(CEvent e)
    {

        BillingResult result = e.data as BillingResult;
        Debug.Log("Purchased Responce: " + result.response.ToString() + " " + result.message);

        if (result.isSuccess)
        {
            GooglePurchaseTemplate purchase = result.purchase;
            Debug.Log("STORE KIT GOT BUY: " + purchase.SKU);
            Debug.Log("Purchased Receipts: " + purchase.originalJson);
            Debug.Log("Purchased Signature: " + purchase.signature);

            // Success here only forwards the receipt; the buyer is told of success later, in
            // OnGoogleProductConsumed.
            SendGoogleReceipt(purchase.originalJson, purchase.signature);
        }
        else
        {
            //purchase fail
            AndroidMessage.Create(Localization.Get("Store_IAP_Fail"), result.response.ToString() + " " + result.message);

            EventManager.Fire("Event.Buy.Responce", false);
        }

    }

    static void OnGoogleProductConsumed(CEvent e)
    {
        BillingResult result = e.data as BillingResult;

        Debug.Log("Consumed Responce: " + result.response.ToString() + " " + result.message);
        if (result.isSuccess)
        {
            GooglePurchaseTemplate purchase = result.purchase;
            Debug.Log("STORE KIT GOT CONSUMED: " + purchase.SKU);

            // This is the only place a successful Google purchase is announced, after server
            // validation and consume.
            EventManager.Fire("Event.Buy.Responce", true, purchase.SKU);
        }
        else
        {
            //purchase fail
            AndroidMessage.Create(Localization.Get("Store_IAP_Fail"), result.response.ToString() + " " + result.message);

            EventManager.Fire("Event.Buy.Responce", false);
        }

    }



    //Send receipt data to server for server here
    static void SendGoogleReceipt(string receipt, string sign)
    {
        // The receipt JSON is sent unchanged, while the signature is passed through the Cryptor
        // first.
        Global.Instance.Server.ActAsGet("store", string.Empty  //id
            , new KeyValuePair<string,string>("platform", "google")
            , new KeyValuePair<string,string>("receipts", receipt)
            , new KeyValuePair<string, string>("sign", Global.Instance.Cryptor.Encrypt(sign))
            );
    }

    static void OnEventGoogleServerValidationComplete(EventManager.ResponseData res)
    {
        // Reads the success flag from slot 1 and the SKU from slot 2. A missing or non-bool flag
        // becomes null, and null == true is false, so nothing is consumed.
        bool? successed = res.data[1] as bool?;
        string sku = res.data[2] as string;
        Debug.Log("[Store] OnEventGoogleServerValidationComplete: " + successed + ", " + sku);

        if (successed == true)
        {
            SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(sku);
        }
    }
}
