using UnityEngine;
using Xunit;

// Battle scripting through the BattleEngine Lua library.
public class BattleTests
{
	const string Ship = "{\"name\":\"Ship\",\"components\":[{\"type\":\"BoxCollider\",\"fields\":{\"size\":[100,100,100]}}],"
		+ "\"children\":[{\"name\":\"Mount\",\"position\":[0,0,50]}]}";
	static readonly string Gun = "{\"name\":\"Gun\",\"components\":[{\"type\":\"SpawnAnchor\",\"fields\":{\"bulletDuration\":0.5,"
		+ "\"bulletPrefab\":{\"ref\":\"Gun/Bullet\"},\"explosionfect\":{\"ref\":\"Gun/Boom\"},"
		+ "\"effects\":[{\"ref\":\"Gun/Flash\"},{\"ref\":\"Gun/Smoke\"}],\"delays\":[0,0.5]}}],\"children\":[" + Fx("Bullet") + "," + Fx("Boom") + "," + Fx("Flash") + "," + Fx("Smoke") + "]}";

	static string Fx(string name) { return "{\"name\":\"" + name + "\",\"components\":[{\"type\":\"ParticleSystem\",\"fields\":{\"playOnAwake\":false}}]}"; }
	const string Units = "BE = require 'BattleEngine.cs'\n"
		+ "a = BE.CreateBattleObject('1') a:initBody('Battle/Ship.prefab') a:addPart('Mount', 'Battle/Gun.prefab') a:setPosition(0, 0, 0)\n"
		+ "b = BE.CreateBattleObject('2') b:initBody('Battle/Ship.prefab') b:setPosition(1000, 0, 0)\n";

	public BattleTests() { TestEnv.Reset(); }

	// The battle scene's objects: the battle camera rig and the world UI that HUDs follow.
	static BattleCamera BattleScene()
	{
		var rig = new GameObject("Battle Camera");
		var pitch = new GameObject("Pitch");
		pitch.transform.parent = rig.transform;
		var cam = new GameObject("Camera").AddComponent<Camera>();
		cam.transform.parent = pitch.transform;
		var ui = new GameObject("UI").AddComponent<UnitWorldUIController>();
		ui.gameCamera = cam;
		ui.uiCamera = new GameObject("UICamera").AddComponent<Camera>();
		return rig.AddComponent<BattleCamera>();
	}

	static LuaRunner Run(string name, string code)
	{
		TestEnv.Asset("Battle/Ship.prefab", Ship);
		TestEnv.Asset("Battle/Gun.prefab", Gun);
		TestEnv.Asset("Battle/Fx.prefab", Fx("Fx"));
		string file = TestEnv.Script(name, Units + code);
		TestEnv.Start();
		BattleScene();
		var runner = Global.Instance.gameObject.AddComponent<LuaRunner>();
		runner.LuaScriptFile = file;
		Host.Step();
		return runner;
	}

	static string Get(LuaRunner r, string name)
	{
		r.Lua.GetGlobal(name);
		string s = r.Lua.ToString(-1);
		r.Lua.Pop(1);
		return s;
	}

	static Vector3 Pos(string id) { return GameObject.Find("BattleObject " + id).transform.position; }

	[Fact]
	public void ScriptBuildsUnitsFightsAndFramesThem()
	{
		var r = Run("battle", "a:attack('Mount', b)\n"
			+ "cam = a:findBattleCamera() a:setBattleCameraLeft(cam) b:setBattleCameraRight(cam)\n"
			+ "a:setForce(1) a:setHP(0.4) a:setShield(0.2, true) a:displayHud('-120', 'damage', 1)\n"
			+ "BE.SetLastBattleReport('r42') report = BE.GetLastBattleReport()");

		Assert.Equal(new Vector3(1000, 0, 0), Pos("2"));
		Assert.NotNull(GameObject.Find("BattleObject 1/Mount/Gun(Clone)"));
		Assert.Equal("r42", Get(r, "report"));
		Assert.Equal("r42", PlayerPrefs.GetString("lastReportId"));

		Transform hud = GameObject.Find("UI").transform.Find("1_uifollower_Top/BattleHUD(Clone)");
		Assert.Equal(0.4f, hud.Find("HP").GetComponent<UISlider>().value);
		Assert.Equal(new Color(0.3f, 1f, 0.3f), hud.Find("HP").GetComponent<UISprite>().color);
		Assert.False(hud.Find("Shield").gameObject.activeSelf);
		var text = hud.parent.parent.Find("BattleObject 1_hudtext/BuildingHUDText(Clone)").GetComponent<UILabel>();
		Assert.Equal(("-120", Color.red), (text.text, text.color));

		// The tracer flies 0.5 s and bursts where its ray meets the target's collider (x 950), not at its pivot.
		Host.RunFor(0.6f);
		var boom = GameObject.Find("Boom(Clone)");
		Assert.Equal(950f, boom.transform.position.x, 1);

		// Within 3 s the camera blends to the middle of the two padded ends and keeps both units in view.
		Host.RunFor(3.5f);
		var cam = BattleCamera.lastInst;
		Assert.Equal(500f, cam.transform.position.x, 1);
		foreach (string id in new[] { "1", "2" })
		{
			Vector3 v = cam.GetComponentInChildren<Camera>().WorldToViewportPoint(Pos(id));
			Assert.True(v.x > 0 && v.x < 1 && v.y > 0 && v.y < 1 && v.z > 0, id + " out of view: " + v);
		}
	}

