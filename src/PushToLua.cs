using System;
using System.Collections;
using UniLua;

/// <summary>
/// Pushes one C# value onto the Lua stack: dictionaries become tables, lists 1-based arrays, bools
/// booleans, numbers numbers, strings strings, null nil, anything else light userdata.
/// </summary>
public class PushToLua
{
	public static void Push(ILuaState lua, object value)
	{
		if (value == null) {
			lua.PushNil();
		} else if (value is string) {
			lua.PushString((string)value);
		} else if (value is bool) {
			lua.PushBoolean((bool)value);
		} else if (value is IDictionary) {
			lua.NewTable();
			foreach (DictionaryEntry entry in (IDictionary)value) {
				Push(lua, entry.Key);
				Push(lua, entry.Value);
				lua.SetTable(-3);
			}
		} else if (value is IList) {
			lua.NewTable();
			int i = 1;
			foreach (object item in (IList)value) {
				lua.PushInteger(i++);
				Push(lua, item);
				lua.SetTable(-3);
			}
		} else {
			// SByte .. Decimal are the numeric type codes (enums report their underlying type).
			TypeCode code = Type.GetTypeCode(value.GetType());
			if (code >= TypeCode.SByte && code <= TypeCode.Decimal) lua.PushNumber(Convert.ToDouble(value));
			else lua.PushLightUserData(value);
		}
	}
}
