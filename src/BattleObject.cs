using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One battle unit behind a BattleEngine Lua table: a body prefab (instance) with part prefabs
/// mounted in named slots. The SpawnAnchor components of a slot's part fire its shots; the body's
/// own anchors count as slots named after their objects. The HUD (bars, commander icon) follows
/// the unit through UnitWorldUIController, floating texts through a DisplayHUDText. Timed moves
/// and turns run as coroutines on Global.
/// </summary>
public class BattleObject {
	private const string HUD_PREFAB = "UI/BattleHUD.prefab";
	private const string HUDTEXT_PREFAB = "UI/BuildingHUDText.prefab";

	public GameObject instance;

	private string mId;
	private int mForce;
	private Dictionary<string, SpawnAnchor[]> mSlots = new Dictionary<string, SpawnAnchor[]>();
	private GameObject mHud;
	private DisplayHUDText mHudText;
	// A new move or turn bumps its counter, which ends the one still running.
	private int mMoveId;
	private int mTurnId;

	public BattleObject(string id) {
		mId = id;
	}

	private static GameObject Create(string path) {
		GameObject prefab = Global.Instance.AssetBundleMgr.LoadBundleBlocked<GameObject>(path);
		if (prefab == null) {
			throw new Exception("BattleObject: load faild:" + path);
		}
		return (GameObject)UnityEngine.Object.Instantiate(prefab);
	}

	/// <summary>
	/// The unit faces the direction its +z axis is turned to.
	/// </summary>
	private static Quaternion Facing(Vector3 dir) {
		return Quaternion.FromToRotation(Vector3.forward, dir);
	}

	public void initBody(string path) {
		if (instance) {
			UnityEngine.Object.Destroy(instance);
		}
		instance = Create(path);
		instance.name = "BattleObject " + mId;
		mSlots.Clear();
		foreach (SpawnAnchor a in instance.GetComponentsInChildren<SpawnAnchor>()) {
			mSlots[a.name] = new SpawnAnchor[] { a };
		}
	}

	/// <summary>
	/// Mounts the part on the body's child named slot (or on the body) and makes its anchors the
	/// slot's anchors.
	/// </summary>
	public void addPart(string slot, string path) {
		Transform mount = Helper.FindChildRecursivelyByName(instance.transform, slot);
		Transform t = Create(path).transform;
		Vector3 scale = t.localScale;
		t.parent = mount ? mount : instance.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = scale;
		mSlots[slot] = t.GetComponentsInChildren<SpawnAnchor>();
	}

	private SpawnAnchor[] Anchors(string slot) {
		SpawnAnchor[] anchors;
		if (!mSlots.TryGetValue(slot, out anchors)) {
			throw new Exception("BattleObject " + mId + ": no slot " + slot);
		}
		return anchors;
	}

	/// <summary>
	/// elps is the time the move takes; 0 places the unit at once.
	/// </summary>
	public void setPosition(float x, float y, float z, float elps) {
		Vector3 to = new Vector3(x, y, z);
		mMoveId++;
		if (elps <= 0f) {
			instance.transform.position = to;
		} else {
			Global.Instance.StartCoroutine(Move(mMoveId, to, elps));
		}
	}

	/// <summary>
	/// Turns the unit to face (x, y) in the battle plane over elps seconds.
	/// </summary>
	public void setDirection(float x, float y, float elps) {
		Quaternion to = Facing(new Vector3(x, y, 0f));
		mTurnId++;
		if (elps <= 0f) {
			instance.transform.rotation = to;
		} else {
			Global.Instance.StartCoroutine(Turn(mTurnId, to, elps));
		}
	}

	private IEnumerator Move(int id, Vector3 to, float elps) {
		Transform t = instance.transform;
		Vector3 from = t.position;
		return Ease(t, elps, () => id == mMoveId, k => t.position = Vector3.Lerp(from, to, k));
	}

	private IEnumerator Turn(int id, Quaternion to, float elps) {
		Transform t = instance.transform;
		Quaternion from = t.rotation;
		return Ease(t, elps, () => id == mTurnId, k => t.rotation = Quaternion.Slerp(from, to, k));
	}

	// Calls step once a frame with k going from 0 to 1 over elps seconds, while t lives and current holds.
	private static IEnumerator Ease(Transform t, float elps, Func<bool> current, Action<float> step) {
		for (float k = 0f; k < 1f && t && current(); ) {
			k = Mathf.Min(1f, k + Time.deltaTime / elps);
			step(k);
			yield return null;
		}
	}

	/// <summary>
	/// Every anchor of the slot plays its effects and shoots at the target; speed is the shot's
	/// flight time (0 keeps the anchor's own).
	/// </summary>
	public void attack(string slot, GameObject target, float speed) {
		foreach (SpawnAnchor a in Anchors(slot)) {
			PlayAnchorEffects(a);
			a.shoot(target, speed);
		}
	}

	/// <summary>
	/// Shoots at the point (x, y) of the battle plane.
	/// </summary>
	public void attack(string slot, float x, float y, float speed) {
		Vector3 point = new Vector3(x, y, 0f);
		foreach (SpawnAnchor a in Anchors(slot)) {
			PlayAnchorEffects(a);
			a.shoot(point, speed);
		}
	}

