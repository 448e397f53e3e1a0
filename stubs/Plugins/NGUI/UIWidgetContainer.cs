// Stand-in for NGUI 3.7 (UIButton, UIProgressBar, UISlider, UIInput, UIPopupList, UIWidgetContainer, UIGrid, UITable): controls keep values.
using System.Collections.Generic;
using UnityEngine;

// Enabled while its collider is (or, without one, while the component is). Nothing is drawn, so the
// colours are only kept.
public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);

	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			else enabled = value;
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected float mValue = 1f;

	// Kept within 0..1; a change runs onChange with `current` set to this bar.
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UIProgressBar old = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = old;
		}
	}
}

public class UISlider : UIProgressBar { }

public class UIInput : MonoBehaviour
{
	[SerializeField] protected string mValue = "";
	public string value { get { return mValue; } set { mValue = value ?? ""; } }
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected string mSelectedItem;

	// Selecting runs onChange with `current` set to this list.
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			mSelectedItem = value;
			if (value == null || current == this) return;
			UIPopupList old = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = old;
		}
	}
}

// NGUI's base of UIGrid and UITable: lays the children out at start, and again on the update after repositionNow.
public abstract class UIWidgetContainer : MonoBehaviour
{
	protected bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); enabled = false; }
	protected virtual void Update() { if (mReposition) Reposition(); enabled = false; }

	public abstract void Reposition();
}

// Lays the children out in cells, in one row.
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeInHierarchy) list.Add(t);
		return list;
	}

	public override void Reposition()
	{
		mReposition = false;
		int x = 0;
		foreach (Transform t in GetChildList())
			t.localPosition = new Vector3(cellWidth * x++, 0f, t.localPosition.z);
	}
}

// Stacks the active children top to bottom by their widgets' heights.
public class UITable : UIWidgetContainer
{
	public override void Reposition()
	{
		mReposition = false;
		float y = 0f;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeInHierarchy) continue;
			UIWidget w = t.GetComponent<UIWidget>();
			t.localPosition = new Vector3(0f, y, t.localPosition.z);
			y -= w != null ? w.height : 0f;
		}
	}
}
