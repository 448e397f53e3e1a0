/*
 * Handles NGUI drag and drop for ship items. Starting a drag lifts the item out of grid or table
 * layout. Releasing it over a ShipDragDropSurface reports the source and target slot indices
 * instead of reparenting the item.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///基地舰船ui拖拽逻辑
/// </summary>
public class ShipDragDropItem : UIDragDropItem
{
    protected override void OnDragDropStart()
    {
        // The collider stays off during the drag, so the surface under the pointer receives the
        // drop instead of the item itself.
        if (mCollider != null) mCollider.enabled = false;

        mTouchID = UICamera.currentTouchID;

        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);

        Vector3 pos = mTrans.localPosition;
        pos.z = 0f;
        mTrans.localPosition = pos;

        TweenPosition tp = GetComponent<TweenPosition>();
        if (tp != null) tp.enabled = false;

        SpringPosition sp = GetComponent<SpringPosition>();
        if (sp != null) sp.enabled = false;

        NGUITools.MarkParentAsChanged(gameObject);

        if (mTable != null) mTable.repositionNow = true;
        if (mGrid != null) mGrid.repositionNow = true;

        //目前生产设施也使用本脚本,需要这行
        gameObject.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);

        NGUITools.BringForward(gameObject);
    }

    protected override void OnDragDropRelease(GameObject surface)//直接拖动到地方,可能是其他目标单位
    {
        mTouchID = int.MinValue;
        if (mCollider != null) mCollider.enabled = true;

        // The item always snaps back to its slot's origin, and the DockForm.MoveShip handler does
        // the move. DragIndex comes from the surface above the item, and DropIndex from the
        // surface under the pointer.
        ShipDragDropSurface dropSurface = surface ? NGUITools.FindInParents<ShipDragDropSurface>(surface) : null;
        if (dropSurface != null)
        {
            var dragIndex = NGUITools.FindInParents<ShipDragDropSurface>(gameObject).index;
            var dropIndex = dropSurface.index;

            mTrans.localPosition = Vector3.zero;

            var _dict = new Dictionary<object, object>();
            _dict["DragIndex"] = dragIndex;
            _dict["DropIndex"] = dropIndex;
            EventManager.Fire("Event.DockForm.MoveShip", new object[] { _dict });           
            
        }
        else mTrans.localPosition = Vector3.zero;
    }
}
