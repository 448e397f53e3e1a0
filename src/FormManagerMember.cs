/*
 * Attaches to each form and carries out showing and closing for FormManager. Show activates the
 * form, raises the dimmer, plays the form's animation forward and queues a depth pass. Close plays
 * the animation in reverse or deactivates the form, and OnClosed then fires Event.UI.FormClose
 * with the object's name. LastShow and LastData hold the form to restore after this one closes,
 * and Awake gathers named member objects into the lookup used by getMember.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// base script for the form drop into the FormManager root element.
// must be attached for workflow. 
// can be expanded by call addMember(ref GameObject go), before that you have to add it into an array by editor.
public class FormManagerMember : MonoBehaviour
{
    /// <summary>
    /// Registered as the member "ButtonClose" and given UI focus when the form is shown.
    /// </summary>
    public GameObject closeButton;
    public bool showDimmer = false;

    /// <summary>
    /// Built in Awake from closeButton and Members, keyed by GameObject name; Dictionary.Add throws
    /// on a duplicate name.
    /// </summary>
    private Dictionary<string, GameObject> mapMembers = new Dictionary<string, GameObject>();
    public GameObject[] Members;

    private bool mIsVisible = false;
    public bool isVisible {
		get { return mIsVisible; }
	}

    /// <summary>
    /// getMember checks this flag, so a lookup before Awake throws instead of silently missing.
    /// </summary>
    private bool mIsAwaked = false;
    public GameObject LastShow { get; set; }
    public Dictionary<string, string> LastData { get; set; }
    /// <summary>
    /// Set by Close and cleared once OnClosed has fired, or by Show. OnClosed fires the close event
    /// only while this is set, so a Show during the reverse animation cancels that event.
    /// </summary>
    private bool isClosing = false;
    public bool IsClosing {
        get { return isClosing; }
    }
    /// <summary>
    /// Kept so OnShowed can finish the forward animation.
    /// </summary>
    private ActiveAnimation anim;
    
    protected virtual void Awake()
    {
        if (closeButton != null)
        {
            mapMembers.Add("ButtonClose", closeButton);
        }

        // Add all specified member into a list
		foreach(GameObject go in Members )
        {
            if (!go) {
                throw new System.Exception("error! cant left empty member! please adjust member list!");
            }
            mapMembers.Add(go.name, go);
        }
        
        mIsAwaked = true;
    }

    public void Close(bool isStopChain = false)
    {
        // A repeated Close is logged but still proceeds.
        if (isClosing)
        {
            Debug.LogError("isClosing");
        }
        isClosing = true;
        mIsVisible = false;

        // With isStopChain, walks the LastShow links back from this form and clears each one, so
        // OnFormClosed finds nothing to restore.
        if (isStopChain)
        {
            GameObject form = gameObject;
            while (form.GetComponent<FormManagerMember>().LastShow)
            {
                GameObject previous = form.GetComponent<FormManagerMember>().LastShow;
                form.GetComponent<FormManagerMember>().LastShow = null;
                form.GetComponent<FormManagerMember>().LastData = null;
                form = previous;
            }
        }

        if (showDimmer)
        {
            UIDimmer.instance.Backward();
        }

        // With an Animation, OnClosed runs when the reverse play finishes, and that play also
        // disables the object; without one, the form is hidden and OnClosed runs at once.
        if (GetComponent<Animation>())
        {
            ActiveAnimation closeAnim = ActiveAnimation.Play(animation, null, AnimationOrTween.Direction.Reverse,
                    AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse);
            closeAnim.eventReceiver = gameObject;
            closeAnim.callWhenFinished = "OnClosed";
        }
        else
        {
            NGUITools.SetActive(gameObject, false);
            OnClosed();
        }

        // Clears UI focus, which Show may have placed on closeButton.
        UICamera.selectedObject = null;
    }

    /// <summary>
    /// Hides the form immediately without touching isClosing, so no close event fires and no chain
    /// is restored.
    /// </summary>
    public void CloseAlways()
    {
        mIsVisible = false;
        NGUITools.SetActive(gameObject, false);
        if (showDimmer)
        {
            UIDimmer.instance.Backward();
        }
    }

    void OnClosed()
    {
        if (isClosing)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["Name"] = gameObject.name;
            EventManager.Fire("Event.UI.FormClose", new object[1] { param });
            isClosing = false;
        }
    }

	void ShowDimmer(){
		if(showDimmer) UIDimmer.instance.Forward();
	}

    IEnumerator BringForwardSelfNextFrame()
    {
        // At the end of the frame, broadcasts CreatePanel to the hierarchy and then brings the
        // form forward.
        yield return new WaitForEndOfFrame();
        gameObject.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
        NGUITools.BringForward(gameObject);
    }
    
	public virtual void Show(Dictionary<string, string> data)
    {
        // A form that is already visible is not shown again. The base version does not read data;
        // overrides can.
        if (!mIsVisible)
        {
            NGUITools.SetActive(gameObject, true);
			ShowDimmer();

            if (GetComponent<Animation>())
            {
                anim = ActiveAnimation.Play(animation, null, AnimationOrTween.Direction.Forward,
                    AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterReverse);
                anim.eventReceiver = gameObject;
                anim.callWhenFinished = "OnShowed";
            }
            else
            {
                // Without an animation the depth pass is queued now; with one, OnShowed queues it
                // after the forward play ends.
                FormManager.Ins().AddBringForwardObjects(gameObject);
            }

            mIsVisible = true;

            if (closeButton)
            {
                UICamera.selectedObject = closeButton;
            }
        }

        // Cancels any pending close event.
        isClosing = false;
    }

    public IEnumerator FixScaleBug(GameObject go)
    {
        // After 0.1 s, every child UIWidget is marked changed so NGUI updates it.
        yield return new WaitForSeconds(0.1f);
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget w in widgets) w.MarkAsChanged();
        yield return 0;
    }

    void OnShowed()
	{
		// Called by the animation when the forward play ends.
		anim.Finish();
        StartCoroutine(FixScaleBug(gameObject));
		FormManager.Ins().AddBringForwardObjects(gameObject);
		DebugColorLogger.Log("Showed " + name);
    }

	public void setVisible(bool b, bool showOrHide)
    {
	    // b sets the active state, and showOrHide adds the forward or reverse animation; only the
	    // shown case queues a depth pass.
	    NGUITools.SetActive(gameObject, b);
        if (b)
        {
            if (showOrHide)
            {
                ActiveAnimation.Play(animation, null, AnimationOrTween.Direction.Forward,
                        AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterReverse);
            }
            FormManager.Ins().AddBringForwardObjects(gameObject);
        }
        else if (showOrHide)
        {
            ActiveAnimation.Play(animation, null, AnimationOrTween.Direction.Reverse,
                    AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse);
        }
	}

	public GameObject getMember(string name)
    {
        if (!mIsAwaked)
        {
            throw new System.Exception("Not Awaked!");
        }

        GameObject ret;
        // An unknown name returns null.
        if (!mapMembers.TryGetValue(name, out ret))
        {
            return null;
        }
        return ret;
    }

    public GameObject getMemberChild(string name, string child)
    {
        GameObject ret;
        if (!mapMembers.TryGetValue(name, out ret))
        {
            return null;
        }

        // Finds the child under the member by Transform.Find path; an unknown member name returns
        // null.
        return ret.transform.Find(child).gameObject;
    }
    
	public void addMember(ref GameObject go)
    {
        Debug.Log("addMember: " + go.name);
        // Adds an object at runtime under its name; a name already present throws.
        mapMembers.Add(go.name, go);
    }

    public void removeMember(GameObject go) {
        mapMembers.Remove(go.name);
    }

    public void checkAndRemoveInvalidMember()
    {
        // The coroutine runs on FormManager, so it can start even while this form is inactive.
        FormManager.Ins().StartCoroutine(checkAndRemoveInvalidMemberCoroutine());
    }

    IEnumerator checkAndRemoveInvalidMemberCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // Keys are collected first because a Dictionary cannot change while it is enumerated;
        // entries whose objects were destroyed test false.
        List<string> removable = new List<string>();
        foreach (KeyValuePair<string, GameObject> item in mapMembers)
        {
            if (!item.Value)
            {
                removable.Add(item.Key);
            }
        }
        foreach (string item in removable)
        {
            mapMembers.Remove(item);
        }
    }
}
