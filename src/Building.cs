/*
 * Represents one city building identified by luaFile. It manages the world-space UI that follows
 * it, including the name label, progress bar, tooltip and collect icon. Awake attaches a HUD text
 * component, and Init must run before the name can be shown or a collect icon added. Button
 * descriptions gathered with AddButton are pushed to the shared UIFloatButtonController when the
 * building is selected. The luaFile is recorded there under "NowBuilding", so SetButtonProgressBar
 * edits only the panel that is open. Clicks either select the building or collect, and drags move
 * the map camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Building : MonoBehaviour {
	
	private const string CLIP_SELECTED_BUILDING = "selected_building";
	/// <summary>
	/// Loaded synchronously in Awake; a missing bundle asset throws there.
	/// </summary>
	private const string HUDTEXT_PREFAB = "UI/BuildingHUDText.prefab";
	private const string NAMELAB_PREFAB = "UI/Control - BuildingName.prefab";

	/// <summary>
	/// Shown as "name Lv level" on the label and the button panel title.
	/// </summary>
	public string showsName;
	public double level;
	public string luaFile;

	/// <summary>
	/// Each slot holds at most one follow-UI object; the Add methods replace or reuse it and the
	/// Hide methods destroy it.
	/// </summary>
	private GameObject mProcessBar;
	private GameObject mCollectIcon;
	private GameObject mTooltip;
	private UILabel mTooltipLab;
	private UILabel mBuildingNameLab;
	
	private string mPrefabName;

	/// <summary>
	/// A button's position here is the index AddButton returns and SetButtonProgressBar expects.
	/// </summary>
	private List<ButtonData> mButtons = new List<ButtonData>();

	/// <summary>
	/// One entry per AddButton call, passed field by field to the panel in ShowFloatButtons.
	/// </summary>
	private struct ButtonData {
		public string buildingName;
		public string type;
		public string text;
		public string uptext;
		public string iconSpriteName;
		public string clickEvent;
		public bool status;
		public double fillVal;
		public double maxFillVal;
		public string disableText;
		public bool useGray;
		public string toptext;
		public Dictionary<object, object> evtData;
	}

	public void Init(string luafile){
		this.luaFile = luafile;

		GameObject nameObject = UnitWorldUIController.LastInstance.AddFollowUI(luaFile, gameObject, NAMELAB_PREFAB, UnitWorldUIController.FollowPoint.Top);
		Vector3 nameOffset = Vector3.zero;
		nameObject.transform.localPosition = nameOffset;
		// AdjustDepth shifts by 1 - depth, so the label widget's depth ends up as 1, e.g. 7 + (1 -
		// 7).
		NGUITools.AdjustDepth (nameObject, 1 - nameObject.GetComponent<UIWidget> ().depth);

		// Stays null until Init; UpdateNameLevel checks it, AddCollectIcon does not.
		mBuildingNameLab = nameObject.GetComponentInChildren<UILabel> ();
	}


	private void Awake(){
		GameObject hudTextPrefab = Global.Instance.AssetBundleMgr.LoadBundleBlocked<GameObject>(HUDTEXT_PREFAB);

		if (hudTextPrefab == null) {
			throw new Exception ("CreateOrUpdateBuilding: add HUDPrefab faild:UI/BuildingHUDText.prefab");
		}

		DisplayHUDText hudText = gameObject.AddComponent<DisplayHUDText> ();
		hudText.HUDTextPrefab = hudTextPrefab;
	}

	private void Start(){}

	public void UpdateNameLevel(string name, double lv){

		showsName = name;
		level = lv;
		if (mBuildingNameLab) {
			// A level of 3 with name "Farm" shows "Farm Lv3".
			mBuildingNameLab.text = name + " Lv" + level;
		}
	}

	public void UpdateBuildingPrefab(string prefabName){
		// mPrefabName starts null, so the first call always builds.
		if (prefabName == mPrefabName) {
			return;
		}
		
		// 移除原有的prefab
		Transform prefabTrans = gameObject.transform.FindChild("prefab");

		// Destroy is deferred to the end of the frame, so the old and new children both exist
		// until then.
		if (prefabTrans) {
			Destroy (prefabTrans.gameObject);
		}
		// destroy old prefab
		// changPrefab
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(prefabName));
		// The fixed name lets the next call find and remove this instance.
		obj.name = "prefab";
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;


		// 获取prefab的boxcollider
		BoxCollider prefabCollider = obj.GetComponent<BoxCollider> ();

		// Moves the prefab's box onto the root, where OnClick and OnDrag receive hits; the prefab
		// must carry a BoxCollider, and its own is zeroed and disabled.
		BoxCollider buildingCollider = gameObject.GetComponent<BoxCollider> ();
		if (buildingCollider == false) {
			buildingCollider = gameObject.AddComponent<BoxCollider>();
		}

		// 赋值给自己的父建筑
		buildingCollider.size = prefabCollider.size;
		buildingCollider.center = prefabCollider.center;
		
		// 将prefab的大小设置为0
		prefabCollider.size = Vector3.zero;
		prefabCollider.enabled = false;

		// update hudText
		DisplayHUDText oldHUDText = gameObject.GetComponent <DisplayHUDText> ();
		// Re-targets the HUD text added in Awake to the new prefab's top point.
		oldHUDText.followObject = UnitWorldUIController.GetPoint (obj, UnitWorldUIController.FollowPoint.Top);
		oldHUDText.Reload ();

		// update file according the view follow point
		UnitWorldUIController.LastInstance.UpdateFollowPoint (luaFile, obj);
		// Recorded only after the swap completes.
		mPrefabName = prefabName;
	}
	
	public int AddButton(string btn_type, string text, string uptext, string iconSpriteName, string clickEvent, Dictionary<object, object> evtData, bool status, double fillVal, double maxFillVal, string disableText, bool useGray, string toptext){
		ButtonData buttonData = new ButtonData ();
		
		buttonData.buildingName = luaFile;
		buttonData.type = btn_type;
		buttonData.text = text;
		buttonData.uptext = uptext;
		buttonData.iconSpriteName = iconSpriteName;
		buttonData.clickEvent = clickEvent;
		buttonData.evtData = evtData;
		buttonData.status = status;
		buttonData.fillVal = fillVal;
		buttonData.maxFillVal = maxFillVal;
		buttonData.disableText = disableText;
		buttonData.useGray = useGray;
		buttonData.toptext = toptext;
		
		mButtons.Add (buttonData);
		
		// Indices count from 0 again after ClearButton.
		return mButtons.Count - 1;
	}
	
	public void Select(bool noFloatAnimation = false){
		object[] highlightParams = new object[]{ gameObject };
		
		// Highlight fires first, then BuildingSelected with the luaFile, and then the panel is
		// shown.
		EventManager.Fire ("Event.City.Highlight", highlightParams);
		
		Dictionary<object, object> evtData = new Dictionary<object, object> ();
		evtData ["LuaFile"] = luaFile;
		
		object[] evtParams = new object[] { evtData };
		
		EventManager.Fire ("Event.City.BuildingSelected", evtParams);
		
		ShowFloatButtons (noFloatAnimation);
	}

	private IEnumerator RunProgressBar(int finishTime, int maxSec, GameObject progressBar, Dictionary<object, object> evtData){
		// 计算剩余时间
		int leftTime = finishTime - (int)TimeStamp.getServerTimeStamp ();
		UILabel label = progressBar.GetComponentsInChildren<UILabel> (true) [0];
		
		// Runs once a second until the time is negative or the bar has been destroyed; at 0 it
		// shows the completion text.
		while (leftTime >= 0 && progressBar) {
			string timestr;
			
			if (leftTime > 0) {
				timestr = Helper.GetRemainTimeStr (leftTime, 2);
			} else {
				// in finish
				timestr = Localization.Get ("Building_In_Complete");
			}

			label.text = timestr;
			
			UISlider slider = progressBar.GetComponent<UISlider> ();
			slider.value = ((float)maxSec - (float)leftTime) / (float)maxSec;
			
			// 等待1秒钟，刷新一次倒计时
			yield return new WaitForSeconds (1f);	
			
			leftTime = finishTime - (int)TimeStamp.getServerTimeStamp ();
		}

		// Event.TimerComplete fires only if the bar survived, so hiding or replacing it first
		// suppresses the event.
		if (progressBar) {
			
			label.text = Localization.Get ("Building_In_Complete");
			
			UISlider slider = progressBar.GetComponent<UISlider> ();
			
			slider.value = ((float)maxSec - (float)leftTime) / (float)maxSec;
			
			EventManager.Fire ("Event.TimerComplete", new object[]{evtData});
		}
	}

	public void AddProgressBar(int finishTime, int maxSec, string prefabName, Dictionary<object, object> evtData){
		
		if (mProcessBar) {
			Destroy (mProcessBar);
		}
		
		mProcessBar = UnitWorldUIController.LastInstance.AddFollowUI (luaFile, gameObject, prefabName, UnitWorldUIController.FollowPoint.Top);
		
		Vector3 progressOffset = new Vector3 (0, 0, 0);
		// Sits 35 units above the top follow point; the tooltip sits at -30.
		progressOffset.y = 35;
		
		mProcessBar.transform.localPosition = progressOffset;
		NGUITools.BringForward (mProcessBar.GetComponentsInChildren<UILabel> (true) [0].gameObject);

		// A replaced bar's coroutine ends on its own once the destroyed bar tests false.
		StartCoroutine (RunProgressBar (finishTime, maxSec, mProcessBar, evtData));
	}
	
	public void HideProgressBar(){
		if (mProcessBar) {
			Destroy (mProcessBar);
		}
	}

	public void AddTooltip(string prefabName, string text){
		
		// Created once and reused, so later calls only change the text.
		if (!mTooltip) {
			
			mTooltip = UnitWorldUIController.LastInstance.AddFollowUI (luaFile, gameObject, prefabName, UnitWorldUIController.FollowPoint.Top);
			
			Vector3 tooltipOffset = new Vector3 (0, 0, 0);
			tooltipOffset.y = -30;
			
			mTooltip.transform.localPosition = tooltipOffset;

			mTooltipLab = mTooltip.GetComponentInChildren<UILabel> ();
		}

		mTooltipLab.text = text;
	}
	
	public void HideTooltip(){
		if (mTooltip) {
			Destroy (mTooltip);
		}
	}
	
	public void AddCollectIcon(string prefabName, string iconName, bool isRed){
		if (!mCollectIcon) {
			mCollectIcon = UnitWorldUIController.LastInstance.AddFollowUI (luaFile, gameObject, prefabName, UnitWorldUIController.FollowPoint.Top);

			// Uses the name label, which requires Init to have run.
			mCollectIcon.GetComponent<OnIconCollect> ().Add (iconName, this, mBuildingNameLab.gameObject.GetComponent<UIRect>());
		}

		if (isRed) {
			mCollectIcon.GetComponent<OnIconCollect> ().SetRed ();
		} else {
			mCollectIcon.GetComponent<OnIconCollect> ().SetNormal ();
		}
	}
	
	public void HideCollectIcon(){
		if (mCollectIcon) {
			// Plays the icon's animation in reverse and disables it at the end; the one-shot
			// callback then destroys it. Without a returned animation it is destroyed at once.
			ActiveAnimation anim = ActiveAnimation.Play (mCollectIcon.animation, null, AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse);
			
			if (anim) {
				EventDelegate.Add (anim.onFinished, OnHideCollectIconAnimationFinished, true);
			} else {
				Destroy(mCollectIcon);
			}
		}
	}
	
	private void OnHideCollectIconAnimationFinished(){
		if (mCollectIcon) {
			Destroy (mCollectIcon);
		}
	}
	
	public void ClearButton(){
		mButtons.Clear ();
	}
	
	public void SetButtonProgressBar(string luafile, int index, bool enabled, double min, double max){
		
		UIFloatButtonController controller = UIFloatButtonController.LastInstance;
		
		// 如果当前打开的窗口不是对应更改的窗口，则不更改
		string nowOpenedLuaFile = ObjectUserData.GetString (controller.gameObject, "NowBuilding");
		if (nowOpenedLuaFile == luafile) {
			// The live button is disabled when min equals max, e.g. 5 and 5. The stored status
			// takes enabled, which applies the next time ShowFloatButtons runs.
			if (min == max) {
				controller.EnableButton (index, false);
			} else {
				controller.EnableButton (index, true);
			}
			
			
			controller.SetProgressBar (index, min, max);
			
			// update
			// ButtonData is a struct, so the edited copy must be written back; RemoveAt followed
			// by Insert keeps its position.
			ButtonData item = mButtons [index];
			item.fillVal = min;
			item.maxFillVal = max;
			item.status = enabled;
			
			mButtons.RemoveAt (index);
			mButtons.Insert (index, item);
		}
	}
	
	public void ShowFloatButtons(bool noAnimation = false) {
		UIFloatButtonController.LastInstance.SetTitle (showsName + " Lv" + level);
		// The panel is cleared and refilled in insertion order; ids join buildingName and type,
		// e.g. "farm-upgrade".
		UIFloatButtonController.LastInstance.Clear();
		
		foreach(ButtonData buttonData in mButtons) {
			UIFloatButtonController.LastInstance.Add(buttonData.buildingName + "-" + buttonData.type, buttonData.text, 
			                                         buttonData.iconSpriteName, buttonData.clickEvent, buttonData.status, 
			                                         buttonData.evtData, buttonData.uptext, buttonData.fillVal, 
			                                         buttonData.maxFillVal, buttonData.disableText, buttonData.useGray, buttonData.toptext);
		}
		
		UIFloatButtonController.LastInstance.Show (noAnimation);
		
		// Read by SetButtonProgressBar to tell which building's panel is open.
		ObjectUserData.Get (UIFloatButtonController.LastInstance.gameObject) ["NowBuilding"] = luaFile;
	}
	
	private void OnClick() {
		// While a collect icon exists, a click collects and hides the panel instead of selecting.
		if (mCollectIcon) {
			mCollectIcon.GetComponent<OnIconCollect>().OnClick ();
			UIFloatButtonController.LastInstance.Hide ();
		} else {
			Select(false);

			AudioManager.CreateAndPlay(CLIP_SELECTED_BUILDING, transform.position, transform.rotation, 0, true);
		}
	}
	
	private void OnDrag(Vector2 delta) {
		if(GameCamera.lastInst) {
			// Forwards to GameCamera, not BattleCamera.
			GameCamera.lastInst.OnMapDrag();
		}
	}

	public void PlayNormal(int type, Transform bdTransform)
	{ 
		Animation[] anims = gameObject.GetComponentsInChildren<Animation>();
		for (int i = 0; i < anims.Length; i++)
		{
			Animation[] ans = anims[i].GetComponents<Animation>();
			foreach (Animation anima in ans) 
			{
				foreach (AnimationState animt in anima)
				{
					if (animt.name.EndsWith("_Normal"))
					{
						// Plays each clip whose name ends in "_Normal"; with the default play mode
						// each Play stops others in its layer, so the last match wins.
						anima.Play(animt.name);
					}
				}
			}
		}
		// Stops the effect of this type after switching to the idle clips.
		Effect.LastInstance.Stop(type);

	}
	public void PlayProduce(int type, Transform bdTransform)
	{		
		Animation[] anims = gameObject.GetComponentsInChildren<Animation>();
		for (int i = 0; i < anims.Length; i++)
		{
			
			Animation[] ans = anims[i].GetComponents<Animation>();
			foreach (Animation anima in ans) 
			{
				foreach (AnimationState animt in anima)
				{
					
					if (animt.name.EndsWith("_Produce"))
					{
						anima.Play(animt.name);
						
					}
				}
			}
		}
		
		// Starts the effect of this type at bdTransform after the produce clips.
		Effect.LastInstance.Play(type, bdTransform);

	}
	public void PlayUpgrade(int type, Transform bdTransform)
	{
		
		Effect.LastInstance.Play(type, bdTransform);

	}
	
}
