/*
 * Exposes city-scene operations to Lua scripts through UniLua: OpenLib registers a library table
 * whose entries are the ILuaState overloads, and each of those reads its arguments off the Lua
 * stack, checks the count with LuaRunner.Assert, and calls a typed static overload or a singleton
 * controller. Buildings are GameObjects keyed by a luafile string and are found under the
 * "Buildings" object or in the mBuildings dictionary. Every per-building call needs the Building
 * component on that object. Selection and scaffolding state live as user data on the float button
 * controller under the keys "NowBuilding" and "CurrentBuilding". The ExploreSpace reference is
 * fetched lazily and cached, and Reset drops that cache along with the building dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLua;

/// <summary>
/// Every member but the empty constructor is static, so the cached ExploreSpace and the building
/// dictionary are shared by all Lua calls.
/// </summary>
public class CityEngine {
    public const string LIB_NAME = "CityEngine.cs";

    /// <summary>
    /// Set by getExploreSpace on first use and cleared by Reset.
    /// </summary>
    private static ExploreSpace exploreSpace;

    /// <summary>
    /// 城建列表
    /// </summary>
    private static Dictionary<string, GameObject> mBuildings = new Dictionary<string, GameObject>();

    public CityEngine() {
    }

    /// <summary>
    /// 如果Buildings/"+luafile 不存在，创建新的城建模型。
    /// </summary>
    /// <param name="luafile"></param>
    /// <param name="pos"></param>
    /// <param name="prefab"></param>
    /// <param name="name"></param>
    /// <param name="nowlevel"></param>
    /// <param name="parent"></param>
    public static void CreateOrUpdateBuilding(string luafile, Vector3 pos, string prefab, string name, double nowlevel, string parent = "Buildings") {
        // The lookup uses the given parent path, so the same luafile under a different parent
        // counts as a new building. When no building is found, a fresh GameObject named luafile is
        // created, placed at pos, and given a Building component initialised with luafile. pos is
        // applied only on creation, so an update never moves an existing building.
        GameObject building = GameObject.Find(parent + "/" + luafile);
        Building b = null;
        if (building == null) {
            building = new GameObject(luafile);
            // The object at the parent path must exist; if it is missing, .transform throws before
            // anything else is set up.
            building.transform.parent = GameObject.Find(parent).transform;
            building.transform.position = pos;
            b = building.AddComponent<Building>();
            b.Init(luafile);
        } else {
            b = building.GetComponent<Building>();
        }
        // Prefab, name and level are applied on both paths, so repeating the call with new values
        // updates an existing building.
        b.UpdateBuildingPrefab(prefab);
        b.UpdateNameLevel(name, nowlevel);

        // Only the first GameObject for each luafile is kept, and later calls never replace it.
        // This entry is what lets findBuilding reach buildings placed under a parent other than
        // "Buildings".
        if (!mBuildings.ContainsKey(luafile)) {
            mBuildings.Add(luafile, building);
        }
    }

    /// <summary>
    /// A building is found under "Buildings/", else under the parent CreateOrUpdateBuilding gave it.
    /// </summary>
    private static GameObject findBuilding(string luafile) {
        GameObject building = GameObject.Find("Buildings/" + luafile);
        // TryGetValue leaves building null when the key is absent, so callers get null for an
        // unknown name.
        if (building == null) mBuildings.TryGetValue(luafile, out building);
        return building;
    }

    /// <summary>
    /// Turns a lookup miss or a missing Building component into an exception. The Lua wrappers
    /// either catch it and pass its text to LuaRunner.Assert, or let it propagate.
    /// </summary>
    private static Building getBuilding(string luafile) {
        GameObject building = findBuilding(luafile);
        if (building == null) {
            throw new Exception("GameObject.Find(\"Buildings/" + luafile + "\") Can not found!!");
        }
        Building b = building.GetComponent<Building>();
        if (b == null) {
            throw new Exception("This object not continer 'Building.cs' Script: Buildings/" + luafile);
        }
        return b;
    }

    /// <summary>
    /// Unlike getBuilding, this throws only when the object itself is missing; a building without a
    /// DisplayHUDText component yields null.
    /// </summary>
    private static DisplayHUDText getDisplayHUDText(string luafile) {
        GameObject building = findBuilding(luafile);
        if (building == null) {
            throw new Exception("Not found this building name is: " + luafile);
        }
        return building.GetComponent<DisplayHUDText>();
    }

    /// <summary>
    /// 增加一个城建看按钮列表
    /// </summary>
    /// <param name="luafile"></param>
    /// <param name="evtData"></param>
    public static int AddButton(string btn_type, string luafile, string text, string uptext, string icon, string eventName, Dictionary<object, object> evtData, bool status, double fillVal = 0, double maxFillVal = 0, string disableText = null, bool useGray = false, string toptext = "") {
        // Returns whatever Building.AddButton returns; the Lua wrapper pushes this value back as
        // its single result.
        Building b = getBuilding(luafile);
        return b.AddButton(btn_type, text, uptext, icon, eventName, evtData, status, fillVal, maxFillVal, disableText, useGray, toptext);
    }

    public static void SelectBuilding(string luafile, bool noFloatAnimation) {
        Building b = getBuilding(luafile);
        b.Select(noFloatAnimation);
    }

    public static void ShowFloatButtons(string luafile, bool noFloatAnimation) {
        Building b = getBuilding(luafile);
        b.ShowFloatButtons(noFloatAnimation);
    }

    /// <summary>
    /// A non-empty luafile that is not the current selection leaves everything alone and returns
    /// the selected name. An empty or matching name hides the float buttons, cancels the highlight,
    /// clears "NowBuilding" and returns luafile. For example, with "NowBuilding" set to "a",
    /// passing "b" returns "a" and changes nothing, while passing "" or "a" clears the selection.
    /// </summary>
    public static string UnselectBuilding(string luafile) {
        if (string.IsNullOrEmpty(luafile) == false) {
            GameObject go = UIFloatButtonController.LastInstance.gameObject;
            string nowBuilding = ObjectUserData.GetString(go, "NowBuilding");
            if (nowBuilding != luafile) {
                return nowBuilding;
            }
        }
        UIFloatButtonController.LastInstance.Hide();
        EventManager.Fire("Event.City.CancelHighlight");
        ObjectUserData.Get(UIFloatButtonController.LastInstance.gameObject)["NowBuilding"] = string.Empty;

        return luafile;
    }

	/// <summary>
	/// 清理特定城建的按钮，用于动态更新新的按钮
	/// </summary>
	/// <param name="luafile">Luafile.</param>
	public static void ClearButton(string luafile) {
		Building b = getBuilding(luafile);
		// getBuilding already throws when the building is missing, so this check never
		// fires.
		if (b == null) throw new Exception("This building not exist.");
		b.ClearButton();
	}

    public static void Fin() {
    }

    /// <summary>
    /// 获取探索场景
    /// </summary>
    /// <returns></returns>
    public static ExploreSpace getExploreSpace() {
        // Unity's bool conversion treats a destroyed ExploreSpace as false, so a stale cache left
        // after a scene unload triggers a fresh lookup. The lookup needs an active object named
        // "ExploreSpace" carrying that component.
        if (!exploreSpace) {
            exploreSpace = GameObject.Find("ExploreSpace").GetComponent<ExploreSpace>();
        }
        return exploreSpace;
    }

    /// <summary>
    /// This and the next five methods forward to the ExploreSpace returned by getExploreSpace, so
    /// any of them may trigger the lazy lookup.
    /// </summary>
    public static void switchToCity() {
        getExploreSpace().switchToCity();
    }

    public static void switchToExplore() {
        getExploreSpace().switchToExplore();
    }

    public static void switchToSpaceBase() {
        getExploreSpace().switchToSpaceBase();
    }

    public static void switchToGVG() {
        getExploreSpace().switchToGVG();
    }

    public static void goExplore(float far) {
        getExploreSpace().go(far);
    }

    public static void SetFlagShip(string hull, Dictionary<object, object> parts) {
        getExploreSpace().setFlagShip(hull, parts);
    }

    /// <summary>
    /// Each entry binds a Lua name to the ILuaState overload of the method; the typed overloads do
    /// the actual work. L_NewLib leaves the new table on the stack, and returning 1 hands that
    /// table back to Lua as the only result. "switchToGVG" is registered with a lower-case first
    /// letter, unlike the other switch entries, so Lua must use that exact spelling.
    /// </summary>
    public static int OpenLib(ILuaState lua) {
        NameFuncPair[] funcs = {
            new NameFuncPair("CreateOrUpdateBuilding", CityEngine.CreateOrUpdateBuilding),
            new NameFuncPair("AddButton", CityEngine.AddButton),
            new NameFuncPair("ClearButton", CityEngine.ClearButton),

            new NameFuncPair("AddProgressBar", CityEngine.AddProgressBar),
            new NameFuncPair("HideProgressBar", CityEngine.HideProgressBar),
            new NameFuncPair("AddCollectIcon", CityEngine.AddCollectIcon),
            new NameFuncPair("HideCollectIcon", CityEngine.HideCollectIcon),
            new NameFuncPair("SetButtonProgressBar", CityEngine.SetButtonProgressBar),
            new NameFuncPair("ShowHUDText", CityEngine.ShowHUDText),

            new NameFuncPair("GetSelectedBuilding", CityEngine.GetSelectedBuilding),
            new NameFuncPair("UnselectBuilding", CityEngine.UnselectBuilding),
            new NameFuncPair("SelectBuilding", CityEngine.SelectBuilding),
            new NameFuncPair("ShowFloatButtons", CityEngine.ShowFloatButtons),

            new NameFuncPair("ChangeScene", CityEngine.ChangeScene),
            new NameFuncPair("ShowFalsework", CityEngine.ShowFalsework),
            new NameFuncPair("HideFalsework", CityEngine.HideFalsework),

            new NameFuncPair("ShowTopAnnounce", CityEngine.ShowTopAnnounce),
            new NameFuncPair("ShowExploreRewards", CityEngine.ShowExploreRewards),

            new NameFuncPair("SwitchToCity", CityEngine.SwitchToCity),
            new NameFuncPair("SwitchToExplore", CityEngine.SwitchToExplore),
            new NameFuncPair("SwitchToSpaceBase", CityEngine.SwitchToSpaceBase),
            new NameFuncPair("switchToGVG", CityEngine.SwitchToGVG),

            new NameFuncPair("GoExplore", CityEngine.GoExplore),
            new NameFuncPair("SetFlagShip", CityEngine.SetFlagShip),

            new NameFuncPair("Reset", CityEngine.Reset),

            new NameFuncPair("EnableBuildingName", CityEngine.EnableBuildingName),
			new NameFuncPair("PlayNormal", CityEngine.PlayNormal),
			new NameFuncPair("PlayProduce", CityEngine.PlayProduce),
			new NameFuncPair("PlayUpgrade", CityEngine.PlayUpgrade),
            new NameFuncPair("AddTooltip", CityEngine.AddTooltip),
            new NameFuncPair("HideTooltip", CityEngine.HideTooltip),

            //设置游戏相机的位置
            new NameFuncPair("SetGameCamera", CityEngine.SetGameCamera),
        };
        lua.L_NewLib(funcs);
        return 1;
    }

    /// <summary>
    /// 如果Buildings/"+luafile 不存在，创建新的城建模型。
    /// 否则，更新名称和等级
    /// </summary>
    /// <param name='lua'>
    /// Lua.
    /// </param>
    public static int CreateOrUpdateBuilding(ILuaState lua) {
        // Needs at least five arguments: luafile, a position table, prefab, name and level. An
        // optional sixth string names the parent path.
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "void CreateOrUpdateBuilding(string luafile, Vector3 pos, \r\n        string prefab, string name, double nowlevel) Request 5 param.");
		lua.L_CheckType(2, LuaType.LUA_TTABLE);
        string luafile = lua.ToString(1);

		// Each GetField pushes one field of the position table, ToNumber reads it from the top,
		// and Pop removes it again. This keeps indexes 1 to 6 below pointing at the original
		// arguments.
		lua.GetField(2, "x");
		double x = lua.ToNumber(-1);
		lua.Pop(1);
		lua.GetField(2, "y");
		double y = lua.ToNumber(-1);
		lua.Pop(1);
		lua.GetField(2, "z");
		double z = lua.ToNumber(-1);
		lua.Pop(1);

        string prefab = lua.ToString(3);
        string name = lua.ToString(4);
        double nowlevel = lua.ToNumber(5);
        // With a nil or empty prefab, nothing is created or updated and the call returns no
        // results.
        if (prefab != null && prefab != string.Empty) {
            // When the sixth argument is not a string, or is absent, the parent falls back to
            // "Buildings".
            if (lua.IsString(6)) {
                CreateOrUpdateBuilding(luafile, new Vector3((float)x, (float)y, (float)z), prefab, name, nowlevel, lua.ToString(6));
            }
            else {
                CreateOrUpdateBuilding(luafile, new Vector3((float)x, (float)y, (float)z), prefab, name, nowlevel, "Buildings");
            }
        }
        return 0;
    }

	/// <summary>
	/// Reads all thirteen arguments by position; argument 7 must be a table and is converted into
	/// the event-data dictionary. Any exception from that conversion or from the building lookup is
	/// reported through LuaRunner.Assert, and iRet then stays 0.
	/// </summary>
	public static int AddButton(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 13, "void AddButton(string type, string luafile, string text, string uptext, string icon, string eventName, map{string, string} evtData, \r\n              bool status, double fillVal, double maxFillVal, string disableText, bool useGrayColor, string toptext) Request 13 param.");
		lua.L_CheckType(7, LuaType.LUA_TTABLE);
		string btn_type = lua.ToString(1);
		string luafile = lua.ToString(2);
		string text = lua.ToString(3);
		string uptext = lua.ToString(4);
		string icon = lua.ToString(5);
		string eventName = lua.ToString(6);
		bool status = lua.ToBoolean(8);
		double fillVal = lua.ToNumber(9);
		double maxFillVal = lua.ToNumber(10);
		string disableText = lua.ToString(11);
		bool useGrayColor = lua.ToBoolean(12);
        string toptext = lua.ToString(13);
		int iRet = 0;
		try {
			Dictionary<object, object> evtData = LuaRunner.GetTable(lua, 7);
			iRet = AddButton(btn_type, luafile, text, uptext, icon, eventName, evtData, status, fillVal, maxFillVal, disableText, useGrayColor, toptext);
		} 
		catch(Exception ex) {
			LuaRunner.Assert(lua, false, ex.ToString());
		}
		// One integer goes back to Lua: the value from Building.AddButton, or 0 after a caught
		// failure.
		lua.PushInteger(iRet);
		return 1;
	}

	/// <summary>
	/// Pushes the name stored under "NowBuilding", which UnselectBuilding sets to an empty string.
	/// </summary>
	public static int GetSelectedBuilding(ILuaState lua) {
		GameObject go = UIFloatButtonController.LastInstance.gameObject;
		string nowBuilding = ObjectUserData.GetString(go, "NowBuilding");
		lua.PushString(nowBuilding);
		return 1;
	}

    /// <summary>
    /// Both arguments are optional: a missing luafile becomes an empty string and a missing flag
    /// becomes false. A lookup failure is caught and reported through LuaRunner.Assert.
    /// </summary>
    public static int SelectBuilding(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 0, "void SelectBuilding(string luafil, bool noFloatAnimation) Request 0 param.");
        string luafile = string.Empty;
        if (lua.GetTop() >= 1) {
			luafile = lua.ToString(1);
        }

        bool noFloatAnimation = false;
        if (lua.GetTop() >= 2) {
            noFloatAnimation = lua.ToBoolean(2);
        }

		try {
			SelectBuilding(luafile, noFloatAnimation);
		} catch(Exception ex) {
			LuaRunner.Assert(lua, false, ex.ToString());
		}
        return 0;
    }

    /// <summary>
    /// Uses the same optional-argument handling as SelectBuilding, then forwards to
    /// ShowFloatButtons.
    /// </summary>
    public static int ShowFloatButtons(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 0, "void ShowFloatButtons(string luafil, bool noFloatAnimation) Request 0 param.");
        string luafile = string.Empty;
        if (lua.GetTop() >= 1) {
			luafile = lua.ToString(1);
        }

        bool noFloatAnimation = false;
        if (lua.GetTop() >= 2) {
            noFloatAnimation = lua.ToBoolean(2);
        }

		try {
			ShowFloatButtons(luafile, noFloatAnimation);
		} catch(Exception ex) {
			LuaRunner.Assert(lua, false, ex.ToString());
		}
        return 0;
    }

    /// <summary>
    /// With no argument, the empty name makes the typed UnselectBuilding clear any selection. Its
    /// returned name is discarded, and nothing is pushed back to Lua.
    /// </summary>
    public static int UnselectBuilding(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 0, "void UnselectBuilding(string luafil) Request 0 param.");
        string luafile = string.Empty;
        if (lua.GetTop() >= 1) {
			luafile = lua.ToString(1);
        }
		try {
			UnselectBuilding(luafile);
		} catch(Exception ex) {
			LuaRunner.Assert(lua, false, ex.ToString());
		}
        return 0;
    }

    /// <summary>
    /// There is no try block here, so a missing building's exception from getBuilding propagates
    /// out of the Lua call.
    /// </summary>
    public static int AddProgressBar(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "void AddProgressBar(string luafile, double sec, double maxSec, string prefabName, map{string, string} evtData) Request 5 param.");
        string luafile = lua.ToString(1);
        //lua.ToNumber is double precision, is inaccurate
        int sec = (int)lua.ToNumber(2);
        // Both casts truncate toward zero, so 12.9 becomes 12 and fractional seconds never reach
        // the progress bar.
        int maxSec = (int)lua.ToNumber(3);
        string prefab = lua.ToString(4);
        Dictionary<object, object> evtData = LuaRunner.GetTable(lua, 5);
        Building building = getBuilding(luafile);
        building.AddProgressBar(sec, maxSec, prefab, evtData);

        return 0;
    }

    public static int HideProgressBar(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void HideProgressBar(string luafile) Request 1 param.");
        string luafile = lua.ToString(1);
        Building building = getBuilding(luafile);
        building.HideProgressBar();
        return 0;
    }

    public static int SetButtonProgressBar(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "void SetButtonProgressBar(string luafile, int index, bool enabled, double curVal, double maxVal) Request 5 param.");
        string luafile = lua.ToString(1);
        int btnIndex = lua.ToInteger(2);
        bool enabled = lua.ToBoolean(3);
        double curVal = lua.ToNumber(4);
        double maxVal = lua.ToNumber(5);
        Building building = getBuilding(luafile);
        // The luafile is passed along again together with the button index, which is read with
        // ToInteger.
        building.SetButtonProgressBar(luafile, btnIndex, enabled, curVal, maxVal);
        return 0;
    }

	/// <summary>
	/// Forwards prefab and text to the building; a missing building throws out of the Lua call.
	/// </summary>
	public static int AddTooltip(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 3, "void AddTooltip(string luafile, string prefabName, string text) Request 3 param.");
		string luafile = lua.ToString(1);
		string prefab = lua.ToString(2);
		string text = lua.ToString(3);
		Building building = getBuilding(luafile);
		building.AddTooltip(prefab, text);
		return 0;
	}

	public static int HideTooltip(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 1, "void HideTooltip(string luafile) Request 1 param.");
		string luafile = lua.ToString(1);
		Building building = getBuilding(luafile);
		building.HideTooltip();
		return 0;
	}

    /// <summary>
    /// 添加一个图标，出现在建筑物上
    /// </summary>
    /// <param name="lua"></param>
    /// <returns></returns>
    public static int AddCollectIcon(ILuaState lua) {
        // Lua passes the arguments as luafile, isRed, prefab, icon, but Building.AddCollectIcon
        // takes them in the order prefab, icon, isRed.
        LuaRunner.Assert(lua, lua.GetTop() >= 4, "void AddCollectIcon(string luafile, bool isRed, string prefabName, string iconName) Request 4 param.");
        string luafile = lua.ToString(1);
        bool isRed = lua.ToBoolean(2);
        string prefab = lua.ToString(3);
        string icon = lua.ToString(4);
        Building building = getBuilding(luafile);
        building.AddCollectIcon(prefab, icon, isRed);

        return 0;
    }

    public static int HideCollectIcon(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void HideCollectIcon(string luafile) Request 1 param.");
        string luafile = lua.ToString(1);
        Building building = getBuilding(luafile);
        building.HideCollectIcon();
        return 0;
    }

    /// <summary>
    /// 显示HUDText，需要在场景建筑物上配置 DisplayHUDText 组件
    /// </summary>
    /// <param name="lua"></param>
    /// <returns></returns>
    public static int ShowHUDText(ILuaState lua) {
        // Colour channels arrive in the range 0 to 255 and are scaled to Unity's 0 to 1 range. For
        // example, 255, 128, 0, 255 becomes 1, about 0.502, 0 and 1.
        LuaRunner.Assert(lua, lua.GetTop() >= 6, "void ShowHUDText(string luafile, string text, int r, int g, int b, int a) Request 6 param.");
        string luafile = lua.ToString(1);
        string text = lua.ToString(2);
        double r = lua.ToNumber(3) / 255f;
        double g = lua.ToNumber(4) / 255f;
        double b = lua.ToNumber(5) / 255f;
        double a = lua.ToNumber(6) / 255f;
        // getDisplayHUDText throws only for a missing building; the component itself is assumed to
        // be present.
        DisplayHUDText dt = getDisplayHUDText(luafile);
        Color c = new Color((float)r, (float)g, (float)b, (float)a);
        dt.AddText(text, c, 0.10f);

        return 0;
    }

    /// <summary>
    /// 显示屏幕顶部公告
    /// </summary>
    /// <param name="lua"></param>
    /// <returns></returns>
    public static int ShowTopAnnounce(ILuaState lua) {
        // Type 1, the default when only text is given, keeps red; 2 selects white and 3 selects
        // yellow. Any other number also keeps red.
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void ShowTopAnnounce(string text) Request 1 param.");
        string text = lua.ToString(1);
        Color c = Color.red;
        int type = 1;
        if (lua.GetTop() >= 2) {
            // The cast truncates, so 2.7 selects case 2.
            type = (int)lua.ToNumber(2);
        }
        switch (type) {
            case 1:  //公共
                break;
            case 2:  //个人
                c = Color.white;
                break;
            case 3:  //好友
                c = Color.yellow;
                break;
        }
        TopAnnounce.LastInstance.AddText(Helper.EscapLng(text), c, 3f);

        return 0;
    }

    public static int ShowExploreRewards(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void ShowExploreRewards(string text) Request 1 param.");
        string text = lua.ToString(1);
        // The text is shown as given, without the Helper.EscapLng pass that ShowTopAnnounce
        // applies.
        ExploreRewards.LastInstance.AddText(text, Color.white, 1f);

        return 0;
    }

	/// <summary>
	/// Reads the luafile without an argument-count check; a lookup failure is reported through
	/// LuaRunner.Assert.
	/// </summary>
	public static int ClearButton(ILuaState lua) {
		string luafile = lua.ToString(1);
		try 
		{
			ClearButton(luafile);
		} 
		catch (Exception ex) 
		{
			LuaRunner.Assert(lua, false, ex.ToString());
		}
		return 0;
	}

    /// <summary>
    /// CityEngine is not a MonoBehaviour, so the load coroutine runs on Global.Instance. The Lua
    /// call returns before the scene has loaded, and scripts learn that loading is done from the
    /// "Event.Game.ChangeSceneComplete" event.
    /// </summary>
    public static int ChangeScene(ILuaState lua) {
        string sceneName = lua.ToString(1);
        Global.Instance.StartCoroutine(IChangeScene(sceneName));
        return 0;
    }

    static IEnumerator IChangeScene(string s) {

        AsyncOperation mAsync = Application.LoadLevelAsync(s);
        // Yielding the AsyncOperation suspends the coroutine until loading finishes, so the
        // completion event fires only after the new scene is in place.
        yield return mAsync;
        Debug.Log("Scene Load OK.");
        EventManager.Fire("Event.Game.ChangeSceneComplete", new Dictionary<string, string>());
    }

	/// <summary>
	/// PlayNormal, PlayProduce and PlayUpgrade differ only in which Building method they call. Each
	/// passes the building's own transform as the anchor.
	/// </summary>
	public static int PlayNormal(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 2, "void PlayNormal(string luafile, int type) Request 2 param.");
		string luafile = lua.ToString(1);
		int type = lua.ToInteger(2);
		
		Building building = getBuilding(luafile);
		building.PlayNormal(type, building.gameObject.transform);
		
		return 0;
	}
	
	public static int PlayProduce(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 2, "void PlayProduce(string luafile, int type) Request 2 param.");
		string luafile = lua.ToString(1);
		int type = lua.ToInteger(2);
		
		Building building = getBuilding(luafile);
		building.PlayProduce(type, building.gameObject.transform);
		
		return 0;
	}

	public static int PlayUpgrade(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 2, "void PlayUpgrade(string luafile, int type) Request 2 param.");
		string luafile = lua.ToString(1);
		int type = lua.ToInteger(2);
		
		Building building = getBuilding(luafile);
		building.PlayUpgrade(type, building.gameObject.transform);
		
		return 0;
	}

    /// <summary>
    /// Records the luafile as "CurrentBuilding" before showing, so a later HideFalsework acts only
    /// when called for this same building. The record is made even if Falsework.Show returns early
    /// because the building lacks a Top point.
    /// </summary>
    public static int ShowFalsework(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void ShowFalsework(string luafile, int type) Request 2 param.");
        string luafile = lua.ToString(1);
        int type = lua.ToInteger(2);
        // An unknown building throws straight out of the Lua call, with no Assert wrapper.
        GameObject building = findBuilding(luafile);
        if (building == null) {
            throw new Exception("Not found this building name is: " + luafile);
        }
        ObjectUserData.Get(UIFloatButtonController.LastInstance.gameObject)["CurrentBuilding"] = luafile;
        Falsework.LastInstance.Show(type, building.transform);
        return 0;
    }

    public static int EnableBuildingName(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void EnableBuildingName(string luafile, bool enable) Request 2 param.");
        string luafile = lua.ToString(1);
        bool enable = lua.ToBoolean(2);
        // Toggles the Top follow UI that UnitWorldUIController keeps for this luafile, not the
        // building object itself.
        GameObject building = UnitWorldUIController.LastInstance.GetFollowUI(luafile, UnitWorldUIController.FollowPoint.Top);
        if (building == null) {
            throw new Exception("EnableBuildingName - Not found this building name is: " + luafile);
        }
        building.SetActive(enable);
        return 0;
    }

    /// <summary>
    /// A call for any building other than the one last passed to ShowFalsework does nothing, so one
    /// building cannot hide scaffolding that was shown for another.
    /// </summary>
    public static int HideFalsework(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void HideFalsework(int type) Request 1 param.");
        string luafile = lua.ToString(1);
        int type = lua.ToInteger(2);

        string nowBuilding = ObjectUserData.GetString(UIFloatButtonController.LastInstance.gameObject, "CurrentBuilding");
        if (nowBuilding == luafile) {
            Falsework.LastInstance.Hide(type);
        }

        return 0;
    }

    /// <summary>
    /// 设置游戏相机的位置
    /// </summary>
    /// <param name="lua"></param>
    /// <returns></returns>
    public static int SetGameCamera(ILuaState lua) {
        // Reads three numbers as x, y and z.
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void SetCamera(string cameraName, double x, double y, double z) Request 4 param.");
        float x = (float)lua.ToNumber(1);
        float y = (float)lua.ToNumber(2);
        float z = (float)lua.ToNumber(3);

        GameObject go = GameObject.Find("Main Camera");
        if (go != null) {
            // GetComponentInParent checks the camera object first and then its ancestors. The
            // position is therefore set on whichever object holds GameCamera, relative to that
            // object's own parent.
            GameCamera gc = go.GetComponentInParent<GameCamera>();
            if (gc != null) {
                gc.transform.localPosition = new Vector3(x, y, z);
            }
            else {
                LuaRunner.Assert(lua, false, "SetGameCamera failed, not find component - GameCamera");
            }
        }
        else {
            LuaRunner.Assert(lua, false, "SetGameCamera failed, not find - Main Camera");
        }
        return 0;
    }

	public static int SwitchToCity(ILuaState lua) {
		switchToCity();
		return 0;
	}

    public static int SwitchToExplore(ILuaState lua) {
        switchToExplore();
        return 0;
    }

    public static int SwitchToSpaceBase(ILuaState lua) {
        switchToSpaceBase();
        return 0;
    }

    public static int SwitchToGVG(ILuaState lua) {
        switchToGVG();
        return 0;
    }

    public static int GoExplore(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void GoExplore(float far) Request 1 param.");
        // The distance is narrowed to float before it reaches ExploreSpace.go.
        float far = (float)lua.ToNumber(1);
        goExplore(far);
        return 0;
    }

    public static int SetFlagShip(ILuaState lua) {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void SetFlagShip(string hull, table parts) Request 2 param.");
        string hull = lua.ToString(1);
        // The parts table is converted with GetFromLua.GetAsMap rather than LuaRunner.GetTable.
        Dictionary<object, object> parts = GetFromLua.GetAsMap(lua, 2);
        SetFlagShip(hull, parts);
        return 0;
    }

    /// <summary>
    /// The scene objects are not destroyed, but buildings under a parent other than "Buildings" can
    /// no longer be found until CreateOrUpdateBuilding registers them again.
    /// </summary>
    public static int Reset(ILuaState lua) {
        exploreSpace = null;
        mBuildings.Clear();
        return 0;
    }
}
