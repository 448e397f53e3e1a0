/*
 * Copies a Lua table on the stack into a nested C# dictionary. It walks the table with Next and
 * recurses into values that are tables. Keys may be strings or numbers; values may be strings,
 * numbers, booleans or tables.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLua;

public class GetFromLua {
	public GetFromLua() {

	}

	public static Dictionary<object, object> GetAsMap(ILuaState L, int index) {
		// The table-type check runs only for non-negative indexes.
		if (index >= 0) {
			LuaRunner.Assert(L, L.Type(index) == LuaType.LUA_TTABLE, "GetFromLua.GetAsMap(" + index + ") not is a table.");
		}
		Dictionary<object, object> map = new Dictionary<object, object>();
		L.PushNil();
		// Next pops the current key and pushes the next key and value. When no pairs remain it
		// pushes nothing, so the stack ends up balanced.
		while (L.Next(index)) {
			object key = string.Empty;
			if (L.Type(-2) == LuaType.LUA_TSTRING) {
				key = L.ToString(-2);
			} else if (L.Type(-2) == LuaType.LUA_TNUMBER) {
				key = L.ToNumber(-2);
			} else {
				LuaRunner.Assert(L, false, "GetAsMap() param #2 table key only support string, number type.");
			}
			object val = string.Empty;
			if (L.Type(-1) == LuaType.LUA_TSTRING) {
				val = L.ToString(-1);
			} else if (L.Type(-1) == LuaType.LUA_TNUMBER) {
				val = L.ToNumber(-1);
			} else if (L.Type(-1) == LuaType.LUA_TBOOLEAN) {
				val = L.ToBoolean(-1);
			} else if (L.Type(-1) == LuaType.LUA_TTABLE) {
				// Passes -2 because the nested table, now at -1, sits at -2 once the recursive
				// call pushes its nil key.
				val = GetAsMap(L, -2);
			} else {
				LuaRunner.Assert(L, false, "ActAsPost() param #2 table value only support string or number or bool or table type.");
			}
			map.Add(key, val);
			// Pops only the value, so the key stays on the stack for the next call to Next.
			L.Pop(1);		
		}
		
		return map;
	}
}
