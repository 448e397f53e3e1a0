/*
 * Keeps one follower object per followed ID and follow point, each a child of this object whose
 * UIFollowTargetEx tracks a transform of the followed object through the game and UI cameras.
 * AddFollowUI creates or reuses a follower and instantiates a bundle-loaded prefab under it,
 * GetFollowUI looks one up, and UpdateFollowPoint retargets followers to a replacement object.
 * Awake must run first, since it creates both per-point dictionaries.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class UnitWorldUIController : MonoBehaviour
{
	public enum FollowPoint
	{
		Top,
		Center,
	}

	public Camera gameCamera = null;
	public Camera uiCamera = null;

	/// <summary>
	/// Each Awake overwrites this, so with several controllers it refers to whichever woke last.
	/// </summary>
	private static UnitWorldUIController mInst = null;
	private Dictionary<FollowPoint, Dictionary<string, GameObject>> mFollowContainers = new Dictionary<FollowPoint, Dictionary<string, GameObject>>();

	public static UnitWorldUIController LastInstance
	{
		get { return mInst; }
	}

	private void Awake()
	{
		mInst = this;
		mFollowContainers[FollowPoint.Top] = new Dictionary<string, GameObject>();
		mFollowContainers[FollowPoint.Center] = new Dictionary<string, GameObject>();
	}


	public static Transform GetPoint(GameObject go, FollowPoint type)
	{
		switch (type) {
		case FollowPoint.Top:
			{
				// Top uses a descendant named Text_Top when one exists; Center, and Top without
				// that child, fall back to the object's own transform.
				Transform result = Helper.FindChildRecursivelyByName(go.transform, "Text_Top");
                if (result)
                    return result;
                else
                    break;
			}
		}

		return go.transform;
	}


	public void UpdateFollowPoint(string followedObjectID, GameObject newFollowedObject)
	{
		GameObject topFollower;
		GameObject centerFollower;
		if (mFollowContainers[FollowPoint.Top].TryGetValue(followedObjectID, out topFollower))
		{
			UIFollowTarget uift = topFollower.GetComponent<UIFollowTarget>();
			uift.target = GetPoint(newFollowedObject, FollowPoint.Top);
		}

		if (mFollowContainers[FollowPoint.Center].TryGetValue(followedObjectID, out centerFollower))
		{
			UIFollowTarget uift = centerFollower.GetComponent<UIFollowTarget>();
			uift.target = GetPoint(newFollowedObject, FollowPoint.Center);
		}
	}


	public GameObject AddFollowUI(string followedObjectID, GameObject followedObject, string prefabName, FollowPoint type)
	{
		GameObject goUI;

		// An existing follower for the same ID and point is reused, so repeated calls stack
		// several prefab instances under one follower.
		if (!mFollowContainers[type].ContainsKey(followedObjectID))
		{
			goUI = NGUITools.AddChild(gameObject);

			UIFollowTargetEx uift = goUI.AddComponent<UIFollowTargetEx>();
			uift.name = followedObjectID + "_uifollower_" + type.ToString();

			uift.target = GetPoint(followedObject, type);
			uift.gameCamera = gameCamera;
			uift.uiCamera = uiCamera;
			uift.disableIfInvisible = true;

			mFollowContainers[type][followedObjectID] = goUI;
		}
		else
		{
			goUI = mFollowContainers[type][followedObjectID];
		}

		// Returning null here still leaves the follower created above registered.
		if (Global.Instance == null || Global.Instance.AssetBundleMgr == null)
		{
			Debug.LogWarning("Global.Instance is null, FormManager.AddForm: " + prefabName);
			return null;
		}

		GameObject prefab = Global.Instance.AssetBundleMgr.LoadBundleBlocked<GameObject>(prefabName);

		if (prefab == null)
			throw new System.Exception("FormManager.AddForm: load Form faild:" + prefabName);

		GameObject go = NGUITools.AddChild(goUI, prefab);
		goUI.GetComponent<UIFollowTargetEx>().UpdateVisible();
		return go;
	}


	public GameObject GetFollowUI(string followedObjectID, FollowPoint type)
	{
		if (mFollowContainers[type].ContainsKey(followedObjectID))
		{
			return mFollowContainers[type][followedObjectID];
		}

		return null;
	}
}
