/*
 * Relays two scroll events for commander items. Each handler takes the GameObject at index 1 of
 * the event data, reads its ObjectUserData, and fires a follow-up event that carries the item's
 * CommonEvtData. Subscriptions are made in Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnCommandCentered : MonoBehaviour {

	void Start () {
    EventManager.Subscribe("Event.OnCommanderCentered", OnCommandCenter, false);
    EventManager.Subscribe("Event.ClickScrollCommander", OnClickCommander, false);
	}

  void OnDestroy() {
    EventManager.Unsubscribe("Event.OnCommanderCentered", OnCommandCenter);
    EventManager.Unsubscribe("Event.ClickScrollCommander", OnClickCommander);
  }
	
	void Update () {
	}

  private void OnCommandCenter(EventManager.ResponseData res) {
    GameObject obj = res.data[1] as GameObject;
    string CommonEvent = (string)ObjectUserData.Get(obj)["CommonEvent"];
    Dictionary<object, object> CommonEvtData = (Dictionary<object,object>) ObjectUserData.Get(obj)["CommonEvtData"];
    // The event fired here is named by the item's own CommonEvent entry rather than fixed in code.
    EventManager.Fire(CommonEvent, new object[]{CommonEvtData});
  }

  private void OnClickCommander(EventManager.ResponseData res) {
    GameObject obj = res.data[1] as GameObject;
    Dictionary<object, object> CommonEvtData = (Dictionary<object,object>) ObjectUserData.Get(obj)["CommonEvtData"];
    EventManager.Fire("Event.SelectScrollCommander", new object[]{CommonEvtData});
  }
}
