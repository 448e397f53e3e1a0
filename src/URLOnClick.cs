/*
 * On a click, looks up the link under the last touch point on this object's UILabel and, if one is
 * found, fires a replay event carrying the URL and a Chat source.
 */
using UnityEngine;
using System.Collections.Generic;

public class URLOnClick : MonoBehaviour
{
    private string eventName = "Event.FormMail.PlayReplay";

    private void OnClick()
    {
        UILabel uiLabel = GetComponent<UILabel>();
        if (uiLabel != null)
        {
            string url = uiLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
            if (!string.IsNullOrEmpty(url))
            {
                Dictionary<object, object> para = new Dictionary<object, object>();
                para.Add("url", url);
                para.Add("from", "Chat");
                EventManager.Fire(eventName, para);
            }
        }
    }
}
