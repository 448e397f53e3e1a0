/*
 * Builds the Lua library table for "UnityEngine.GameObject" from name-function pairs. Find hands
 * scripts a GameObject as light userdata. GameObject_Name reads that pointer back from argument 1
 * and casts it to GameObject.
 */
using UnityEngine;
using UniLua;


public static class LibUnityEngine_GameObject
{
	public const string LIB_NAME = "UnityEngine.GameObject";
	
	public static int OpenLib( ILuaState lua ) 
	{
		NameFuncPair[] funcs =  {
			new NameFuncPair("Find", Find ),
			new NameFuncPair("Instantiate", Instantiate ),
			new NameFuncPair("GameObject_Name", GameObject_Name)
		};

		lua.L_NewLib(funcs);
		// Returns 1 because L_NewLib leaves the new library table on the stack as the result.
		return 1;        
	}

	public static int Find(ILuaState lua) {
		string name = lua.L_CheckString(1);
		var gameObj = UnityEngine.GameObject.Find(name);
		lua.PushLightUserData(gameObj);
		return 1;
		
	}

	public static int Instantiate(ILuaState lua) {
		lua.PushString("123");
		return 1;
	}

	public static int GameObject_Name(ILuaState lua) {
		GameObject obj = (GameObject)lua.ToUserData(1);
		LuaRunner.Assert(lua, obj != null, "string GameObject_Name(GameObject obj) Request a GameObject.");
		lua.PushString(obj.name);
		return 1;
	}

	public static int GO_transform(ILuaState lua) {
		lua.PushString("123");
		return 1;
	}
}
