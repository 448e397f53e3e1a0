/*
 * Drives a camera rig from NGUI input: the root yaws and pans, its first child pitches, and a
 * camera below that is raised along local y to set Far. Far and FOV give mViewHeight, which scales
 * pan distance so drags follow the visible area.
 */
using UnityEngine;

public class GameCamera:MonoBehaviour
{
	public static GameCamera lastInst;

	public float MinPitch = -360;
	public float MaxPitch = 360;
	public float MinFar = 0f;
	public float MaxFar = 1000f;
	public Rect MoveRange;

	public Vector3 StartPosition = new Vector3(80, 0, -16);
	public float StartYaw = -180;
	float mHoldedYaw;
	bool isDisableControl;

	float mFOV;
	float mTanFOV;
	float mViewHeight;

	float mPitch;
	float mYaw;

	Transform mPitchNode;
	Camera mCamera;
	
	string debugInfo = string.Empty;
	void OnTestHover(GameObject go, bool isOver)
	{
		if (isOver)
		{
			debugInfo = go.name ;
		}
	}

	public float Pitch
	{
		get
		{
			return mPitch;
		}
		set
		{
			mPitch = value;
			if (mPitch > MaxPitch)
				mPitch = MaxPitch;
			else if (mPitch < MinPitch)
				mPitch = MinPitch;

			mPitchNode.transform.localRotation = Quaternion.AngleAxis(mPitch, Vector3.right);
		}
	}
	public float Yaw
	{
		get
		{
			return mYaw;
		}
		set
		{
			mYaw = value;
			transform.localRotation = Quaternion.AngleAxis(mYaw, Vector3.up);
		}
	}
	public float Far
	{
		get
		{
			return mCamera.transform.localPosition.y;
		}
		set
		{
			Vector3 pos = mCamera.transform.localPosition;
			pos.y = value;

			if (pos.y > MaxFar)
				pos.y = MaxFar;
			else if (pos.y < MinFar)
				pos.y = MinFar;

			mCamera.transform.localPosition = pos;

			// This is the height of the visible band at distance Far, 2·Far·tan(FOV/2); at FOV 15
			// and Far 350 that is about 92.
			mViewHeight = Far * mTanFOV * 2f;
		}
	}

	void OnEnable()
	{
		lastInst = this;
		UICamera.onPress += OnGlobalPress;
		UICamera.onScroll += OnGlobalScroll;
	}

	void OnDisable()
	{
		lastInst = null;
		UICamera.onPress -= OnGlobalPress;
		UICamera.onScroll -= OnGlobalScroll;
	}

	void AddViewHeight(float height)
	{
		// Gives the Far that grows the view height by height: the new Far is Far + height /
		// (2·tan(FOV/2)).
		float viewWidth = Far * mTanFOV;
		Far = (viewWidth + height/2) * (1 / mTanFOV);
	}

	public void SetFOV(float fov)
	{
		mFOV = fov;
		mCamera.fieldOfView = mFOV;
		mTanFOV = Mathf.Tan(Mathf.Deg2Rad * mFOV / 2f);
		mViewHeight = Far * mTanFOV * 2f;
	}
	void Awake()
	{
		// The pitch node must be the first child and must contain the camera before the Pitch and
		// Far setters run.
		mPitchNode = transform.GetChild(0);
		mCamera = mPitchNode.GetComponentInChildren<Camera>();

		Pitch = -45;
		// mTanFOV is still zero here, so the view height stays 0 until SetFOV(15) recomputes it.
		Far = 350;
		Yaw = StartYaw;
		SetFOV(15);

		transform.position = StartPosition;
	}

	public void setActiveControl(bool b)
	{
		isDisableControl = !b;
	}

	void OnGlobalPress(GameObject obj, bool isDown)
	{
		if (!isDown)
		{
			DetectNGUIInputForCamera.TouchRemoved(UICamera.currentTouchID);
		}
		mHoldedYaw = 0;
	}

	void OnGlobalScroll(GameObject obj, float delta)
	{
		if(isDisableControl)
		{
			return;
		}
		// A scroll delta of 0.1 multiplies Far by 0.8, moving closer; the setter clamps the result
		// to MinFar..MaxFar.
		Far *= (1 - delta * 2f);
	}

	public void OnMapDrag()
	{
		if(isDisableControl)
		{
			return;
		}
		int touchState = DetectNGUIInputForCamera.TouchChanged(UICamera.currentTouchID);

		if (touchState == 1)
		{
			if (Input.GetKey(KeyCode.LeftShift))
			{
				Yaw += DetectNGUIInputForCamera.turnAngleDelta * 0.7f;
			}
			else if (Input.GetKey(KeyCode.LeftAlt))
			{
				Far *= (1 - DetectNGUIInputForCamera.pinchPercentDelta * 2);
			}
			else
			{
				// Moves in the root's local frame by the drag fraction times the view height, then
				// clamps world x to MoveRange's x span and world z to its y span.
				transform.Translate(new Vector3(-mViewHeight * DetectNGUIInputForCamera.movePercentDelta.x, 0, -mViewHeight * DetectNGUIInputForCamera.movePercentDelta.y));

				Vector3 pos = transform.position;
				if (pos.x < MoveRange.xMin)
					pos.x = MoveRange.xMin;
				else if (pos.x > MoveRange.xMax)
					pos.x = MoveRange.xMax;

				if (pos.z < MoveRange.yMin)
					pos.z = MoveRange.yMin;
				else if (pos.z > MoveRange.yMax)
					pos.z = MoveRange.yMax;

				transform.position = pos;
			}
		}
		else
		{
			Far *= (1 - DetectNGUIInputForCamera.pinchPercentDelta * 2);
			mHoldedYaw += DetectNGUIInputForCamera.turnAngleDelta;
			// Twist must build past 40 degrees before rotating; after that mHoldedYaw is pinned
			// huge, so rotation continues until the next press resets it.
			if (Mathf.Abs(mHoldedYaw) > 40f)
			{
				mHoldedYaw = 9999999f;
				Yaw += DetectNGUIInputForCamera.turnAngleDelta;
			}
		}
	}
}
