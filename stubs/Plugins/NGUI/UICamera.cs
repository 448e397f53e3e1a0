// Stand-in for NGUI 3.7 (UICamera): turns mouse and touch input into OnPress/OnClick/OnDrag... messages on the hit collider.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Controller }

	public class MouseOrTouch
	{
		public Vector2 pos, delta, totalDelta;
		public Camera pressedCam;
		public GameObject last, current, pressed, dragged;
		public bool touchBegan = true, dragStarted, clickable;
	}

	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);

	// Enabled event cameras, highest camera depth first; the first one processes the input.
	public static List<UICamera> list = new List<UICamera>();
	public static ControlScheme currentScheme = ControlScheme.Mouse;
	public static GameObject fallThrough;
	public static BoolDelegate onPress;
	public static FloatDelegate onScroll;
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch;
	public static Camera currentCamera;
	public static Vector3 lastWorldPosition;
	public static GameObject hoveredObject;

	// Drag and click thresholds in pixels.
	const float mouseDragThreshold = 4f, mouseClickThreshold = 10f, touchDragThreshold = 40f, touchClickThreshold = 40f;

	static GameObject mSelected, mHover;
	static readonly MouseOrTouch[] mMouse = { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };
	static readonly Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	// Changing the selection sends OnSelect(false) to the old object and OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			Notify(old, "OnSelect", false);
			Notify(value, "OnSelect", true);
		}
	}

	// -1, -2, -3: the mouse buttons; 0 and up: touches.
	public static MouseOrTouch GetTouch(int id)
	{
		if (id < 0) return mMouse[Mathf.Min(-id - 1, 2)];
		MouseOrTouch t;
		// An id with no entry gives a new entry that is not stored here, while NGUI stores the new
		// entry under that id.
		return mTouches.TryGetValue(id, out t) ? t : new MouseOrTouch();
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	void OnEnable()
	{
		list.Add(this);
		list.Sort((a, b) => (b.cachedCamera ? b.cachedCamera.depth : 0f).CompareTo(a.cachedCamera ? a.cachedCamera.depth : 0f));
	}

	void OnDisable() { list.Remove(this); }

	void Update()
	{
		if (list.Count == 0 || list[0] != this) return;
		// Only touch, mouse and scroll input is handled here. NGUI also turns keyboard and
		// controller input into OnKey and submit/cancel events on the selected object.
		ProcessTouches();
		if (Input.touchCount == 0) ProcessMouse();
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll != 0f)
		{
			if (onScroll != null) onScroll(hoveredObject, scroll);
			Notify(hoveredObject, "OnScroll", scroll);
		}
	}

	// Sets hoveredObject to the nearest collider under the screen point, trying the event cameras in order; else fallThrough.
	static bool Raycast(Vector3 pos)
	{
		foreach (UICamera uc in list)
		{
			Camera cam = uc.cachedCamera;
			if (cam == null) continue;
			Vector3 vp = cam.ScreenToViewportPoint(pos);
			if (vp.x < 0f || vp.x > 1f || vp.y < 0f || vp.y > 1f) continue;
			RaycastHit hit;
			// The nearest collider hit is taken here. NGUI can also sort UI hits by widget depth
			// and can raycast 2D colliders.
			if (Physics.Raycast(cam.ScreenPointToRay(pos), out hit, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask))
			{
				currentCamera = cam;
				lastWorldPosition = hit.point;
				hoveredObject = hit.collider.gameObject;
				return true;
			}
		}
		currentCamera = list.Count > 0 ? list[0].cachedCamera : null;
		hoveredObject = fallThrough;
		return false;
	}

	void ProcessMouse()
	{
		Vector2 pos = Input.mousePosition;
		MouseOrTouch m0 = mMouse[0];
		Vector2 delta = pos - m0.pos;
		bool isPressed = false, justPressed = false;
		for (int i = 0; i < 3; i++)
		{
			mMouse[i].pos = pos;
			mMouse[i].delta = delta;
			if (Input.GetMouseButtonDown(i)) justPressed = isPressed = true;
			else if (Input.GetMouseButton(i)) isPressed = true;
		}
		Raycast(pos);
		foreach (MouseOrTouch m in mMouse) m.current = hoveredObject;
		bool highlightChanged = m0.last != m0.current;
		if ((justPressed || !isPressed) && mHover != null && highlightChanged) { Notify(mHover, "OnHover", false); mHover = null; }
		for (int i = 0; i < 3; i++)
		{
			bool pressed = Input.GetMouseButtonDown(i), unpressed = Input.GetMouseButtonUp(i);
			currentTouch = mMouse[i];
			currentTouchID = -1 - i;
			if (pressed) currentTouch.pressedCam = currentCamera;
			else if (currentTouch.pressed != null) currentCamera = currentTouch.pressedCam;
			ProcessTouch(pressed, unpressed, mouseDragThreshold, mouseClickThreshold);
		}
		if (!isPressed && highlightChanged) { mHover = m0.current; Notify(mHover, "OnHover", true); }
		currentTouch = null;
		currentTouchID = -1;
		foreach (MouseOrTouch m in mMouse) m.last = m0.current;
	}

	// A touch presses in the first frame its finger is seen and releases on Ended/Canceled or when it disappears.
	void ProcessTouches()
	{
		var seen = new HashSet<int>();
		foreach (Touch touch in Input.touches)
		{
			int id = touch.fingerId;
			seen.Add(id);
			bool unpressed = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			MouseOrTouch t;
			if (!mTouches.TryGetValue(id, out t))
			{
				if (unpressed) continue;
				mTouches[id] = t = new MouseOrTouch();
			}
			currentTouchID = id;
			currentTouch = t;
			bool pressed = t.touchBegan;
			t.touchBegan = false;
			t.delta = pressed ? Vector2.zero : touch.position - t.pos;
			t.pos = touch.position;
			Raycast(t.pos);
			t.last = t.current;
			t.current = hoveredObject;
			if (pressed) t.pressedCam = currentCamera;
			else if (t.pressed != null) currentCamera = t.pressedCam;
			ProcessTouch(pressed, unpressed, touchDragThreshold, touchClickThreshold);
			if (unpressed) mTouches.Remove(id);
		}
		foreach (int id in new List<int>(mTouches.Keys))
		{
			if (seen.Contains(id)) continue;
			currentTouchID = id;
			currentTouch = mTouches[id];
			currentTouch.delta = Vector2.zero;
			ProcessTouch(false, true, touchDragThreshold, touchClickThreshold);
			mTouches.Remove(id);
		}
		currentTouch = null;
	}

	static void ProcessTouch(bool pressed, bool unpressed, float drag, float click)
	{
		MouseOrTouch t = currentTouch;
		if (pressed)
		{
			t.pressed = t.dragged = t.current;
			t.totalDelta = Vector2.zero;
			t.dragStarted = false;
			t.clickable = true;
			if (t.pressed != null)
			{
				if (onPress != null) onPress(t.pressed, true);
				Notify(t.pressed, "OnPress", true);
			}
			selectedObject = t.pressed;
		}
		else if (t.pressed != null && t.delta.sqrMagnitude != 0f)
		{
			t.totalDelta += t.delta;
			float mag = t.totalDelta.sqrMagnitude;
			if (!t.dragStarted && mag > drag * drag) { t.dragStarted = true; t.delta = t.totalDelta; }
			if (t.dragStarted)
			{
				Notify(t.dragged, "OnDrag", t.delta);
				if (mag > click * click) t.clickable = false;
			}
		}
		if (unpressed)
		{
			if (t.pressed != null)
			{
				if (onPress != null) onPress(t.pressed, false);
				Notify(t.pressed, "OnPress", false);
				// A release sends only OnClick here, while NGUI also sends OnDoubleClick for a
				// second quick click on the same object.
				if (t.clickable && t.pressed == t.current) Notify(t.pressed, "OnClick", null);
				else if (t.dragStarted && t.current != t.pressed) Notify(t.current, "OnDrop", t.dragged);
			}
			t.dragStarted = false;
			t.pressed = t.dragged = null;
		}
	}
}
