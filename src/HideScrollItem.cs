/*
 * On each physics step, activates grid children whose collider lies near the parent panel's
 * visible area and deactivates the rest, comparing world-space centers.
 */
using UnityEngine;
using System.Collections.Generic;

public class HideScrollItem : MonoBehaviour
{
	private UIPanel panel;
	private UIGrid grid;

	void Start ()
    {
		grid = GetComponent< UIGrid>();
		panel = transform.parent.GetComponent<UIPanel>();
	}

	void FixedUpdate ()
    {
		List<Transform> children = grid.GetChildList();

        Vector3[] panelcorners = this.panel.worldCorners;
        // Corners 0 and 2 are opposite corners, so their midpoint is the view center and their
        // difference is its full size.
        Vector3 viewcenter = (panelcorners[2] + panelcorners[0]) * 0.5f;
        Vector3 viewheightwidth = panelcorners[2] - panelcorners[0];
        Vector2 viewpoint = new Vector2(viewcenter.x, viewcenter.y);

		float halfworldwidth = Mathf.Abs(viewheightwidth.x) * 0.5f;
		float halfworldheight = Mathf.Abs(viewheightwidth.y) * 0.5f;
		foreach(Transform child in children)
		{
			BoxCollider bc= child.GetComponent<BoxCollider>();
			// Children without a BoxCollider keep their current state.
			if(bc)
			{
				Vector3 pos = child.position;
                Vector2 myPoint = new Vector2(pos.x, pos.y);
				
				float width = bc.size.x * child.lossyScale.x;
				float height = bc.size.y * child.lossyScale.y;

                // A child stays active while its center is within half the view plus its full
                // scaled collider size. Example: with a view 4 wide and an item 1 wide, items up
                // to 3 units from the center horizontally stay active.
                if ((Mathf.Abs(viewpoint.x - myPoint.x) <= (halfworldwidth + width)) && 
					(Mathf.Abs(viewpoint.y - myPoint.y) <= (halfworldheight + height)))
				{
					child.gameObject.SetActive(true);
				}else{
					child.gameObject.SetActive(false);
				}
			}
		}
	}
}
