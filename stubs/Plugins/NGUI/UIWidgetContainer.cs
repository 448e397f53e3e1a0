// Stand-in for NGUI 3.7 (UIButton(Color), UIProgressBar, UISlider, UIInput, UIPopupList, UIGrid, UITable): controls keep values.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour { }

// Tints the target widget: default colour, hover, pressed or disabled.
public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	protected Color mDefaultColor;
	protected bool mInitDone;
	protected UIWidget mWidget;
	protected State mState = State.Normal;

	public Color defaultColor { get { Init(); return mDefaultColor; } set { Init(); mDefaultColor = value; SetState(mState); } }
	public State state { get { return mState; } set { SetState(value); } }
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = mWidget != null ? mWidget.color : Color.white;
	}

	public void SetState(State s)
	{
		Init();
		mState = s;
		if (mWidget != null)
			mWidget.color = s == State.Hover ? hover : s == State.Pressed ? pressed : s == State.Disabled ? disabledColor : mDefaultColor;
	}

	protected virtual void OnHover(bool isOver) { if (isEnabled) SetState(isOver ? State.Hover : State.Normal); }
	protected virtual void OnPress(bool isPressed) { if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal); }
}

// Enabled while its collider is (or, without one, while the component is).
public class UIButton : UIButtonColor
{
	public override bool isEnabled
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
			SetState(value ? State.Normal : State.Disabled);
		}
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	protected float mValue = 1f;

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
	public UILabel label;
	protected string mValue = "";
	public string value { get { return mValue; } set { mValue = value ?? ""; if (label != null) label.text = mValue; } }
}

public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	protected string mSelectedItem;

	// Selecting runs onChange (or, without callbacks, messages eventReceiver) with `current` set to this list.
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			mSelectedItem = value;
			if (value == null || current == this) return;
			UIPopupList old = current;
			current = this;
			if (onChange.Count > 0) EventDelegate.Execute(onChange);
			else if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
			current = old;
		}
	}
}

// Lays the children out in cells, row by row (Horizontal) or column by column (Vertical), maxPerLine to a line.
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool hideInactive = true;
	protected bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); enabled = false; }
	protected virtual void Update() { if (mReposition) Reposition(); enabled = false; }

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeInHierarchy) list.Add(t);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	public virtual void Reposition()
	{
		mReposition = false;
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

// Stacks the children top to bottom by their widgets' heights.
public class UITable : UIWidgetContainer
{
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	protected bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); enabled = false; }
	protected virtual void Update() { if (mReposition) Reposition(); enabled = false; }

	public virtual void Reposition()
	{
		mReposition = false;
		float y = 0f;
		foreach (Transform t in transform)
		{
			if (hideInactive && !t.gameObject.activeInHierarchy) continue;
			UIWidget w = t.GetComponent<UIWidget>();
			t.localPosition = new Vector3(padding.x, y - padding.y, t.localPosition.z);
			y -= (w != null ? w.height : 0f) + padding.y * 2f;
		}
	}
}
