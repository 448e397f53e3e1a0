/*
 * A single full-screen loading layer: a dimmer sprite anchored to the UI root that Forward shows
 * and raises, and Backward hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
public class UILoading : MonoBehaviour
{
    public static UILoading instance;
    public UIWidget DimmerSprite;	// assign a gray looking sprite, this will hide the screen
    private void Awake()
    {
        // A second instance throws in Awake, so only one may exist at a time; OnDestroy clears the
        // slot.
        if (instance != null)
            throw new Exception("UILoading can only have one, this is singleton.");
        instance = this;
        DimmerSprite.enabled = true;
		UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        DimmerSprite.SetAnchor(uiRoot.gameObject);
        gameObject.SetActive(false);
        // A relogin message box hides the loading layer so the box is not covered.
        EventManager.Subscribe("Event.OnShowReloginMessageBox", HideLoading, false);
    }

    void OnDestroy()
    {
        instance = null;
        EventManager.Unsubscribe("Event.OnShowReloginMessageBox", HideLoading);
    }

    void HideLoading(EventManager.ResponseData res)
    {
        Backward();
    }

	public IEnumerator BringForwardSelfNextFrame(GameObject gameObject)
	{
		yield return new WaitForEndOfFrame();
		NGUITools.BringForward(gameObject);
	}

    public void Forward()
    {
        gameObject.SetActive(true);
        // The coroutine runs on FormManager's object, so it keeps going even if this object is
        // deactivated before the frame ends, then raises the layer above widgets added in the same
        // frame.
        FormManager.Ins().StartCoroutine(BringForwardSelfNextFrame(gameObject));
    }

    public void Backward()
    {
        gameObject.SetActive(false);
    }
}
