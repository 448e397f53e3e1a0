using System.Collections;
using UnityEngine;

/// <summary>
/// Floating texts over followObject, as the HUDText add-on shows them: each AddText makes a copy
/// of HUDTextPrefab (its UILabel takes the text and colour) that stays, then rises and fades
/// away. Over a world object the texts live in a holder under the UI that follows the object
/// (UIFollowTarget); on a UI object without followObject they are children of this object.
/// </summary>
public class DisplayHUDText : MonoBehaviour {
	public GameObject HUDTextPrefab;
	public Transform followObject;

	private const float FADE_TIME = 1f;
	private const float RISE = 40f;

	private GameObject mRoot;

	/// <summary>
	/// Drops the current text holder; the next text builds one that follows followObject.
	/// </summary>
	public void Reload() {
		if (mRoot && mRoot != gameObject) {
			Destroy(mRoot);
		}
		mRoot = null;
	}

	/// <summary>
	/// stay is how long the text stays still before it spends FADE_TIME rising and fading.
	/// </summary>
	public void AddText(object text, Color c, float stay) {
		if (!mRoot) {
			mRoot = CreateRoot();
		}
		GameObject go = HUDTextPrefab ? NGUITools.AddChild(mRoot, HUDTextPrefab) : NGUITools.AddChild(mRoot);
		UILabel label = go.GetComponentInChildren<UILabel>();
		if (label == null) {
			label = go.AddComponent<UILabel>();
		}
		label.text = System.Convert.ToString(text);
		label.color = c;
		StartCoroutine(Float(go, label, stay));
	}

	private GameObject CreateRoot() {
		Transform target = followObject;
		if (!target && !NGUITools.FindInParents<UIRoot>(gameObject)) {
			target = transform;
		}
		if (!target) {
			return gameObject;
		}

		UnitWorldUIController ui = UnitWorldUIController.LastInstance;
		UIRoot uiRoot = Object.FindObjectOfType<UIRoot>();
		GameObject parent = ui ? ui.gameObject : uiRoot ? uiRoot.gameObject : gameObject;
		GameObject root = NGUITools.AddChild(parent);
		root.name = name + "_hudtext";
		UIFollowTarget follow = root.AddComponent<UIFollowTarget>();
		follow.target = target;
		if (ui) {
			follow.gameCamera = ui.gameCamera;
			follow.uiCamera = ui.uiCamera;
		}
		return root;
	}

	private IEnumerator Float(GameObject go, UILabel label, float stay) {
		yield return new WaitForSeconds(stay);
		Vector3 start = go ? go.transform.localPosition : Vector3.zero;
		for (float t = 0f; t < 1f && go; t += Time.deltaTime / FADE_TIME) {
			go.transform.localPosition = start + new Vector3(0f, RISE * t, 0f);
			label.alpha = 1f - t;
			yield return null;
		}
		if (go) {
			Destroy(go);
		}
	}

	void OnDestroy() {
		Reload();
	}
}
