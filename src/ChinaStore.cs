/*
 * Keeps a static list of product ID pairs and, when constructed, publishes them once as the store
 * item list on Event.StoreItems. Purchases go out through LJSDK.Instance.pay with a server notify
 * address built from the API URI template. addProduct must be called before the constructor,
 * because the list is read only at construction.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChinaStore
{
    /// <summary>
    /// ShopID List
    /// </summary>
    private static List<KeyValuePair<string, string>> mProducts = new List<KeyValuePair<string,string>>();
    /// <summary>
    /// Skips the new pair if either ID already appears in any stored pair, so neither ID is ever
    /// listed twice.
    /// </summary>
    public static void addProduct(string itunesID, string googleID)
    {
        foreach(KeyValuePair<string, string> kv in mProducts)
        {
            if (itunesID == kv.Key || googleID == kv.Value)
                return;
        }

        mProducts.Add(new KeyValuePair<string, string>(itunesID, googleID));
    }





    public ChinaStore()
    {


        Debug.Log("Android ChinaStore start.");


        OnChinaStoreKitInited();
    }


    /// <summary>
    /// Call After loaded StoreKit
    /// </summary>
    void OnChinaStoreKitInited()
    {
        List<Dictionary<string, object>> res = new List<Dictionary<string, object>>();
        foreach (KeyValuePair<string, string> kv in mProducts)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("iTunesID", kv.Key);
            data.Add("GoogleID", kv.Value);
            res.Add(data);
        }
        EventManager.Fire("Event.StoreItems", res);


    }



    /// <summary>
    /// The amount passed is rmbyuan times 100, so 6 becomes 600. The order string joins googleID
    /// and the device UDID with an underscore.
    /// </summary>
    public void purchase(string googleID, int rmbyuan, int value)
    {
        string notifyURI = Global.Instance.Server.ApiURI.Replace("<act>", "china_store");
        notifyURI = notifyURI.Replace("<ver>", "nosession"); //because at this line, Global.Instance.PlayerSession == nil

        LJSDK.Instance.pay(rmbyuan * 100, "纳米材料", value,googleID + "_" + Global.Instance.UDID, notifyURI);
    }
}
