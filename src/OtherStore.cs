using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fallback store that publishes a single pay-by-card entry, plus a test product when running in
/// the editor.
/// </summary>
public class OtherStore
{

    public OtherStore()
    {

        OnOtherStoreKitInited();
    }

    /// <summary>
    /// Call After loaded StoreKit
    /// </summary>
    static void OnOtherStoreKitInited()
    {

        List<Dictionary<string, object>> itemsInfo = new List<Dictionary<string, object>>();

        Dictionary<string, object> data1 = new Dictionary<string, object>();

        data1.Add("Name", string.Empty);
        data1.Add("Price", string.Empty);

        data1.Add("iTunesID", "pay.by.creditcard");
        data1.Add("GoogleID", "pay.by.creditcard");

        data1.Add("LocalPrice", Localization.Get("Store_PayByCard"));
        // The store classes above never set the "CurrencyCode" key; they use "Currency" and
        // "CurrencySymbol" instead.
        data1.Add("CurrencyCode", string.Empty);
        data1.Add("Currency", string.Empty);

        itemsInfo.Add(data1);

        if (Application.isEditor)
        {
            Dictionary<string, object> data2 = new Dictionary<string, object>();

            data2.Add("Name", "500 Nano Materials");
            data2.Add("Price", "4.99");

            data2.Add("iTunesID", "com.alvilio.ssw.nano1");
            data2.Add("GoogleID", "com.alvilio.ssw.nano1");

            data2.Add("LocalPrice", "$4.99");
            data2.Add("CurrencyCode", "$4.99");
            data2.Add("Currency", "$");
            itemsInfo.Add(data2);
            
        }
        EventManager.Fire("Event.StoreItems", itemsInfo);
    }
}
