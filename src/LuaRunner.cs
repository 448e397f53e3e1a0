using System.Collections.Generic;
using UnityEngine;
using UniLua;

/// <summary>
/// Holds the Lua state of the game. It opens the standard libraries and every library the engine
/// offers Lua (each under its LIB_NAME, reached by require, e.g. require "CityEngine.cs"), runs
/// LuaScriptFile on Start, and hands every EventManager event to the script's global
/// OnEvent(name, args...) when the script defines one. Lua fires events through FormManager's
/// FireEventEndOfFrame and FireDelayEvent.
/// </summary>
public class LuaRunner : MonoBehaviour
{
	const string EVENT_HANDLER = "OnEvent";
	const string ARROW_LIB_NAME = "Arrow.cs";

	public string LuaScriptFile = null;

	private ILuaState mLua;
	public ILuaState Lua {
		get { return mLua; }
	}

	void Awake()
	{
		mLua = LuaAPI.NewState();
		mLua.L_OpenLibs();
		Require(GsAPI.LIB_NAME, GsAPI.OpenLib);
		Require(CityEngine.LIB_NAME, CityEngine.OpenLib);
		Require(BattleEngine.LIB_NAME, BattleEngine.OpenLib);
		Require(FormManager.LIB_NAME, FormManager.OpenLib);
		Require(LuaGUIHelper.LIB_NAME, LuaGUIHelper.OpenLib);
		Require(LibUnityEngine_GameObject.LIB_NAME, LibUnityEngine_GameObject.OpenLib);
		Require(ARROW_LIB_NAME, OpenArrowLib);
		Require(libStore.LIB_NAME, libStore.OpenLib);
		EventManager.OnAnyFire += OnAnyFire;
	}

	// L_RequireF leaves the library table on the stack.
	void Require(string name, CSharpFunctionDelegate openLib)
	{
		mLua.L_RequireF(name, openLib, false);
		mLua.Pop(1);
	}

	// Arrow has no OpenLib of its own.
	static int OpenArrowLib(ILuaState lua)
	{
		NameFuncPair[] funcs = {
			new NameFuncPair("ShowArrow", Arrow.ShowArrow),
			new NameFuncPair("HideArrow", Arrow.HideArrow)
		};
		lua.L_NewLib(funcs);
		return 1;
	}

	void Start()
	{
		if (string.IsNullOrEmpty(LuaScriptFile)) return;
		if (mLua.L_DoFile(LuaScriptFile) != ThreadStatus.LUA_OK) {
			Debug.LogError("LuaRunner: " + LuaScriptFile + ": " + mLua.ToString(-1));
			mLua.Pop(1);
		}
	}

	void OnDestroy()
	{
		EventManager.OnAnyFire -= OnAnyFire;
	}

	// data[0] is the event name, the rest its arguments.
	void OnAnyFire(EventManager.ResponseData res)
	{
		if (res.data == null || res.data.Count == 0) return;
		mLua.GetGlobal(EVENT_HANDLER);
		if (mLua.Type(-1) != LuaType.LUA_TFUNCTION) {
			mLua.Pop(1);
			return;
		}
		foreach (object item in res.data) {
			PushToLua.Push(mLua, item);
		}
		if (mLua.PCall(res.data.Count, 0, 0) != ThreadStatus.LUA_OK) {
			Debug.LogError("LuaRunner: " + EVENT_HANDLER + "(" + res.data[0] + "): " + mLua.ToString(-1));
			mLua.Pop(1);
		}
	}

	/// <summary>
	/// Raises a Lua error with message when condition is false; like L_Error it does not return.
	/// </summary>
	public static void Assert(ILuaState lua, bool condition, string message)
	{
		if (!condition) {
			lua.L_Error(message);
		}
	}

	public static Dictionary<object, object> GetTable(ILuaState lua, int index)
	{
		return GetFromLua.GetAsMap(lua, index);
	}
}
