// Stand-in for NGUI 3.7 (UIPanel, UIRoot, UIScrollView, UIDragScrollView, UICenterOnChild, SpringPanel).
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected float mAlpha = 1f;
	// Clip region: centre (x, y) and size (z, w) in the panel's space; a zero size clips to the screen.
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	// Corners of the visible area: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] worldCorners
	{
		get
		{
			Transform t = transform;
			if (baseClipRegion.z > 0f && baseClipRegion.w > 0f)
			{
				float x0 = clipOffset.x + baseClipRegion.x - 0.5f * baseClipRegion.z, x1 = x0 + baseClipRegion.z;
				float y0 = clipOffset.y + baseClipRegion.y - 0.5f * baseClipRegion.w, y1 = y0 + baseClipRegion.w;
				return new Vector3[] { t.TransformPoint(new Vector3(x0, y0)), t.TransformPoint(new Vector3(x0, y1)),
					t.TransformPoint(new Vector3(x1, y1)), t.TransformPoint(new Vector3(x1, y0)) };
			}
			Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
			if (cam != null)
			{
				float d = Vector3.Dot(t.position - cam.transform.position, cam.transform.forward);
				return new Vector3[] { cam.ViewportToWorldPoint(new Vector3(0f, 0f, d)), cam.ViewportToWorldPoint(new Vector3(0f, 1f, d)),
					cam.ViewportToWorldPoint(new Vector3(1f, 1f, d)), cam.ViewportToWorldPoint(new Vector3(1f, 0f, d)) };
			}
			float w = Screen.width * 0.5f, h = Screen.height * 0.5f;
			return new Vector3[] { t.TransformPoint(new Vector3(-w, -h)), t.TransformPoint(new Vector3(-w, h)),
				t.TransformPoint(new Vector3(w, h)), t.TransformPoint(new Vector3(w, -h)) };
		}
	}

	public static int CompareFunc(UIPanel a, UIPanel b)
	{
		if (a == b || a == null || b == null) return 0;
		if (a.mDepth != b.mDepth) return a.mDepth < b.mDepth ? -1 : 1;
		return a.GetInstanceID() < b.GetInstanceID() ? -1 : 1;
	}

	// The panel on the object or its parents (a missing one is never added here).
	public static UIPanel Find(Transform trans, bool createIfMissing, int layer)
	{
		return NGUITools.FindInParents<UIPanel>(trans);
	}
}

public class UIRoot : MonoBehaviour { }

public class UIScrollView : MonoBehaviour
{
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
}

public class UIDragScrollView : MonoBehaviour { }

// Moves a panel towards a target; the clip offset follows so the content appears to scroll.
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.AddMissingComponent<SpringPanel>(go);
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		if ((after - target).sqrMagnitude < 0.01f) { after = target; enabled = false; }
		t.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset -= (Vector2)(after - before);
		if (!enabled && onFinished != null) onFinished();
	}
}

// Springs the scroll view so that the child nearest the panel's centre sits at the centre, then calls onFinished.
public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;

	void Start() { Recenter(); }

	public void Recenter()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null || sv.panel == null) return;
		Vector3[] corners = sv.panel.worldCorners;
		Vector3 center = (corners[2] + corners[0]) * 0.5f;
		Transform closest = null;
		float min = float.MaxValue;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < min) { min = d; closest = t; }
		}
		if (closest == null) return;
		Transform pt = sv.panel.transform;
		Vector3 offset = pt.InverseTransformPoint(closest.position) - pt.InverseTransformPoint(center);
		offset.z = 0f;
		SpringPanel.Begin(pt.gameObject, pt.localPosition - offset, 8f).onFinished = onFinished;
	}
}
