// Stand-in for NGUI 3.7 (UIDragDropItem): press and drag to lift the item, release to drop it on what lies under the pointer.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	protected Transform mParent;
	protected Collider mCollider;
	protected UIRoot mRoot;
	protected UIGrid mGrid;
	protected UITable mTable;
	protected int mTouchID = int.MinValue;
	protected bool mPressed, mDragging;

	protected virtual void Awake()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isPressed) { mPressed = true; return; }
		mPressed = false;
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (!enabled) return;
		if (!mDragging)
		{
			if (!mPressed) return;
			mDragging = true;
			OnDragDropStart();
		}
		OnDragDropMove(delta);
	}

	// The game's item (ShipDragDropItem) overrides the start and the release.
	protected virtual void OnDragDropStart() { }

	// Screen pixels map one to one onto the item's local space.
	protected virtual void OnDragDropMove(Vector3 delta)
	{
		mTrans.localPosition += delta;
	}

	protected virtual void OnDragDropRelease(GameObject surface) { }
}