	// Errors in a library call reach the script as Lua errors, which the runner logs.
	[Theory]
	[InlineData("c = BE.CreateBattleObject()", "Request 1 param")]
	[InlineData("a:initBody('Battle/None.prefab')", "load faild:Battle/None.prefab")]
	[InlineData("a:attack('Wing', b)", "no slot Wing")]
	public void FaultyCallsRaiseLuaErrors(string call, string message)
	{
		Run("bad", call + "\nreached = 'yes'");
		Assert.True(TestEnv.Logged(message), string.Join("\n", TestEnv.Logs));
		Assert.Null(Get(Global.Instance.GetComponent<LuaRunner>(), "reached"));
	}

	// A speed given to attackPosition becomes the anchor's flight time; without one the anchor keeps its own.
	// The tracer bursts at the aimed point.
	[Theory]
	[InlineData("", 0.5f)]
	[InlineData(", 2", 2f)]
	public void AttackOnAPointTakesTheGivenFlightTime(string speed, float duration)
	{
		Run("point", "a:attackPosition('Mount', 500, 300" + speed + ")");
		Assert.Equal(duration, GameObject.Find("BattleObject 1/Mount/Gun(Clone)").GetComponent<SpawnAnchor>().bulletDuration);
		Host.RunFor(duration * 0.75f);
		Assert.Null(GameObject.Find("Boom(Clone)"));
		Host.RunFor(duration * 0.25f);
		Assert.Equal(new Vector3(500, 300, 0), GameObject.Find("Boom(Clone)").transform.position);
	}

	// Timed moves and turns run over their time; an order sent later by an event ends a move still running.
	[Fact]
	public void TimedMoveRunsUntilANewerOrder()
	{
		Run("move", "b:setPosition(1000, 600, 0, 1) b:setDirection(0, 1, 0.5)\n"
			+ "function OnEvent(name) if name == 'Stop' then b:setPosition(200, 0, 0) end end");
		Host.RunFor(0.5f);
		Assert.InRange(Pos("2").y, 280f, 340f);
		Assert.Equal(1f, GameObject.Find("BattleObject 2").transform.forward.y, 3);
		EventManager.Fire("Stop");
		Host.RunFor(1f);
		Assert.Equal(new Vector3(200, 0, 0), Pos("2"));
	}

	[Fact]
	public void DestroyRemovesTheUnitAndItsHud()
	{
		Run("destroy", "a:setHP(0.5, 1) a:destroy()");
		Host.Step();
		Assert.Null(GameObject.Find("BattleObject 1"));
		Assert.Null(GameObject.Find("UI").transform.Find("1_uifollower_Top"));
		Assert.NotNull(GameObject.Find("BattleObject 2"));
	}

	// The camera is looked up again once the one found before is gone (a new battle scene).
	[Fact]
	public void BattleCameraIsFoundAgainAfterASceneChange()
	{
		Run("camera", "function OnEvent(name) cam = a:findBattleCamera() a:setBattleCameraLeft(cam) end");
		EventManager.Fire("Frame");
		UnityEngine.Object.DestroyImmediate(GameObject.Find("Battle Camera"));
		BattleCamera next = BattleScene();
		EventManager.Fire("Frame");
		Assert.Equal(GameObject.Find("BattleObject 1").transform, next.LeftObject);
	}

	// Each of the anchor's effects plays its delay after the shot, counted from the shot.
	[Fact]
	public void AttackPlaysTheAnchorEffectsAfterTheirDelays()
	{
		Run("effects", "a:attack('Mount', b, 2)");
		Transform gun = GameObject.Find("BattleObject 1/Mount/Gun(Clone)").transform;
		Host.RunFor(0.1f);
		Assert.True(gun.Find("Flash").GetComponent<ParticleSystem>().isPlaying);
		Assert.False(gun.Find("Smoke").GetComponent<ParticleSystem>().isPlaying);
		Host.RunFor(0.5f);
		Assert.True(gun.Find("Smoke").GetComponent<ParticleSystem>().isPlaying);
	}

	// playEffect rides with the unit, playEffectOnPosition stays where the unit was; either ends after its time
	// (1 s when none is given).
	[Theory]
	[InlineData("playEffect", ", 0.5", 0.5f, 300f)]
	[InlineData("playEffectOnPosition", "", 1f, 0f)]
	public void EffectsPlayOnTheUnitOrWhereItWas(string method, string time, float seconds, float y)
	{
		Run("fx", "a:" + method + "('Battle/Fx.prefab'" + time + ") a:setPosition(0, 300, 0)");
		GameObject fx = GameObject.Find("Fx(Clone)");
		Assert.True(fx.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(y, fx.transform.position.y);
		Host.RunFor(seconds - 0.1f);
		Assert.True(fx);
		Host.RunFor(0.1f);
		Assert.False(fx);
	}

	// A unit put at another's spawn point takes that anchor's place and facing.
	[Fact]
	public void SpawnInfoPlacesAUnitAtAnotherUnitsAnchor()
	{
		Run("spawn", "a:setDirection(0, 1, 0) b:setSpawnInfo(a:getSpawnPosition('Mount'), a:getSpawnDirection('Mount'))");
		Transform b = GameObject.Find("BattleObject 2").transform;
		Assert.True(b.position == new Vector3(0, 50, 0) && b.forward == new Vector3(0, 1, 0), b.position + " " + b.forward);
	}
}
