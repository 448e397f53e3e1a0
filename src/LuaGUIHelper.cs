/*
 * Exposes UI and time helpers to Lua scripts through UniLua. OpenLib builds a library table from
 * the name and function pairs. Each function reads its arguments from the Lua stack starting at
 * index 1, pushes one result, and returns 1 to report that count. Most of them wrap the work in
 * try/catch and hand any exception's text to LuaRunner.Assert as a failed assertion.
 */
using UniLua;

//同LuaRunner.cs,扩展UI相关的功能
public class LuaGUIHelper
{	
	public const string LIB_NAME = "LuaGUIHelper.cs"; 
	public static int OpenLib(ILuaState lua)                       
    {
		NameFuncPair[] define = 
		{
            new NameFuncPair("GetRemainTime", GetRemainTime),
			new NameFuncPair("GetLng", GetLng),
	        new NameFuncPair("EscapLng", EscapLng),
            new NameFuncPair("GetDeltaTime", GetDeltaTime),
            new NameFuncPair("GetServerStamp", GetServerStamp),
            new NameFuncPair("GMTTimetoUNIX", GMTTimetoUNIX),
            new NameFuncPair("UNIXtoGMTTime", UNIXtoGMTTime),
            new NameFuncPair("EscapeLng", EscapeLng),
            new NameFuncPair("GetRealTimeSinceStartup", GetRealTimeSinceStartup),
		};
		// L_NewLib leaves the new table on the stack, and it is the single value returned to the
		// loader.
		lua.L_NewLib(define);
		return 1;
    }
	/// <summary>
    /// GetRemainTime(long time, int maxNum) 
    /// 获取剩余时间的文本
    /// </summary>
    public static int GetRemainTime(ILuaState lua)
    {
		LuaRunner.Assert(lua, lua.GetTop() >= 1, "void SetText(string gameObjectName, string text, int maxNum) Request 1 param.");
		// Lua numbers arrive as doubles, and the cast to long truncates them, so 90.7 becomes 90.
		// maxNum falls back to 2 when the script passes only one argument.
		long time = (long)lua.ToNumber(1);
        int maxNum = 2;
        if (lua.GetTop() >= 2)
        {
            maxNum = lua.ToInteger(2);
        }
        try
        {
            string text = Helper.GetRemainTimeStr(time, maxNum);
            PushToLua.Push(lua, text);
        }
        catch (System.Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 1;
    }


    /// <summary>
    /// EscapLng(string text) 
    /// 进行语言特殊处理
    /// </summary>
    public static int EscapLng(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void SetText( string text) Request 1 param.");
        string text = lua.ToString(1);
        try
        {
            string newText = Helper.EscapLng(text);
            PushToLua.Push(lua, newText);
        }
        catch (System.Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 1;
    }

	/// <summary>
    /// GetLng(string key) 
    /// 获取本地化文本
    /// </summary>
    public static int GetLng(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void SetText(string gameObjectName, string text) Request 1 param.");
        string text = lua.ToString(1);
        try
        {
            // Looks the key up in NGUI's Localization table.
            string newText = Localization.Get(text);
            PushToLua.Push(lua, newText);
        }
        catch (System.Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 1;
    }
    /// <summary>
    /// Takes no arguments and pushes the frame time Unity reports for the current frame.
    /// </summary>
    public static int GetDeltaTime(ILuaState lua)
    {
        float deltaTime = UnityEngine.Time.deltaTime;
        PushToLua.Push(lua, deltaTime);
        return 1;
    }

    public static int GetServerStamp(ILuaState lua)
    {
        // Pushes the server time that TimeStamp estimates from the local clock and the last sync.
        double server_stamp = TimeStamp.getServerTimeStamp();
        PushToLua.Push(lua, server_stamp);
        return 1;
    }

    public static int GMTTimetoUNIX(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void SetText(string gameObjectName, string text) Request 1 param.");
        string text = lua.ToString(1);
        // This call has no try/catch, so an exception from Helper.GMTTimetoUNIX is not caught
        // here.
        PushToLua.Push(lua, Helper.GMTTimetoUNIX(text));
        return 1;
    }

    public static int UNIXtoGMTTime(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void SetText(string gameObjectName, string text) Request 1 param.");
        double unix_time = lua.ToNumber(1);
        try
        {
            // Adds the seconds to the Unix epoch in UTC and formats the result with the "R" (RFC
            // 1123) pattern. A value too large for TimeSpan or DateTime throws and lands in the
            // catch.
            var start = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            var span = System.TimeSpan.FromSeconds(unix_time);
            string text = (start + span).ToString("R");
            PushToLua.Push(lua, text);
        }
        catch (System.Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }

        return 1;
    }

    //国际化替换自定义符号
    public static int EscapeLng(ILuaState lua)
    {
        // Applies the same transformation as EscapLng, but pushes the result with lua.PushString
        // directly and has no try/catch.
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void EscapeLng(string text) Request 1 param.");
        string text = lua.ToString(1);
        lua.PushString(Helper.EscapLng(text));
        return 1;
    }

    public static int GetRealTimeSinceStartup(ILuaState lua)
    {
        // Seconds since the game started, unaffected by time scale.
        float time = UnityEngine.Time.realtimeSinceStartup;
        PushToLua.Push(lua, time);
        return 1;
    }
}
