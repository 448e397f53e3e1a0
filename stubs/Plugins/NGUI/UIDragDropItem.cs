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

	// Lifts the item out of its grid or table: its collider is disabled so that the drop sees what lies beneath.
	protected virtual void OnDragDropStart()
	{
		mTouchID = UICamera.currentTouchID;
		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);
		if (mCollider != null) mCollider.enabled = false;
		NGUITools.MarkParentAsChanged(gameObject);
		if (mGrid != null) mGrid.repositionNow = true;
		if (mTable != null) mTable.repositionNow = true;
		NGUITools.BringForward(gameObject);
	}

	// Screen pixels map one to one onto the item's local space.
	protected virtual void OnDragDropMove(Vector3 delta)
	{
		mTrans.localPosition += delta;
	}

	// Puts the item back where its grid or table lays it out.
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		mTouchID = int.MinValue;
		if (mCollider != null) mCollider.enabled = true;
		if (mGrid != null) mGrid.repositionNow = true;
		if (mTable != null) mTable.repositionNow = true;
	}
}
