/*
 * Forwards the value of the progress bar that triggered this callback, as Value in
 * Event.ChangeValue.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuppliesProgressBar : MonoBehaviour {

	void Start () {
	}
	
	void Update () {
	}
  public void CallBack ()
  {
    Dictionary<object, object> dic = new Dictionary<object, object>();
    dic["Value"] = UIProgressBar.current.value;
    EventManager.Fire("Event.ChangeValue", new object[] { dic });
  }
}
