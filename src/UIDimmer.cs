/*
 * Keeps one full-screen dimmer just above the topmost UI panel and steps it back as layers close.
 * Forward shows the object and finds the highest active panel that is not excluded. It then either
 * gives the dimmer its own UIPanel or keeps the sprite's depth, and pushes a DepthSetting.
 * Backward pops one entry and hides the dimmer once the stack is empty.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIDimmer : MonoBehaviour
{
	/// <summary>
	/// Saved state for each Forward call: the depth to go back to and whether the dimmer then had
	/// its own panel.
	/// </summary>
	struct DepthSetting
	{
		public int Depth;
		public bool Panel;

		public DepthSetting(int depth, bool panel)
		{
			Depth = depth;
			Panel = panel;
		}
	}

	public static UIDimmer instance;
	public UIWidget DimmerSprite;
	public UIPanel[] ExcludePanels;
	public ArrayList UsedExcludePanels;

	private UIPanel mPanel;
	private Stack<DepthSetting> mActiveStack = new Stack<DepthSetting>();

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		if (instance != null)
		{
			throw new Exception("UIDimmer can only have one, this is singleton.");
		}
		instance = this;
		// Copied into an ArrayList so addExcludePanel can grow the list without changing the
		// inspector array.
		UsedExcludePanels = new ArrayList(ExcludePanels);
		DimmerSprite.enabled = true;
		UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		DimmerSprite.SetAnchor(uiRoot.gameObject, -100, -100, 100, 100);
		gameObject.SetActive(false);
	}

	public IEnumerator BringForwardSelfNextFrame(GameObject gameObject)
	{
		yield return new WaitForEndOfFrame();
		NGUITools.BringForward(gameObject);
	}

	/// <summary>
	/// Fowards this instance.
	/// </summary>
	public void Forward()
	{
		gameObject.SetActive(true);

		UIPanel parentPanel = UIPanel.Find(gameObject.transform.parent, false, gameObject.layer);

		UIPanel maxPanel = null;
		UIPanel[] uiPanels = NGUITools.FindActive<UIPanel>();
		// Reversed after sorting, so the loop meets panels from the end of CompareFunc order and
		// takes the first one that is not excluded.
		Array.Sort<UIPanel>(uiPanels, UIPanel.CompareFunc);
		Array.Reverse(uiPanels);
		foreach (UIPanel uiPanel in uiPanels)
		{
			bool isExcludePanel = false;
			foreach (UIPanel excludePanel in UsedExcludePanels)
			{
				if (uiPanel.GetInstanceID() == excludePanel.GetInstanceID())
				{
					isExcludePanel = true;
					break;
				}
			}
			if (!isExcludePanel)
			{
				maxPanel = uiPanel;
				break;
			}
		}

		// A separate panel is added only when the top panel differs from the parent panel and is
		// at least as deep; otherwise the sprite keeps rendering inside its parent panel.
		if (maxPanel && parentPanel && maxPanel.GetInstanceID() != parentPanel.GetInstanceID() && maxPanel.depth >= parentPanel.depth)
		{
			mPanel = NGUITools.AddMissingComponent<UIPanel>(gameObject);
			gameObject.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
			FormManager.Ins().StartCoroutine(BringForwardSelfNextFrame(gameObject));
			mActiveStack.Push(new DepthSetting(maxPanel.depth, mPanel != null));
		}
		else
		{
			if (mPanel != null)
			{
				Destroy(mPanel);
				mPanel = null;
			}
			// mPanel is always null at this point, so this entry records Panel as false.
			mActiveStack.Push(new DepthSetting(DimmerSprite.depth, mPanel != null));
			gameObject.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
			FormManager.Ins().StartCoroutine(BringForwardSelfNextFrame(gameObject));
		}
	}

	/// <summary>
	/// Backward.
	/// </summary>
	public void Backward()
	{
		if (mActiveStack.Count < 1)
		{
			Debug.LogWarning("try UIDimmer.Backward to a negative layer!!!");
			return;
		}

		// Depth is restored from the entry just popped, not from the one left on top.
		DepthSetting depthSetting = mActiveStack.Pop();
		if (mActiveStack.Count == 0)
		{
			gameObject.SetActive(false);

			if (mPanel != null)
			{
				Destroy(mPanel);
				mPanel = null;
			}
		}
		else
		{
			if (depthSetting.Panel)
			{
				mPanel = NGUITools.AddMissingComponent<UIPanel>(gameObject);
				gameObject.SetActive(false);
				gameObject.SetActive(true);
				// Shifts depths by the difference so the panel lands on the saved depth; for
				// example, a saved depth of 10 with the panel at 4 adjusts everything by +6.
				NGUITools.AdjustDepth(gameObject, depthSetting.Depth - mPanel.depth);

			}
			else
			{
				if (mPanel != null)
				{
					Destroy(mPanel);
					mPanel = null;
				}
				NGUITools.AdjustDepth(DimmerSprite.gameObject, depthSetting.Depth - DimmerSprite.depth);
			}
		}
	}

	/// <summary>
	/// Adds a UIPanel to the exclude list.
	/// </summary>
	public void addExcludePanel(UIPanel p)
	{
		UsedExcludePanels.Add(p);
	}
}
