/*
 * When a recruit item is centered, takes the GameObject at index 1 of the event data and fires the
 * event named by its CommonEvent user data, passing its CommonEvtData. Subscribes in Start and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnRecruitCentered : MonoBehaviour {

	void Start () {
    EventManager.Subscribe("Event.OnRecruitCentered", OnCommandCenter, false);
	}

  void OnDestroy() {
    EventManager.Unsubscribe("Event.OnRecruitCentered", OnCommandCenter);
  }
	
	void Update () {
	}

  private void OnCommandCenter(EventManager.ResponseData res) {
    GameObject obj = res.data[1] as GameObject;
    string CommonEvent = (string)ObjectUserData.Get(obj)["CommonEvent"];
    Dictionary<object, object> CommonEvtData = (Dictionary<object,object>) ObjectUserData.Get(obj)["CommonEvtData"];
    EventManager.Fire(CommonEvent, new object[]{CommonEvtData});
  }
}
