/*
 * A horizontal bar of floating buttons, built at runtime from a prefab and kept centred under this
 * object. Add creates a button, fills its texts, icon, progress bar and enabled state, stores its
 * click event name and data on the object, then re-lays out the whole row and returns the button's
 * index. That index is how EnableButton, SetButtonColor and SetProgressBar reach the button later;
 * Clear destroys every button and empties the list, so indices restart at 0. Show and Hide play
 * this object's animation forward or in reverse, and the last instance to wake is reachable
 * through LastInstance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIFloatButtonController : MonoBehaviour
{
    public static UIFloatButtonController LastInstance { get { return mInst; } }
    public float padding = 30;
    public GameObject buttonPrefab;
	public UILabel labelTitle;
    List<GameObject> mButtons = new List<GameObject>();

    /// <summary>
    /// Overwritten by each Awake, so it holds the last controller to wake, not a unique one.
    /// </summary>
    private static UIFloatButtonController mInst;

    void Awake()
    {
        mInst = this;
        this.gameObject.SetActive( false );
        if ( labelTitle )
        {
			labelTitle.text = string.Empty;
        }
    }
    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Reads the event name and data dictionary stored by Add on the clicked button and fires that
    /// event with the dictionary as its only argument.
    /// </summary>
    void OnButtonClick(GameObject go)
    {
        var evtDataDict = (Dictionary<object, object>)ObjectUserData.Get( go )["EvtData"];
        EventManager.Fire( ObjectUserData.GetString(go, "ClickEvent" ), new object[] { evtDataDict } );
    }

    public void SetTitle(string title)
    {
        labelTitle.text = title;
    }

    /// <summary>
    /// An index out of range is caught and logged instead of thrown, so callers are not stopped by
    /// a bad index.
    /// </summary>
    public void EnableButton(int index, bool enable )
    {
        try
        {
            mButtons[ index ].GetComponent<UIButton>().isEnabled = enable;
        }
        catch(System.Exception e)
        {
            Debug.LogError("EnableButton - index out of range !!!\n" + e.Message );
        }
    }

    public void SetButtonColor( int index , bool enable)
    {
        try
        {
            mButtons[index].GetComponent<UIButton>().defaultColor = new Color(0.7f, 0.7f, 0.7f);
            mButtons[index].GetComponent<UIButton>().pressed = Color.gray;
        }
        catch (System.Exception e)
        {
            Debug.LogError("EnableButton - index out of range !!!\n" + e.Message);
        }
    }

    public void SetProgressBar(int index, double min, double max)
    {
        try
        {
            mButtons[index].GetComponent<UIFloatButton>().SetProgressBar(min, max);
        }
        catch (System.Exception e)
        {
            Debug.LogError("SetProgressBar - index out of range !!!\n" + e.Message);
        }
    }

    public int Add(string name, string text, string iconSpritename, string clickEvent, bool status, Dictionary<object, object> evtData = null, string upText = null, double curVal = 0, double maxVal = 0, string disableText = null,bool useGray = false,string toptext ="")
    {
        GameObject button = NGUITools.AddChild( this.gameObject, buttonPrefab );
        mButtons.Add( button );
        button.name = name;

        UIFloatButton fbtn = button.GetComponent<UIFloatButton>();

        // Only the up and disable texts are passed through Helper.EscapLng; the main and top texts
        // are set as given.
        if (upText != null)
            upText = Helper.EscapLng(upText);

        if (disableText != null)
            disableText = Helper.EscapLng(disableText);
        fbtn.SetText( text, upText, disableText, toptext );
        fbtn.SetIcon( iconSpritename );

        // The depth offset follows this object's UIRect every update and also adjusts the button's
        // children.
        DepthOffset offset = NGUITools.AddMissingComponent<DepthOffset>( button );
        offset.Parent = this.gameObject.GetComponent<UIRect>();
        offset.UpdateWhen = UIRect.AnchorUpdate.OnUpdate;
        offset.AlsoAdjustChild = true;

        if (maxVal != 0)
            fbtn.SetProgressBar(curVal, maxVal);
        else
            fbtn.SetProgressBar(0,0);

        // A disabled button is not also greyed; useGray only applies to enabled buttons.
        if ( !status )
        {
            EnableButton( mButtons.Count - 1, false);
        }
        else if(useGray)
        {
            SetButtonColor(mButtons.Count - 1, false);
        }

        if ( null != evtData )
        {
            ObjectUserData.Get( button ).Add("EvtData", evtData);
        }
        ObjectUserData.Get( button ).Add( "ClickEvent", clickEvent );
        UIEventListener.Get( button ).onClick = OnButtonClick;

        // Every Add moves all existing buttons so the row stays centred.
        ReArrange();

        return mButtons.Count-1;
    }

    public void Clear()
    {
        // Clear destroys the buttons but does not resize the collider, which keeps its last size.
        foreach ( GameObject button in mButtons )
            Destroy( button );
        mButtons.Clear();
    }

    public void Hide()
    {
        ActiveAnimation.Play( animation, null, AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse );
    }

    public void Show( bool noAnimation = false )
    {
        if ( noAnimation )
        {
            this.gameObject.SetActive( true );
        }
        else
        {
            // Enables the object before playing, and a later Hide disables it once the reverse
            // play ends.
            ActiveAnimation.Play( animation, null, AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterReverse );
            StartCoroutine( OnBarShowFinished() );
        }
    }

    IEnumerator OnBarShowFinished()
    {
        // After a 0.1 second delay, this bar is raised above other widgets and the widget depths
        // are renumbered.
        yield return new WaitForSeconds( 0.1f );
        NGUITools.BringForward( this.gameObject );
        NGUITools.NormalizeWidgetDepths();
    }

    public void ReArrange()
    {
        for ( int i = 0; i < mButtons.Count; ++i )
        {
            var pos = mButtons[ i ].transform.localPosition;
            var w = mButtons[ i ].GetComponent<UIWidget>();
            // Offsets are centred on zero: with 3 buttons 100 wide and a padding of 30, the x
            // values are -130, 0 and 130.
            pos.x = ( 2 * i - mButtons.Count + 1 ) / 2.0f * ( w.width + padding );
            mButtons[ i ].transform.localPosition = pos;
        }

        if ( mButtons.Count > 0 )
        {
            var box = this.gameObject.GetComponent<BoxCollider>();

            if ( box == null ) box = this.gameObject.AddComponent<BoxCollider>();

            var w = mButtons[ 0 ].GetComponent<UIWidget>();

            // The collider covers all buttons plus the gaps between them, for example 2*30 + 3*100
            // = 360, and takes its height from the first button.
            Vector3 boxSize = new Vector3( (mButtons.Count - 1) * padding + mButtons.Count * w.width, w.height, 1 );

            box.size = boxSize ;
        }
    }
}
