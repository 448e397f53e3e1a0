/*
 * While enabled, receives NGUI input no other widget takes: a click fires Event.ClickBlank and
 * unselects buildings, and a drag moves GameCamera. A failed genuine check in Awake stops queued
 * server calls and offers quitting.
 */
using UnityEngine;


public class CityBackground : MonoBehaviour {
	void Awake() {
		if(Application.genuineCheckAvailable && !Application.genuine){

			UIMessageBox.Show(Localization.Get("Error"), Localization.Get("ProgramError"), UIMessageBox.ButtonStyle.OK, ProgramQuit, string.Empty ,string.Empty , string.Empty, "Quit");

			Global.Instance.Server.ClearAllQueuedCall();
			Global.Instance.Server.SetApiCallWorkerStop(true);
		}	

	}
	void OnEnable() {
		// Cleared in OnDisable, so blank input stops arriving here.
		UICamera.fallThrough = gameObject;
	}
	
	void OnDisable() {
		UICamera.fallThrough = null;
	}

	void OnClick() {
		EventManager.Fire ("Event.ClickBlank", new object[0]);

		OnClickBackground();
	}

	static void ProgramQuit(bool response, bool isCancel, string input){
		Application.Quit ();
	}
	void OnDestroy() {

	}
	
	void OnClickBackground() {
		CityEngine.UnselectBuilding (string.Empty);
	}
		
	void OnDrag() {
		if (GameCamera.lastInst) {
			GameCamera.lastInst.OnMapDrag();
		}
	}
}
