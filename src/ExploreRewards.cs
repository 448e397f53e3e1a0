/*
 * Exposes through a static property the DisplayHUDText on the most recently awoken object with
 * this script, or null if that object has none.
 */
using UnityEngine;

/// <summary>
/// 探索報酬獲得時に表示するやつ
/// </summary>
public class ExploreRewards : MonoBehaviour {

	//last instance
	static DisplayHUDText mInst = null;

	public static DisplayHUDText LastInstance{
		get{
			return mInst;
		}
	}
	
	void Awake () {
	
		mInst = gameObject.GetComponent< DisplayHUDText >();
	}
}
