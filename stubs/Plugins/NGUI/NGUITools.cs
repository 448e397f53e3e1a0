// Stand-in for NGUI 3.7 (NGUITools): helpers for activation, hierarchy, depth and cameras.
using System;
using UnityEngine;

public static class NGUITools
{
	// Activating an object whose children are all inactive activates them too (NGUI's Unity 3.5 compatibility).
	public static void SetActive(GameObject go, bool state)
	{
		if (!go) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (; trans != null; trans = trans.parent)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		return comp != null ? comp : go.AddComponent<T>();
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(go, parent);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		Attach(go, parent);
		return go;
	}

	static void Attach(GameObject go, GameObject parent)
	{
		if (go == null || parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// Detaches a GameObject at once, then destroys it at the end of the frame.
	public static void Destroy(UnityEngine.Object obj)
	{
		if (!obj) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	public static T[] FindActive<T>() where T : Component
	{
		return (T[])UnityEngine.Object.FindObjectsOfType(typeof(T));
	}

	// The first event camera, else the main camera, else any enabled camera whose culling mask holds the layer.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uc in UICamera.list)
		{
			Camera c = uc.cachedCamera;
			if (c && (c.cullingMask & mask) != 0) return c;
		}
		Camera cam = Camera.main;
		if (cam && (cam.cullingMask & mask) != 0) return cam;
		foreach (Camera c in FindActive<Camera>())
			if (c.enabled && (c.cullingMask & mask) != 0) return c;
		return null;
	}

	// Shifts the depth of every panel under a panel object, else of every widget under the object.
	// Returns 1 when panels moved, 2 when widgets moved, 0 otherwise (as NGUI).
	public static int AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null) return 0;
		if (go.GetComponent<UIPanel>() != null)
		{
			foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += adjustment;
			return 1;
		}
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
		return 2;
	}

	// Puts the object above everything else, then renumbers depths from zero.
	public static void BringForward(GameObject go)
	{
		int val = AdjustDepth(go, 1000);
		if (val == 1) NormalizePanelDepths();
		else if (val == 2) NormalizeWidgetDepths();
	}

	public static void NormalizeDepths()
	{
		NormalizeWidgetDepths();
		NormalizePanelDepths();
	}

	// Renumbers active widgets 0, 1, 2... in draw order (panel depth, then widget depth); equal depths stay equal.
	public static void NormalizeWidgetDepths()
	{
		UIWidget[] list = FindActive<UIWidget>();
		Array.Sort(list, UIWidget.FullCompareFunc);
		Normalize(list, w => w.depth, (w, d) => w.depth = d);
	}

	public static void NormalizePanelDepths()
	{
		UIPanel[] list = FindActive<UIPanel>();
		Array.Sort(list, UIPanel.CompareFunc);
		Normalize(list, p => p.depth, (p, d) => p.depth = d);
	}

	static void Normalize<T>(T[] list, Func<T, int> get, Action<T, int> set)
	{
		if (list.Length == 0) return;
		int start = 0, current = get(list[0]);
		foreach (T item in list)
		{
			if (get(item) == current) set(item, start);
			else { current = get(item); set(item, ++start); }
		}
	}

	// Nothing is drawn, so there is nothing to redraw.
	public static void MarkParentAsChanged(GameObject go) { }
}
