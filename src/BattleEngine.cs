/*
 * Exposes battle units to Lua scripts through UniLua. OpenLib registers five module functions, and
 * CreateBattleObject returns a table that wraps a new BattleObject and carries the per-unit
 * methods. Each unit method reads argument 1 as the unit table, fetches and pops its BattleObject,
 * reads the remaining arguments and forwards them, turning C# exceptions into LuaRunner.Assert
 * failures. Some methods depend on values produced by others: getSpawnPosition and
 * getSpawnDirection return boxed Vector3 values for setSpawnInfo, and findBattleCamera returns the
 * GameObject that setBattleCameraLeft and setBattleCameraRight expect. State shared across calls
 * is the static camera cache and the PlayerPrefs key "lastReportId".
 */
using System;
using UnityEngine;
using UniLua;


internal class BattleEngine
{
	/// <summary>
	/// Lua library that creates battle units. Each unit is a Lua table that stores its BattleObject
	/// as light userdata under "BattleObject", next to method fields. Every method reads that table
	/// from argument 1, so scripts must call methods with colon syntax.
	/// </summary>
	public const string LIB_NAME = "BattleEngine.cs";

	/// <summary>
	/// Every member used by the library is static, so no instance is needed to register or call it.
	/// </summary>
	public BattleEngine() {}

	/// <summary>
	/// Cached across calls. Unity's bool conversion treats a destroyed camera as false, so after a
	/// scene change the camera is looked up again.
	/// </summary>
	private static GameObject battleCamera = null;
	
	/// <summary>
	/// Registers only the module-level functions. The unit methods are attached to each table by
	/// CreateBattleObject instead.
	/// </summary>
	public static int OpenLib( ILuaState lua ) 
	{
		NameFuncPair[] funcs =  {
				new NameFuncPair("CreateBattleObject", CreateBattleObject ),
				new NameFuncPair("GetDeltaTime", GetDeltaTime ),
				new NameFuncPair("SetLastBattleReport", SetLastBattleReport),
				new NameFuncPair("GetLastBattleReport", GetLastBattleReport),
				new NameFuncPair("PlaySoundOnPosition", PlaySoundOnPosition),
		};

		// L_NewLib leaves the new table on the stack, and that table is the single return value.
		lua.L_NewLib(funcs);
		return 1;
	}

	/// <summary>
	/// Unity's time since the previous frame, a float, is widened to double and pushed as a Lua
	/// number.
	/// </summary>
	public static int GetDeltaTime(ILuaState lua) {
		double deltaTime = UnityEngine.Time.deltaTime;
		lua.PushNumber(deltaTime);
		return 1;
	}

	public static int SetLastBattleReport(ILuaState lua) {
		// Only the argument count is checked. The type of argument 1 is not.
		LuaRunner.Assert(lua, lua.GetTop() >= 1, "SetLastBattleReport(string id) Request 1 param.");
		
		string id = lua.ToString(1);
		// Stored in PlayerPrefs, so the id outlives the battle scene and the session.
		// GetLastBattleReport reads the same key.
		PlayerPrefs.SetString("lastReportId", id);
		return 1;
	}

