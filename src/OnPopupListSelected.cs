/*
 * Fires the configured event with the popup list's current value under the Language key. Does
 * nothing when no popup list is current.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnPopupListSelected : MonoBehaviour {
  public string eventName;

	void Start () {
	}

  public void OnClick() {
    if(UIPopupList.current != null) {
      string language = UIPopupList.current.value;
      Dictionary<object, object> data = new Dictionary<object,object>();
      data["Language"] = language;
      EventManager.Fire(eventName, new object[] { data });
    }
  }
	
	void Update () {
	}
}
