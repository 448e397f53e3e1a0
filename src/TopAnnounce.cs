/*
 * Keeps the DisplayHUDText of the most recently awakened TopAnnounce in a static field, which
 * LastInstance returns.
 */
using UnityEngine;

/// <summary>
/// 跑马灯的包装类
/// </summary>

public class TopAnnounce : MonoBehaviour {

    private static DisplayHUDText mInst;

    public static DisplayHUDText LastInstance
    {
        get { return mInst; }
    }

	void Awake () 
    {
        mInst = gameObject.GetComponent<DisplayHUDText>();
	}

}