	private static void PlayAnchorEffects(SpawnAnchor a) {
		// PlayEffect needs every effect set.
		if (Array.TrueForAll(a.effects, e => e)) {
			a.PlayEffect();
		}
	}

	public Vector3 getSpawnPosition(string slot) {
		SpawnAnchor[] a = Anchors(slot);
		return a.Length > 0 ? a[0].getSpawnPosition() : instance.transform.position;
	}

	public Vector3 getSpawnDirection(string slot) {
		SpawnAnchor[] a = Anchors(slot);
		return a.Length > 0 ? a[0].getSpawnDirection() : instance.transform.forward;
	}

	/// <summary>
	/// Puts the unit at a spawn point (for example another unit's hangar) facing dir.
	/// </summary>
	public void setSpawnInfo(Vector3 pos, Vector3 dir) {
		mMoveId++;
		mTurnId++;
		instance.transform.position = pos;
		instance.transform.rotation = Facing(dir);
	}

	/// <summary>
	/// The side the unit fights for; force 1 shows a green HP bar, the others a red one.
	/// </summary>
	public void setForce(int force) {
		mForce = force;
		if (mHud) {
			ApplyForce();
		}
	}

	private void ApplyForce() {
		UIWidget bar = mHud.transform.Find("HP").GetComponent<UIWidget>();
		if (bar) {
			bar.color = mForce == 1 ? new Color(0.3f, 1f, 0.3f) : new Color(1f, 0.3f, 0.3f);
		}
	}

	private GameObject Hud() {
		if (!mHud) {
			mHud = UnitWorldUIController.LastInstance.AddFollowUI(mId, instance, HUD_PREFAB, UnitWorldUIController.FollowPoint.Top);
			ApplyForce();
		}
		return mHud;
	}

	private UIProgressBar Bar(string name) {
		return Hud().transform.Find(name).GetComponent<UIProgressBar>();
	}

	/// <summary>
	/// A floating text over the unit that stays durtime seconds; type picks its colour.
	/// </summary>
	public void displayHud(string text, string type, double durtime) {
		if (!mHudText) {
			mHudText = instance.AddComponent<DisplayHUDText>();
			mHudText.HUDTextPrefab = Global.Instance.AssetBundleMgr.LoadBundleBlocked<GameObject>(HUDTEXT_PREFAB);
			mHudText.followObject = UnitWorldUIController.GetPoint(instance, UnitWorldUIController.FollowPoint.Top);
		}
		Color c = Color.white;
		switch (type) {
		case "damage":
			c = Color.red;
			break;
		case "critical":
			c = Color.yellow;
			break;
		case "heal":
			c = new Color(0.3f, 1f, 0.3f);
			break;
		}
		mHudText.AddText(text, c, (float)durtime);
	}

	/// <summary>
	/// Plays the effect prefab on the unit, moving with it, for time seconds.
	/// </summary>
	public void playEffect(string path, float time) {
		PlayEffectAt(path, time, instance.transform);
	}

	/// <summary>
	/// Plays the effect prefab where the unit is now, left there for time seconds.
	/// </summary>
	public void playEffectOnPosition(string path, float time) {
		PlayEffectAt(path, time, null);
	}

	private void PlayEffectAt(string path, float time, Transform parent) {
		GameObject effect = Create(path);
		Transform t = effect.transform;
		t.position = instance.transform.position;
		t.parent = parent;
		foreach (ParticleSystem ps in effect.GetComponentsInChildren<ParticleSystem>()) {
			ps.Play();
		}
		if (time > 0f) {
			UnityEngine.Object.Destroy(effect, time);
		}
	}

	public void setCommanderIcon(string gid) {
		Hud().transform.Find("Commander").GetComponent<UISprite>().spriteName = gid;
	}

	/// <summary>
	/// hp is the bar value, 0 to 1. The HUD has one bar, whatever ship id the value is for.
	/// </summary>
	public void setHP(float hp, int id) {
		Bar("HP").value = hp;
	}

	/// <summary>
	/// A broken-down shield hides its bar until the next setShield without breakdown.
	/// </summary>
	public void setShield(float hp, bool breakdown, int id) {
		UIProgressBar bar = Bar("Shield");
		bar.value = hp;
		NGUITools.SetActive(bar.gameObject, !breakdown);
	}

	public void destroyHud() {
		if (mHud) {
			UnityEngine.Object.Destroy(mHud);
		}
		if (mHudText) {
			UnityEngine.Object.Destroy(mHudText);
		}
	}

	/// <summary>
	/// Destroys the unit and its HUD follower after delay seconds.
	/// </summary>
	public void destroy(float delay) {
		UnitWorldUIController ui = UnitWorldUIController.LastInstance;
		GameObject follower = ui ? ui.GetFollowUI(mId, UnitWorldUIController.FollowPoint.Top) : null;
		if (follower) {
			UnityEngine.Object.Destroy(follower, delay);
		}
		if (instance) {
			UnityEngine.Object.Destroy(instance, delay);
		}
	}
}
