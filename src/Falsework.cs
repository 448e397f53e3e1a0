/*
 * Shows and hides one of three scaffolding models, small, medium and big (types 1, 2 and 3),
 * around a building. Awake registers the instance as LastInstance and caches each model's child
 * named "Top". Show uses that cached top and the building's Top point to set the scaffolding
 * height, moves the model under the building and activates it. Hide deactivates the model for a
 * given type, and other type values do nothing in either method.
 */
using UnityEngine;

public class Falsework : MonoBehaviour {

    const string TOP = "Top";

    public GameObject small_falsework;
    public GameObject medium_falsework;
    public GameObject big_falsework;

    private Transform small_falsework_top;
    private Transform medium_falsework_top;
    private Transform big_falsework_top;

    private static Falsework mInst;
    public static Falsework LastInstance
    {
        get
        {
            return mInst;
        }
    }

    void Awake()
    {
        mInst = this;
        // A model left unassigned keeps a null top, and Show then skips that type. An assigned
        // model without a "Top" child makes Awake throw.
        if (small_falsework)
        {
            small_falsework_top = small_falsework.transform.FindChild(TOP).transform;
        }
        if (medium_falsework)
        {
            medium_falsework_top = medium_falsework.transform.FindChild(TOP).transform;
        }
        if (big_falsework)
        {
            big_falsework_top = big_falsework.transform.FindChild(TOP).transform;
        }
    }

    public void Show(int type,Transform building)
    {
        Transform point = UnitWorldUIController.GetPoint(building.gameObject, UnitWorldUIController.FollowPoint.Top);
        // A building without a Top point gets no scaffolding.
        if (point == null) return;


        GameObject falsework = null;
        Transform falsework_top = null;
        switch (type) 
        {
            case 1:
                falsework = small_falsework;
                falsework_top = small_falsework_top;
            break;
            case 2:
                falsework = medium_falsework;
                falsework_top = medium_falsework_top;
            break;
            case 3:
                falsework = big_falsework;
                falsework_top = big_falsework_top;
            break;
        }

        if (falsework && falsework_top)
        {
            // Lowers the scaffolding so its top lines up with the building's Top point. The offset
            // is clamped to the range -5..0. For example, a point at 3 with the top 10 above the
            // scaffolding's base gives -7, which is clamped to -5. A point above the top gives 0.
            float y = point.transform.position.y - (falsework_top.position.y - falsework.transform.position.y);
            y = y > 0 ? 0 : y;
            y = y < -5 ? -5 : y;
            // The x and z coordinates follow the building; only the height comes from the clamped
            // offset.
            falsework.transform.position = new Vector3(building.position.x, y, building.position.z);
			falsework.SetActive(true);
        }
    }

    public void Hide(int type)
    {
        switch (type)
        {
            case 1:
                small_falsework.SetActive(false);
                break;
            case 2:
                medium_falsework.SetActive(false);
                break;
            case 3:
                big_falsework.SetActive(false);
                break;
        }
    }
}
