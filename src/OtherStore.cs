/*
 * Publishes a fallback store list when constructed: one item standing for card payment, with the
 * same ID in both ID fields and a localized label as its price, plus a test product when running
 * in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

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

        Dictionary<string, object> cardItem = new Dictionary<string, object>();

        cardItem.Add("Name", string.Empty);
        cardItem.Add("Price", string.Empty);

        cardItem.Add("iTunesID", "pay.by.creditcard");
        cardItem.Add("GoogleID", "pay.by.creditcard");

        cardItem.Add("LocalPrice", Localization.Get("Store_PayByCard"));
        // These items use the CurrencyCode and Currency keys, without the CurrencySymbol key the
        // other stores send.
        cardItem.Add("CurrencyCode", string.Empty);
        cardItem.Add("Currency", string.Empty);

        itemsInfo.Add(cardItem);

        if (Application.isEditor)
        {
            Dictionary<string, object> editorTestItem = new Dictionary<string, object>();

            editorTestItem.Add("Name", "500 Nano Materials");
            editorTestItem.Add("Price", "4.99");

            editorTestItem.Add("iTunesID", "com.alvilio.ssw.nano1");
            editorTestItem.Add("GoogleID", "com.alvilio.ssw.nano1");

            editorTestItem.Add("LocalPrice", "$4.99");
            editorTestItem.Add("CurrencyCode", "$4.99");
            editorTestItem.Add("Currency", "$");
            itemsInfo.Add(editorTestItem);
            
        }
        EventManager.Fire("Event.StoreItems", itemsInfo);
    }
}
