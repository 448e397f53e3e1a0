using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The flagship of explore space: a hull prefab with part prefabs on it. move() turns it to face
/// a point (in its parent's space) and flies it there; the side engines (EngineEffectAnchor)
/// fire while it turns and the back engine while it flies.
/// </summary>
public class ShipObject : MonoBehaviour {
	/// <summary>
	/// Seconds a turn takes.
	/// </summary>
	public float shipEffectTime = 0.3f;

	// Units per second.
	private const float SPEED = 100f;

	private GameObject mBody;
	private int mMoveId;

	private GameObject Attach(string path, Transform parent) {
		GameObject prefab = Global.Instance.AssetBundleMgr.LoadBundleBlocked<GameObject>(path);
		if (prefab == null) {
			throw new Exception("ShipObject: load faild:" + path);
		}
		GameObject go = (GameObject)Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		return go;
	}

	public void initBody(string path) {
		if (mBody) {
			Destroy(mBody);
		}
		mBody = Attach(path, transform);
	}

	public void addPart(string path) {
		Attach(path, mBody ? mBody.transform : transform);
	}

	public void move(Vector3 target) {
		Engines(0f);
		StartCoroutine(Moving(++mMoveId, target));
	}

	private IEnumerator Moving(int id, Vector3 target) {
		// A frame first, so engines of a ship built this frame have started (found their particles).
		yield return null;
		if (id != mMoveId) {
			yield break;
		}
		Vector3 dir = target - transform.localPosition;
		if (dir.magnitude <= 0f) {
			yield break;
		}

		Vector3 facing = transform.localRotation * Vector3.forward;
		if (Vector3.Angle(facing, dir) > 0.5f) {
			// Front-left and back-right engines turn it right (seen from above), the others left.
			if (Vector3.Cross(facing, dir).y >= 0f) {
				Engines(1f, EngineEffectAnchor.Slot.FL, EngineEffectAnchor.Slot.BR);
			} else {
				Engines(1f, EngineEffectAnchor.Slot.FR, EngineEffectAnchor.Slot.BL);
			}
			Quaternion from = transform.localRotation;
			Quaternion to = Quaternion.LookRotation(dir);
			for (float t = 0f; t < 1f; ) {
				t = shipEffectTime > 0f ? Mathf.Min(1f, t + Time.deltaTime / shipEffectTime) : 1f;
				transform.localRotation = Quaternion.Slerp(from, to, t);
				yield return null;
				if (id != mMoveId) {
					yield break;
				}
			}
		}

		Engines(1f, EngineEffectAnchor.Slot.B);
		Vector3 start = transform.localPosition;
		float time = dir.magnitude / SPEED;
		for (float t = 0f; t < 1f; ) {
			t = Mathf.Min(1f, t + Time.deltaTime / time);
			transform.localPosition = Vector3.Lerp(start, target, t);
			yield return null;
			if (id != mMoveId) {
				yield break;
			}
		}
		Engines(0f);
	}

	/// <summary>
	/// Plays the engines of the given slots at power and stops the others.
	/// </summary>
	private void Engines(float power, params EngineEffectAnchor.Slot[] slots) {
		foreach (EngineEffectAnchor e in GetComponentsInChildren<EngineEffectAnchor>()) {
			bool on = power > 0f && Array.IndexOf(slots, e.slot) >= 0;
			if (on) {
				e.Play();
			} else {
				e.Stop();
			}
			e.setDirection(on ? power : 0f);
		}
	}
}
