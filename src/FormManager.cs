/*
 * Keeps one scene-wide manager that caches form prefabs, creates hidden form instances under
 * itself and shows one form at a time. Showing a form while another is up parks the new form in
 * readyToShow and closes the current one. That form's close path fires Event.UI.FormClose, and
 * OnFormClosed then shows the parked form or, failing that, the predecessor the closed form had
 * recorded. Depth changes for shown forms are batched into one end-of-frame coroutine. The class
 * also exposes a Lua library for creating forms, message boxes, delayed events and the loading
 * screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLua;

// FormManager responsipitly to manage all form.
// it can open or close specified form by given string.
// it can create and recycle form by call AddForm function.
// all form must have an FormManageMember script to describe. 
public class FormManager : MonoBehaviour
{
	public const String LIB_NAME = "FormManager.cs"; 
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; most static members dereference it, so they need a
	/// live FormManager in the scene.
	/// </summary>
	private static	FormManager						mInst;

	/// <summary>
	/// Prefabs keyed by form name; AddForm loads and adds one when the name is missing.
	/// </summary>
	public	Dictionary<string, GameObject>		formPrefabs = new Dictionary<string, GameObject>();
	/// <summary>
	/// Instances stored under two keys, the form name and the numbered instance name. Show looks up
	/// the first; OnFormClosed looks up the second, because a closing form reports its GameObject
	/// name.
	/// </summary>
	private Dictionary<string, GameObject>		forms = new Dictionary<string, GameObject>();
	public	List<GameObject>					bringForwardObjects = new List<GameObject>();
    /// <summary>
    /// Objects waiting for the next depth pass. Each maps to the object whose nearest UIWidget it
    /// should sit above, or to null to receive a spaced top-level adjustment.
    /// </summary>
    public Dictionary<GameObject, GameObject> bringForwardOnObjects = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// lastShow and lastData are the form on screen and its data; readyToShow and readyToShowData
    /// hold a form waiting for the current one to finish closing.
    /// </summary>
    public GameObject lastShow = null;
    public Dictionary<string, string> lastData = null;
    public GameObject readyToShow = null;
    public Dictionary<string, string> readyToShowData = null;

    /// <summary>
    /// Suffix for unique instance names; it is static, so Awake resets it to 1 for each new
    /// manager.
    /// </summary>
    public static int nameCount = 1;
    /// <summary>
    /// True while a depth-pass coroutine is pending, so every request made before it runs shares
    /// that one pass.
    /// </summary>
    public bool isStartBringForwardCoroutine = false;

	public static string popUpSoundClip = "general_popup"; // popup sound

    // return instance of FormManager
	public static FormManager Ins()
	{
		return mInst ;
	}

    void Awake()
    {
        // The close event stays subscribed for the manager's whole lifetime, while the open-form
        // event follows enable and disable.
        mInst = this;
        nameCount = 1;
		EventManager.Subscribe("Event.UI.FormClose"		    , OnFormClosed, false);
	}

    void OnDestroy()
    {
		EventManager.Unsubscribe("Event.UI.FormClose"		    , OnFormClosed);
		mInst = null;
	}   

	void OnEnable()
	{
		EventManager.Subscribe("Event.Common.OpenForm"			, OpenFormCommonEvent, false);
	} 

	void OnDisable () 
	{
		EventManager.Unsubscribe("Event.Common.OpenForm"		, OpenFormCommonEvent);
	}

    // coroutine, asigned all shown forms' depth to make sure every direct sub forms are side by side.
    public IEnumerator BringForwardObjectsNextFrame()
    {
        // Waiting for the end of the frame lets every request queued during this frame join the
        // same pass.
        yield return new WaitForEndOfFrame();
        // For top-level entries, the value passed to AdjustDepth grows by 100 per entry in
        // enumeration order: 2001, 2101, 2201 and so on.
        int index = 2000;
        foreach (var p in bringForwardOnObjects)
        {
            // Keys destroyed since they were queued test false and are skipped.
            if (p.Key)
            {
                if (p.Value)
                {
                    UIWidget widget = null;
                    GameObject parentobj = p.Value;
                    // Starts at the parent object itself and climbs until one carries a UIWidget;
                    // the queued object is then adjusted by that widget's depth plus one.
                    do
                    {
                        widget = parentobj.GetComponent<UIWidget>();
                        parentobj = parentobj.transform.parent.gameObject;
                    }
                    while (!widget);
                    NGUITools.AdjustDepth(p.Key, widget.depth + 1);
                }//Form
                else
                {
                    NGUITools.AdjustDepth(p.Key, index + 1);
                    index += 100;
                }//Button
            }
        }
        // After all adjustments, depths are normalized, the queue is emptied and the flag is
        // cleared, so the next request starts a new pass.
        NGUITools.NormalizeDepths();
        bringForwardOnObjects.Clear();
        isStartBringForwardCoroutine = false;
    }

    /// <summary>
    /// Queues a top-level object and starts the coroutine if none is pending; a repeat call for the
    /// same object only overwrites its entry.
    /// </summary>
    public void AddBringForwardObjects(GameObject go)
    {
        if (!isStartBringForwardCoroutine)
        {
            StartCoroutine(BringForwardObjectsNextFrame());
            isStartBringForwardCoroutine = true;
        }
        bringForwardOnObjects[go] = null;
    }

    /// <summary>
    /// Queues an object to sit just above the nearest widget at or above parent, using the same
    /// single pending pass.
    /// </summary>
    public void AddBringForwardOnObjects(GameObject go, GameObject parent)
    {
        if (!isStartBringForwardCoroutine)
        {
            StartCoroutine(BringForwardObjectsNextFrame());
            isStartBringForwardCoroutine = true;
        }
        bringForwardOnObjects[go] = parent;
    }

	/// <summary>
	/// Returns the live instance for a form name; it throws if the name has no prefab entry or no
	/// instance yet.
	/// </summary>
	public static GameObject getObjectFromPrefab(String prefabName) {
		// find in prefab dictionary to make sure if it has been created.
		GameObject prefab;
		if(!mInst.formPrefabs.TryGetValue(prefabName, out prefab)){
			throw new Exception("FormManager.Close not found:"+ prefabName + ". You need add prefab to FormPrefabs attribute.");
		}
		GameObject formObj;
		if(!mInst.forms.TryGetValue(prefabName, out formObj)){
			throw new Exception("FormManager.Close not found:"+ prefabName + ". You need add prefab to FormPrefabs attribute.");
		}
		return formObj;
	}

    /// <summary>
    /// Closes a form through its FormManagerMember and forgets it as the shown form. The FormClose
    /// event that follows the close decides what appears next; isStopChain drops the form's
    /// predecessor chain so nothing is restored.
    /// </summary>
    public static void doClose(GameObject formObj, bool isStopChain = false)
    {
        FormManagerMember fmm = formObj.GetComponent<FormManagerMember>();
        fmm.Close(isStopChain);
        if (formObj.Equals(mInst.lastShow))
        {
            mInst.lastShow = null;
        }
    }

    /// <summary>
    /// Runs the same steps as doClose.
    /// </summary>
    public static void doCloseForShow(GameObject formObj, bool isStopChain = false)
    {
        FormManagerMember fmm = formObj.GetComponent<FormManagerMember>();
        fmm.Close(isStopChain);
        if (formObj.Equals(mInst.lastShow))
        {
            mInst.lastShow = null;
        }
    }

    // create a popup form into scene and return it.
    // this is particular designed for notifying itself when it was closed.
	public static GameObject AddForm(String formName){
		// Gets or creates the hidden instance for a form. The prefab comes from formPrefabs or is
		// loaded blocking from asset bundles and cached. An instance is created only when none is
		// stored under formName.
		if(mInst == null)
			throw new Exception("FormManager.AddForm: there is no FormManager object in scene.");

        GameObject formObj = null;
		// The counter advances on every call, even when an existing instance is returned. Example:
		// with nameCount at 1, AddForm("Shop") creates "Shop1", stored under "Shop1" and "Shop"; a
		// second call returns that same instance and leaves nameCount at 3.
		string name = formName + nameCount.ToString();
        nameCount++;

        // Returns null instead of throwing while the asset system is not ready.
        if (Global.Instance == null || Global.Instance.AssetBundleMgr == null)
        {
            Debug.LogWarning("Global.Instance is null, FormManager.AddForm: " + formName);
            return formObj;
        }

        GameObject prefab;
        if (mInst.formPrefabs.ContainsKey(formName))
        {
            prefab = mInst.formPrefabs[formName];
        }
        else
        {
            prefab = Global.Instance.AssetBundleMgr.LoadBundleBlocked<GameObject>(formName);
            if (prefab == null) { throw new Exception("FormManager.AddForm: load Form faild:" + formName); }
            mInst.formPrefabs.Add(formName, prefab);
        }

        if (!mInst.forms.TryGetValue(formName, out formObj))
        {
            GameObject inst = NGUITools.AddChild(mInst.gameObject, prefab);
            inst.name = name;
            inst.transform.localPosition = Vector3.zero;
            // The instance starts inactive; FormManagerMember.Show activates it.
            NGUITools.SetActive(inst, false);
            mInst.forms[name] = inst;
            mInst.forms[formName] = inst;
            formObj = inst;
        }

        return formObj;
	}

    //-------------------FormManager Event listeners --------------------
    public static void OpenFormCommonEvent(EventManager.ResponseData res)
    {
        // The payload's second element is read as a string dictionary; its "Form" entry names the
        // form, and the whole dictionary is passed on as that form's data.
        Dictionary<string, string> data = res.data[1] as Dictionary<string, string>;

        Show(data["Form"], data);
    }

    /// <summary>
    /// Runs after a form has finished closing. A parked form takes priority; otherwise the closed
    /// form's own predecessor is restored and its link cleared. In both restore cases the shown
    /// form becomes lastShow and the popup sound plays.
    /// </summary>
    public static void OnFormClosed(EventManager.ResponseData res)
    {
        Dictionary<string, string> data = res.data[1] as Dictionary<string, string>; 

        if (mInst.readyToShow)
        {
            FormManagerMember fmm = mInst.readyToShow.GetComponent<FormManagerMember>();
            fmm.Show(mInst.readyToShowData);
            mInst.lastShow = mInst.readyToShow;
            mInst.lastData = mInst.readyToShowData;
            mInst.readyToShow = null;
            mInst.readyToShowData = null;
            AudioManager.CreateAndPlay(popUpSoundClip);
        }
        else
        {
            // data["Name"] is the closing object's name, which matches the numbered instance key
            // that AddForm stored.
            FormManagerMember fmm = mInst.forms[data["Name"]].GetComponent<FormManagerMember>();
            if (fmm.LastShow)
            {
                FormManagerMember lastfmm = fmm.LastShow.GetComponent <FormManagerMember>();
                lastfmm.Show(fmm.LastData);
                mInst.lastShow = fmm.LastShow;
                mInst.lastData = fmm.LastData;
                fmm.LastShow = null;
                fmm.LastData = null;
                AudioManager.CreateAndPlay(popUpSoundClip);
            }
            else
            {
                fmm.LastShow = null;
                fmm.LastData = null;
            }
        }
    }

    //-------------------FormManager Member functions---------------------
    public static GameObject Show(GameObject formObj, Dictionary<string, string> data, bool isChainWindow = false)
    {
        // With nothing shown, the form is displayed at once. Otherwise it is parked and the shown
        // form is closed, so the switch completes in OnFormClosed.
        if (mInst == null)
            throw new Exception("FormManager.Show: there is no FormManager object in scene.");

        if (mInst.lastShow)
        {
            //close last window
            if (!isChainWindow)
            {
                // Unless isChainWindow is set, the new form records the current form and its data,
                // so closing the new form later brings the current one back.
                formObj.GetComponent<FormManagerMember>().LastShow = mInst.lastShow; //stored last window
                formObj.GetComponent<FormManagerMember>().LastData = mInst.lastData;
            }
            mInst.readyToShow = formObj; //show this window
            mInst.readyToShowData = data;
            // doClose clears lastShow; OnFormClosed sets it again when it shows the parked form.
            doClose(mInst.lastShow); // close last window
        }
        else
        {

            FormManagerMember fmm = formObj.GetComponent<FormManagerMember>();
            fmm.Show(data);
            mInst.lastShow = formObj;
            mInst.lastData = data;
            // A form shown with nothing beneath it has no predecessor to restore.
            fmm.LastShow = null;
            fmm.LastData = null;
            AudioManager.CreateAndPlay(popUpSoundClip);
        }
        return formObj;
    }

	/// <summary>
	/// Looks up the instance stored under formName, which AddForm must already have created, and
	/// shows it through the GameObject overload.
	/// </summary>
	public static GameObject Show(String formName, Dictionary<string, string> data, bool isChainWindow = false) {
		if(mInst == null)
			throw new Exception("FormManager.Show: there is no FormManager object in scene.");

		// find in prefab dictionary to make sure if it has been created.
		GameObject formObj;
		if(!mInst.forms.TryGetValue(formName, out formObj)){
			throw new Exception("FormManager.Show not found:"+ formName + ". You need add prefab to FormPrefabs attribute.");
		}

        Show(formObj, data, isChainWindow);

		return formObj;
	}

	// open a specified library.
	public static	int OpenLib(ILuaState lua) {
		// Maps Lua-visible names to the static handlers below.
		NameFuncPair[] funcs = { 
			new NameFuncPair("AddForm", AddForm), 
			new NameFuncPair("ShowMsgBox", ShowMsgBox),
			new NameFuncPair("ShowGiftMsgbox", ShowGiftMsgbox),
			new NameFuncPair("FireDelayEvent", FireDelayEvent),
			new NameFuncPair("FireEventEndOfFrame", FireEventEndOfFrame),
			new NameFuncPair("HideLoading", HideLoading),
			new NameFuncPair("ShowLoading", ShowLoading)
		};
		lua.L_NewLib(funcs);
		// L_NewLib leaves the library table on the stack, and it is the single value returned.
		return 1;
	}
	
    // a dirty manner many places invocked. only used for Lua scripts
	public static int AddForm(ILuaState lua) {
		// Creates or fetches the form, then pushes a new table that UIOperater fills for that
		// form; the table is the one value returned. Exceptions from AddForm are reported through
		// LuaRunner.Assert.
		LuaRunner.Assert(lua, lua.GetTop() >= 1, "void AddForm(string formName) Request 1 param.");
		
		String formName = lua.ToString(1);
		
		try{
			GameObject formObj = AddForm(formName);
			lua.NewTable();
			int tableIndex = lua.GetTop();
			UIOperater.SetupOperater(lua, mInst, formObj, tableIndex);
		}catch(Exception e){
			LuaRunner.Assert(lua, false, e.ToString());
		}		
		
		return 1;
	}

	//--------------------------MessageBox------------------------
	// event name and Params that sent back to lua
	private static string	mMessageBoxEventName;
	/// <summary>
	/// Only one pending box is tracked. A second ShowMsgBox before the first box closes replaces
	/// both fields, so the callback fires the later event name with the later table.
	/// </summary>
	private static Dictionary<object, object>	mMessageBoxEventData;

	// callback when MessageBox was closed.
	private static void MessageBoxCallback(bool response, bool isCancel, string input)
	{
		// Writes the result into the caller's table and fires that table as the event's single
		// argument.
		mMessageBoxEventData["response"] = response;
		mMessageBoxEventData["isCancel"] = isCancel;
		mMessageBoxEventData["input"] = input;
		EventManager.Fire(mMessageBoxEventName, new object[1]{mMessageBoxEventData});
	}

	// shows a common message box and invoked callback function provided by lua invoker.
	public static	int ShowMsgBox(ILuaState lua) {
        // Arguments 1 to 5 are required; later arguments are optional and read only when present.
        LuaRunner.Assert(lua, lua.GetTop() >= 5, 
		"void ShowMsgBox(string title, string body, string ok_yesno_yesnocancel_okcancel, string eventName, map eventData, \r\n" +
            "            string subtitle, string yes, string no, string ok, bool useOkBitMapFont, \r\n" +
            "            int icon_atlasIndex, string icon_sprite, int icon_width, int icon_height, int haveInput ) Request 4 param.");
		
		string title = lua.ToString(1);
		string body = lua.ToString(2);
		string yesno_yesnocancel_okcancel = lua.ToString(3);
		string eventName = lua.ToString(4);
        var eventData = LuaRunner.GetTable(lua, 5);

		int style = UIMessageBox.ButtonStyle.OK;
		// An unrecognized style string keeps the OK style.
		switch(yesno_yesnocancel_okcancel){
		case "ok": 
			style = UIMessageBox.ButtonStyle.OK; break;
		case "yesno": 
			style = UIMessageBox.ButtonStyle.YesNo; break;
		case "yesnocancel": 
			style = UIMessageBox.ButtonStyle.YesNoCancel; break;
		case "okcancel": 
			style = UIMessageBox.ButtonStyle.OkCancel; break;
		}
        string subtitle = string.Empty;
        string yes = "Yes";
        string no = "No";
        string ok = "OK";
        bool useOkBitMapFont = false;
		if(lua.GetTop() >= 6){
            subtitle = lua.ToString(6);
		}
        if (lua.GetTop() >= 7)
        {
            yes = lua.ToString(7);
        }
        if (lua.GetTop() >= 8)
        {
            no = lua.ToString(8);
        }
        if (lua.GetTop() >= 9)
        {
            ok = lua.ToString(9);
        }
        if (lua.GetTop() >= 10)
        {
            useOkBitMapFont = lua.ToBoolean(10);
        }

        int atlasIndex = -1;
        string spriteName = null;
        string highlightSpriteName = null;
        int innerLoopLimit = 0;
        // The four icon arguments are used only as a group, when at least 14 arguments are given;
        // with 11 to 13 arguments they are ignored.
        if (lua.GetTop() >= 14)
        {
            atlasIndex = lua.ToInteger(11);
            spriteName = lua.ToString(12);
            highlightSpriteName = lua.ToString(13);
            innerLoopLimit = lua.ToInteger(14);
        }

        // -1 is passed on when argument 15 is absent.
        int haveInput = -1;
        if (lua.GetTop() >= 15)
        {
            haveInput = lua.ToInteger(15);
        }
		
		// Kept for MessageBoxCallback, which runs when the box closes.
		mMessageBoxEventName	= eventName;
		mMessageBoxEventData	= eventData;
		
        // Restores a default when a supplied label argument converted to null.
        if (yes == null) yes = "Yes";
        if (no == null) no = "No";
        if (ok == null) ok = "Ok";

        UIMessageBox.Show(title, body, style, MessageBoxCallback, subtitle, yes, no, ok, useOkBitMapFont, atlasIndex, spriteName, highlightSpriteName,
            innerLoopLimit, haveInput);

		AudioManager.CreateAndPlay(popUpSoundClip);

		// Returns no values to Lua.
		return 0;
	}
	
	/// <summary>
	/// Reads six arguments and hands them to GiftMsgbox, which queues the box behind any gift box
	/// already on screen.
	/// </summary>
	public static	int ShowGiftMsgbox(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 6,
		"void ShowMsgBox(string title, string body, int atlas, string icon_sprit, string item_name, int item_number) Request 6 param.");

		string title = lua.ToString(1);
		string body = lua.ToString(2);
		int atlas = lua.ToInteger(3);
		string item_sprite = lua.ToString(4);
		string item_name = lua.ToString(5);
		int item_number = lua.ToInteger(6);

		GiftMsgbox.show(title, body, atlas, item_sprite, item_name, item_number);

		return 0;
	}

	// wait for triger time, and fire a event to lua.
	public static IEnumerator WaitAndFireEvent(string eventName, Dictionary<object, object> param, float sec)
	{
		// WaitForSeconds counts scaled game time.
		yield return new WaitForSeconds(sec);
		EventManager.Fire(eventName, new object[]{param});
	}

	public static int FireDelayEvent(ILuaState lua)
	{
		LuaRunner.Assert(lua, lua.GetTop() >= 3,
		"void FireDelayEvent(string eventName, table Params, number sec) Request 3 param.");

		string eventName = lua.ToString(1);
		// The type check runs before conversion, so a non-table second argument is reported
		// instead of being converted.
		LuaRunner.Assert(lua, lua.Type(2) == LuaType.LUA_TTABLE, "table expected.");
        Dictionary<object, object> param = LuaRunner.GetTable(lua, 2);
		float sec = (float)lua.ToNumber(3);

		try{
			// The coroutine runs on the manager, so a missing manager surfaces as an exception and
			// is reported through LuaRunner.Assert.
			FormManager.Ins().StartCoroutine(WaitAndFireEvent(eventName, param, sec));
		}catch(Exception e){ LuaRunner.Assert(lua, false, e.ToString()); }

		return 0;
	}

	public static IEnumerator WaitForEndOfFrameAndFireEvent(string eventName, Dictionary<object, object> param)
	{
		// Fires the event once the current frame has finished rendering.
		yield return new WaitForEndOfFrame();
		EventManager.Fire(eventName, new object[]{param});
	}

    public static int FireEventEndOfFrame(ILuaState lua)
	{
		
		LuaRunner.Assert(lua, lua.GetTop() >= 2,
		"void FireEventEndOfFrame(string eventName, table Params) Request 2 param.");
		
		string eventName = lua.ToString(1);
		LuaRunner.Assert(lua, lua.Type(2) == LuaType.LUA_TTABLE, "table expected.");
        Dictionary<object, object> param = LuaRunner.GetTable(lua, 2);
		
		try{
			FormManager.Ins().StartCoroutine(WaitForEndOfFrameAndFireEvent(eventName, param));
		}catch(Exception e){ LuaRunner.Assert(lua, false, e.ToString()); }
		
		return 0;
	}

	// show loading form.
	public static int ShowLoading(ILuaState lua)
	{
		// Exceptions from UILoading are reported through LuaRunner.Assert instead of escaping to
		// Lua.
		try {
			UILoading.instance.Forward();
		} catch(Exception e){ LuaRunner.Assert(lua, false, e.ToString()); }
		
		return 0;
	}

	// hide loading form.
	public static int HideLoading(ILuaState lua)
	{
		try {
			UILoading.instance.Backward();
		} catch(Exception e){ LuaRunner.Assert(lua, false, e.ToString()); }
		
		return 0;
	}
}
