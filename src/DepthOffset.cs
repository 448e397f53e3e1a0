using System;
using UnityEngine;

/// <summary>
/// Keeps this widget's depth at Parent's depth + Offset, so it draws over Parent. With
/// AlsoAdjustChild the child widgets move along, keeping their order (the lowest one is taken as
/// this object's depth when it has no widget of its own). Applied once after each OnEnable, or in
/// every Update, as UpdateWhen says.
/// </summary>
public class DepthOffset : MonoBehaviour {
	public UIRect Parent;
	public int Offset = 1;
	public bool AlsoAdjustChild;
	public UIRect.AnchorUpdate UpdateWhen = UIRect.AnchorUpdate.OnUpdate;

	private bool mPending;

	void OnEnable() {
		// Applied in the next Update, because the fields are usually set just after AddComponent.
		mPending = true;
	}

	void Update() {
		if ((!mPending && UpdateWhen != UIRect.AnchorUpdate.OnUpdate) || !Parent) {
			return;
		}
		mPending = false;

		int target = DepthOf(Parent) + Offset;
		int mine = int.MaxValue;
		UIWidget widget = GetComponent<UIWidget>();
		if (widget) {
			mine = widget.depth;
		} else if (AlsoAdjustChild) {
			foreach (UIWidget w in gameObject.GetComponentsInChildren<UIWidget>()) {
				mine = Math.Min(mine, w.depth);
			}
		}
		if (mine == int.MaxValue || mine == target) {
			return;
		}

		if (AlsoAdjustChild) {
			NGUITools.AdjustDepth(gameObject, target - mine);
		} else {
			widget.depth = target;
		}
	}

	private static int DepthOf(UIRect rect) {
		UIWidget w = rect as UIWidget;
		if (w) {
			return w.depth;
		}
		UIPanel p = rect as UIPanel;
		return p ? p.depth : 0;
	}
}