	public static int GetLastBattleReport(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 0, "GetLastBattleReport() Request 0 param.");
		string key = "lastReportId";
		// PlayerPrefs returns its default empty string when nothing was stored.
		lua.PushString(PlayerPrefs.GetString(key));
		// Logs the same stored value the script receives.
		UnityEngine.Debug.Log(PlayerPrefs.GetString(key));
		return 1;
	}


	/// <summary>
	/// Returns one value, the unit table. Argument 1 becomes both the "id" field and the id given
	/// to the BattleObject constructor.
	/// </summary>
	public static int CreateBattleObject( ILuaState lua ) 
	{
		LuaRunner.Assert(lua, lua.GetTop( ) >= 1, "t CreateBattleObject(string id) Request 1 param.");
		string gid = lua.ToString(1);
		BattleObject battle_obj = new BattleObject(gid);


		lua.NewTable( );
		// Absolute index, so the key/value pushes below don't shift it. SetTable pops each pair
		// and leaves only the table.
		int obj_index = lua.GetTop( );
		
		lua.PushString("id");
		lua.PushString(gid);
		lua.SetTable(obj_index);

		lua.PushString("BattleObject");
		// Every method below finds the unit through this key. Renaming it would mean changing each
		// GetField(…, "BattleObject") call.
		lua.PushLightUserData(battle_obj); 
		lua.SetTable(obj_index);

		// Each method field holds the same static C# function for every unit, so the unit is
		// identified only by the table passed as argument 1.
		lua.PushString("initBody");
		lua.PushCSharpFunction(initBody);
		lua.SetTable(obj_index);

		lua.PushString("addPart");
		lua.PushCSharpFunction(addPart);
		lua.SetTable(obj_index);

		lua.PushString("setPosition");
		lua.PushCSharpFunction(setPosition);
		lua.SetTable(obj_index);

		lua.PushString("setDirection");
		lua.PushCSharpFunction(setDirection);
		lua.SetTable(obj_index);

		lua.PushString("attack");
		lua.PushCSharpFunction(attack);
		lua.SetTable(obj_index);

		lua.PushString("attackPosition");
		lua.PushCSharpFunction(attackPosition);
		lua.SetTable(obj_index);

		lua.PushString("getSpawnPosition");
		lua.PushCSharpFunction(getSpawnPosition);
		lua.SetTable(obj_index);

		lua.PushString("getSpawnDirection");
		lua.PushCSharpFunction(getSpawnDirection);
		lua.SetTable(obj_index);

		lua.PushString("destroy");
		lua.PushCSharpFunction(destroy);
		lua.SetTable(obj_index);

		lua.PushString("setForce");
		lua.PushCSharpFunction(setForce);
		lua.SetTable(obj_index);

		lua.PushString("setSpawnInfo");
		lua.PushCSharpFunction(setSpawnInfo);
		lua.SetTable(obj_index);

		lua.PushString("displayHud");
		lua.PushCSharpFunction(displayHud);
		lua.SetTable(obj_index);

		lua.PushString("findBattleCamera");
		lua.PushCSharpFunction(findBattleCamera);
		lua.SetTable(obj_index);

		lua.PushString("setBattleCameraLeft");
		lua.PushCSharpFunction(setBattleCameraLeft);
		lua.SetTable(obj_index);

		lua.PushString("setBattleCameraRight");
		lua.PushCSharpFunction(setBattleCameraRight);
		lua.SetTable(obj_index);

		lua.PushString("setCommanderIcon");
		lua.PushCSharpFunction(setCommanderIcon);
		lua.SetTable(obj_index);

		lua.PushString("setHP");
		lua.PushCSharpFunction(setHP);
		lua.SetTable(obj_index);

		lua.PushString("setShield");
		lua.PushCSharpFunction(setShield);
		lua.SetTable(obj_index);

		lua.PushString("playEffect");
		lua.PushCSharpFunction(playEffect);
		lua.SetTable(obj_index);

		lua.PushString("playEffectOnPosition");
		lua.PushCSharpFunction(playEffectOnPosition);
		lua.SetTable(obj_index);

		lua.PushString("destroyHud");
		lua.PushCSharpFunction(destroyHud);
		lua.SetTable(obj_index);

		return 1;
	}

	/// <summary>
	/// If argument 1 is not a unit table, the "as" cast yields null, and bo.initBody then throws
	/// inside the try, so the script gets an Assert failure instead.
	/// </summary>
	public static int initBody(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 1, "t initBody(string body) Request 1 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		// Pops the fetched field so the caller's arguments keep their indexes 2, 3 and so on.
		lua.Pop(1);

		try {
			string gid = lua.ToString(2);
			bo.initBody(gid);
		}
		catch(Exception e) {
			// Turns C# exceptions into Assert failures so the script sees the message. Methods
			// below follow the same pattern.
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}

	public static int addPart(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 1, "t initBody(string addPart) Request 2 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		// These reads happen before the try. A missing slot or id is simply passed on as whatever
		// ToString returns.
		string slot_name = lua.ToString( 2 );
		string gid = lua.ToString(3);

		try {
			bo.addPart(slot_name, gid);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}

	/// <summary>
	/// Example: unit:setPosition(1, 2, 3) passes x=1, y=2, z=3 and elps=0. Adding a fifth argument
	/// of 0.5 passes elps=0.5.
	/// </summary>
	public static int setPosition(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 4, "t initBody(self, float x, float y, float z) Request 4 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		double x = lua.ToNumber(2);
		double y = lua.ToNumber(3);
		double z = lua.ToNumber(4);
		// Optional argument. ToNumber gives 0 when it is absent.
		double elps = lua.ToNumber(5);
		try {
			bo.setPosition((float)x, (float)y, (float)z, (float)elps);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;

	}

	public static int setDirection(ILuaState lua) {
		// Unlike setPosition, the elps value here is counted in the required arguments, so four
		// are needed.
		LuaRunner.Assert(lua, lua.GetTop( ) >= 4, "t setDirection(self, float x, float y, float elps) Request 4 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		double x = lua.ToNumber(2);
		double y = lua.ToNumber(3);
		double elps = lua.ToNumber(4);

		try {
			bo.setDirection((float)x, (float)y, (float)elps);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}


	/// <summary>
	/// Example: unit:attack("gun", enemy) passes bullet speed 0, while unit:attack("gun", enemy,
	/// 12) passes 12. A non-unit argument 3 gives a null target, and reading target.instance then
	/// throws inside the try.
	/// </summary>
	public static int attack(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 3, "t attack(self, string slot_name, GameObject target) Request 3 param.");
		
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		
		string slot_name = lua.ToString(2);
		// Argument 3 must be another unit table. The attack is aimed at that unit's instance.
		lua.GetField(3, "BattleObject");
		BattleObject target = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		
		bool isNumber = true;
		// The out flag is true only when argument 4 converts to a number. The speed is passed only
		// then, and 0 otherwise.
		float bulletSpeed = (float) lua.ToNumberX(4, out isNumber);
		
		try {
			if (isNumber) {
				bo.attack(slot_name, target.instance, bulletSpeed);
			} else {
				bo.attack(slot_name, target.instance, 0);
			}
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}

	/// <summary>
	/// Aims at a point rather than a unit. x and y come from arguments 3 and 4, and the optional
	/// speed from argument 5, with the same 0 fallback as attack.
	/// </summary>
	public static int attackPosition(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 3, "t attack(self, string slot_name, GameObject target) Request 3 param.");
		
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		
		string slot_name = lua.ToString(2);
		float x = (float) lua.ToNumber(3);
		// Only three arguments are asserted, so an absent argument 4 reads as y=0.
		float y = (float) lua.ToNumber(4);
		
		bool isNumber = true;
		float bulletSpeed = (float) lua.ToNumberX(5, out isNumber);
		
		try {
			if (isNumber) {
				bo.attack(slot_name, x, y, bulletSpeed);
			} else {
				bo.attack(slot_name, x, y, 0);
			}
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}

	/// <summary>
	/// Returns one value, the boxed spawn position the BattleObject reports for the named slot.
	/// </summary>
	public static int getSpawnPosition(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 2, "t getSpawnPosition(self, string slot) Request 2 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		string slot = lua.ToString(2);
		try {
			Vector3 position = bo.getSpawnPosition(slot);
			// The Vector3 is boxed into light userdata. Scripts can only pass it back, as
			// setSpawnInfo expects.
			lua.PushLightUserData(position);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 1;
	}

	/// <summary>
	/// Same flow as getSpawnPosition, but the result is the slot's spawn direction.
	/// </summary>
	public static int getSpawnDirection(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 2, "t getSpawnDirection(self, string slot) Request 2 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		string slot = lua.ToString(2);
		try {
			Vector3 direction = bo.getSpawnDirection(slot);
			lua.PushLightUserData(direction);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 1;
	}

	/// <summary>
	/// Passes 0 to the BattleObject's destroy. The Lua table and its BattleObject field are left
	/// unchanged here.
	/// </summary>
	public static int destroy(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 1, "t destroy(self) Request 1 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);

		try {
			bo.destroy(0);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}

	/// <summary>
	/// Argument 2 is read as a number and truncated before being passed on.
	/// </summary>
	public static int setForce(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 2, "t setForce(self, int force) Request 2 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		// The cast truncates toward zero, so 2.7 becomes 2.
		int force = (int)lua.ToNumber(2);
		try {
			bo.setForce(force);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}

	public static int setSpawnInfo(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 3, "t setSpawnInfo(self, Vector3 pos, Vector3 dir) Request 3 param.");
		lua.GetField(1, "BattleObject");
		
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		
		// Arguments 2 and 3 must be boxed Vector3 values such as those from
		// getSpawnPosition/getSpawnDirection. These casts run outside the try block.
		Vector3 pos = (Vector3)lua.ToUserData(2);
		Vector3 dir = (Vector3)lua.ToUserData(3);
		
		try {
			bo.setSpawnInfo(pos, dir);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
		
	}
	
	/// <summary>
	/// Forwards text, type and duration unchanged. The duration stays a double, with no float cast
	/// as in setPosition.
	/// </summary>
	public static int displayHud(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 4, "t displayHud(string text, string type) Request 4 param.");
		lua.GetField(1, "BattleObject");
		
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		
		string text = lua.ToString(2);
		string type = lua.ToString(3);
		double durtime = lua.ToNumber(4);
		
		try {
			bo.displayHud(text, type, durtime);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
		
	}

	public static int playEffect(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 1, "void playEffect(string text) Request 1 param.");
		lua.GetField(1, "BattleObject");
		
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		
		// Argument 3 is named bulletSpeed here but is passed as playEffect's second parameter.
		// Example: unit:playEffect("hit") passes 1, while unit:playEffect("hit", 2.5) passes 2.5.
		string text = lua.ToString(2);
		
		bool isNumber = true;
		float bulletSpeed = (float) lua.ToNumberX(3, out isNumber);
		
		try {
			if (isNumber) {
				bo.playEffect(text, bulletSpeed);
			} else {
				// A missing or non-number argument 3 becomes 1, not 0 as in attack.
				bo.playEffect(text, 1);
			}
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
		
	}

	/// <summary>
	/// Same argument handling and default of 1 as playEffect, forwarded to playEffectOnPosition.
	/// </summary>
	public static int playEffectOnPosition(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop() >= 1, "void playEffectOnPosition(string text) Request 1 param.");
		lua.GetField(1, "BattleObject");
		
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		
		string text = lua.ToString(2);
		
		bool isNumber = true;
		float bulletSpeed = (float) lua.ToNumberX(3, out isNumber);
		
		try {
			if (isNumber) {
				bo.playEffectOnPosition(text, bulletSpeed);
			} else {
				bo.playEffectOnPosition(text, 1);
			}
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
		
	}


	/// <summary>
	/// Reuses the cached camera while it is still alive. If no object named "Battle Camera" exists,
	/// Find returns null, null is pushed, and the next call searches again.
	/// </summary>
	public static int findBattleCamera(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 0, "t findBattleCamera() Request 0 param.");
		try {
			if (!battleCamera) {
				battleCamera = GameObject.Find("Battle Camera");
			}
			lua.PushLightUserData(battleCamera);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 1;
	}

	public static int setBattleCameraLeft(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 2, "t setBattleCameraLeft() Request 2 param.");
		try {
			// Unlike most methods, the unit lookup also sits inside the try, so a bad argument 1
			// or 2 becomes an Assert failure.
			lua.GetField(1, "BattleObject");
			BattleObject bo = lua.ToUserData(-1) as BattleObject;
			lua.Pop(1);
			// Argument 2 is the GameObject returned by findBattleCamera. It must carry a
			// BattleCamera component.
			GameObject battleCamera = lua.ToUserData(2) as GameObject;
			// GetComponent returns null when the component is absent, and the following call then
			// throws inside the try.
			BattleCamera battleCameraScript = battleCamera.GetComponent<BattleCamera>();
			battleCameraScript.SetLeftObject(bo.instance.transform);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}

	/// <summary>
	/// Mirrors setBattleCameraLeft, but registers the unit's transform as the camera's right-hand
	/// object.
	/// </summary>
	public static int setBattleCameraRight(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 2, "t setBattleCameraRight() Request 2 param.");
		try {
			lua.GetField(1, "BattleObject");
			BattleObject bo = lua.ToUserData(-1) as BattleObject;
			lua.Pop(1);
			GameObject battleCamera = lua.ToUserData(2) as GameObject;
			BattleCamera battleCameraScript = battleCamera.GetComponent<BattleCamera>();
			battleCameraScript.SetRightObject(bo.instance.transform);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}

	/// <summary>
	/// The icon id comes from argument 2 and is passed to the BattleObject unchanged.
	/// </summary>
	public static int setCommanderIcon(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 1, "t setCommanderIcon() Request 1 param.");
		lua.GetField(1, "BattleObject");
		
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		
		string gid = lua.ToString(2);

		try {
		bo.setCommanderIcon(gid);
		}
		catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		return 0;
	}

	/// <summary>
	/// Example: unit:setHP(50) passes hp=50 and id=0, and unit:setHP(50, 2) passes id=2.
	/// </summary>
	public static int setHP(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 2, "t setHP() Request 2 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		float hp = (float)lua.ToNumber(2);
		int id = 0;
		// The id is read only when a third argument is present, so otherwise the default of 0
		// stands.
		if (lua.GetTop() >= 3) {
			// Truncated to int, so 1.9 becomes 1.
			id = (int)lua.ToNumber(3);
		}
		try {
			bo.setHP(hp, id);
		} catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}

		return 0;
	}

	/// <summary>
	/// Example: unit:setShield(30, true) passes 30, true and id 0. A fourth argument sets the id,
	/// truncated like setHP's.
	/// </summary>
	public static int setShield(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 3, "t setShield() Request 3 param.");
		lua.GetField(1, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		float hp = (float)lua.ToNumber(2);
		// Lua truthiness applies: only nil and false give false.
		bool bBreakdown = lua.ToBoolean(3);
		int id = 0;
		if (lua.GetTop() >= 4) {
			id = (int)lua.ToNumber(4);
		}
		try {
			bo.setShield(hp, bBreakdown, id);

		} catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}

		return 0;
	}

	/// <summary>
	/// Only the unit table is needed. Errors from the BattleObject become Assert failures.
	/// </summary>
	public static int destroyHud(ILuaState lua) {
		LuaRunner.Assert(lua, lua.GetTop( ) >= 1, "t destroyHud() Request 1 param.");
		lua.GetField(1, "BattleObject");
		
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);

		
		try {
			bo.destroyHud();
			
		} catch(Exception e) {
			LuaRunner.Assert(lua, false, e.ToString());
		}
		
		return 0;
	}

	/// <summary>
	/// The sound is placed at the unit's current position and rotation, read from its instance
	/// transform when this function runs.
	/// </summary>
	public static int PlaySoundOnPosition(ILuaState lua) {
		// Module-level function, not a unit method. The unit table is argument 3, after the clip
		// name and duration.
		LuaRunner.Assert(lua, lua.GetTop() >= 3, "void PlaySoundOnPosition(string clip_name, number duration, BattleObject bo) Request 3 param.");
		string clip_name = lua.ToString(1);
		bool isnum = false;
		float duration = (float)lua.ToNumberX(2, out isnum);
		// A missing or non-number duration becomes 0.
		if(!isnum) {
			duration = 0;
		}
		// There is no try here, so a non-unit argument 3 gives a null bo, and reading bo.instance
		// throws straight to the caller.
		lua.GetField(3, "BattleObject");
		BattleObject bo = lua.ToUserData(-1) as BattleObject;
		lua.Pop(1);
		AudioManager.CreateAndPlay(clip_name, bo.instance.transform.position, bo.instance.transform.rotation, duration, true);
		return 0;
	}


}
