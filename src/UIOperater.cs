using System.Collections.Generic;
using UnityEngine;
using UniLua;

/// <summary>
/// Turns the table FormManager.AddForm returns into the Lua handle of a form: "name" is the form's
/// generated name (the "Form" of Event.Common.OpenForm and the "Name" of Event.UI.FormClose),
/// "GameObject" the form as light userdata, and the methods, called with colon syntax, read it
/// back from argument 1.
/// </summary>
public class UIOperater
{
	public static void SetupOperater(ILuaState lua, FormManager manager, GameObject form, int tableIndex)
	{
		// AddForm gives no form when Global or its bundles are not ready; the table stays empty.
		if (form == null) return;

		lua.PushString("name");
		lua.PushString(form.name);
		lua.SetTable(tableIndex);

		lua.PushString("GameObject");
		lua.PushLightUserData(form);
		lua.SetTable(tableIndex);

		SetMethod(lua, tableIndex, "Show", Show);
		SetMethod(lua, tableIndex, "Close", Close);
		SetMethod(lua, tableIndex, "IsVisible", IsVisible);
		SetMethod(lua, tableIndex, "GetMember", GetMember);
	}

	static void SetMethod(ILuaState lua, int tableIndex, string name, CSharpFunctionDelegate func)
	{
		lua.PushString(name);
		lua.PushCSharpFunction(func);
		lua.SetTable(tableIndex);
	}

	static GameObject GetForm(ILuaState lua)
	{
		LuaRunner.Assert(lua, lua.Type(1) == LuaType.LUA_TTABLE, "form method: call it as form:method(...).");
		lua.GetField(1, "GameObject");
		GameObject form = lua.ToUserData(-1) as GameObject;
		lua.Pop(1);
		LuaRunner.Assert(lua, form != null, "form method: the form no longer exists.");
		return form;
	}

	// void form:Show(map{string, string} data)
	public static int Show(ILuaState lua)
	{
		GameObject form = GetForm(lua);
		Dictionary<string, string> data = new Dictionary<string, string>();
		if (lua.Type(2) == LuaType.LUA_TTABLE) {
			foreach (var kv in LuaRunner.GetTable(lua, 2)) {
				data[kv.Key.ToString()] = kv.Value.ToString();
			}
		}
		try {
			FormManager.Show(form, data);
		} catch (System.Exception e) { LuaRunner.Assert(lua, false, e.ToString()); }
		return 0;
	}

	// void form:Close(bool isStopChain)
	public static int Close(ILuaState lua)
	{
		GameObject form = GetForm(lua);
		try {
			FormManager.doClose(form, lua.ToBoolean(2));
		} catch (System.Exception e) { LuaRunner.Assert(lua, false, e.ToString()); }
		return 0;
	}

	// bool form:IsVisible()
	public static int IsVisible(ILuaState lua)
	{
		lua.PushBoolean(GetForm(lua).GetComponent<FormManagerMember>().isVisible);
		return 1;
	}

	// GameObject form:GetMember(string name, string child): a member of the form (or the named
	// child of that member) as light userdata, nil when there is none.
	public static int GetMember(ILuaState lua)
	{
		LuaRunner.Assert(lua, lua.GetTop() >= 2, "GameObject form:GetMember(string name, string child) Request 1 param.");
		FormManagerMember fmm = GetForm(lua).GetComponent<FormManagerMember>();
		GameObject member = null;
		try {
			member = lua.IsString(3) ? fmm.getMemberChild(lua.ToString(2), lua.ToString(3)) : fmm.getMember(lua.ToString(2));
		} catch (System.Exception e) { LuaRunner.Assert(lua, false, e.ToString()); }
		if (member == null) lua.PushNil();
		else lua.PushLightUserData(member);
		return 1;
	}
}
