// Stand-in for the HUDText add-on's UIFollowTarget: keeps a UI object over a world object's projected position.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;
	public bool disableIfInvisible = true;

	protected Transform mTrans;
	protected bool mIsVisible = false;

	protected virtual void Awake() { mTrans = transform; }

	protected virtual void Start()
	{
		if (target)
		{
			if (gameCamera == null) gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
			if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			SetVisible(false);
		}
		else
		{
			Debug.LogError("Expected to have 'target' set to a valid transform", this);
			enabled = false;
		}
	}

	protected void SetVisible(bool val)
	{
		mIsVisible = val;
		for (int i = 0; i < mTrans.childCount; i++) NGUITools.SetActive(mTrans.GetChild(i).gameObject, val);
	}

	protected virtual void Update()
	{
		if (!target || gameCamera == null || uiCamera == null) return;
		Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
		bool isVisible = (gameCamera.orthographic || pos.z > 0f) &&
			(!disableIfInvisible || (pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f));
		if (mIsVisible != isVisible) SetVisible(isVisible);
		if (!isVisible) return;
		mTrans.position = uiCamera.ViewportToWorldPoint(pos);
		pos = mTrans.localPosition;
		pos.x = Mathf.FloorToInt(pos.x);
		pos.y = Mathf.FloorToInt(pos.y);
		pos.z = 0f;
		mTrans.localPosition = pos;
	}
}
