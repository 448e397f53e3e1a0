/*
 * Plays a named clip when an NGUI event matching the chosen Trigger reaches this object, or on
 * demand through Play and the static CreateAndPlay. A zero duration hands playback to the shared
 * AudioManager source; a positive one adds an AudioSource to this object, moved to the requested
 * position. The UI event handlers play only while canPlay holds.
 */
using UnityEngine;
using System.Collections;

public class AudioObject : MonoBehaviour
{
    public enum Trigger
    {
        NONE,
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        Custom,
        OnEnable,
        OnDisable,
    }

    public Trigger trigger;
    /// <summary>
    /// Last hover or press state seen, shared by the OnMouseOver and OnPress triggers to drop
    /// repeats; e.g. two OnHover(true) calls in a row play once.
    /// </summary>
    bool mIsOver = false;
    AudioClip aclip;
    AudioSource aus;
    public string clipName;

    bool canPlay
    {
        get
        {
            // A UIButton on the same object blocks sounds while it is disabled; with no UIButton
            // only this component's enabled flag counts.
            if (!enabled) return false;
            UIButton btn = GetComponent<UIButton>();
            return btn == null || btn.isEnabled;
        }
    }

    void OnEnable()
    {
        if (trigger == Trigger.OnEnable) Play();
    }

    void OnDisable()
    {
        if (trigger == Trigger.OnDisable) Play();
    }

    void OnHover(bool isOver)
    {
        if (trigger == Trigger.OnMouseOver)
        {
            if (mIsOver == isOver) return;
            mIsOver = isOver;
        }

        if (canPlay && (isOver && trigger == Trigger.OnMouseOver ||
            !isOver && trigger == Trigger.OnMouseOut)) Play();
    }

    void OnPress(bool isPressed)
    {
        if (trigger == Trigger.OnPress)
        {
            if (mIsOver == isPressed) return;
            mIsOver = isPressed;
        }

        if (canPlay && (isPressed && trigger == Trigger.OnPress ||
            !isPressed && trigger == Trigger.OnRelease)) Play();
    }

    void OnClick()
    {
        if (canPlay && trigger == Trigger.OnClick)
        {
            Play();
        }
    }

    void OnSelect(bool isSelected)
    {
        // Deselection always passes on as hover-out, while selection counts as hover only under
        // the controller scheme, so controller navigation plays the hover sound.
        if (canPlay && (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller))
            OnHover(isSelected);
    }
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    IEnumerator WaitAndDelete(float delay) {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }

    /// <summary>
    /// Defaults to keeping the object, so a sound attached to a UI widget does not destroy that
    /// widget after playing.
    /// </summary>
    public void Play(bool destroy_when_finish_play = false)
    {
        Transform t = gameObject.transform;
        Play(clipName,t.position,t.rotation,0,destroy_when_finish_play);
    }

    public void Play(string clip,
        Vector3 position,
        Quaternion rotation,
        float duration = 0,
        bool destroy_when_finish_play = true) {
        aclip = AudioManager.GetAudioClip(clip);

        // A duration of zero routes to the shared one-shot source. A zero-length clip gets 3
        // seconds, which AudioManager does not use; this object is destroyed after it if requested.
        if (duration == 0) {
            duration = aclip.length == 0 ? 3 : aclip.length;
            AudioManager.CreateAndPlay(clip,position,rotation,duration,destroy_when_finish_play);
            if (destroy_when_finish_play) {
                Destroy(gameObject, duration);
            }
        }
        else {
            // Reuses an AudioSource already on this object or adds one; volume is read once here,
            // so later SEVolume changes do not reach this playback.
            aus = NGUITools.AddMissingComponent<AudioSource>(gameObject);
            aus.volume = AudioManager.SEVolume;
            aus.playOnAwake = false;

            transform.position = position;
            transform.rotation = rotation;
            aus.clip = aclip;
            aus.Play();

            if (destroy_when_finish_play) {
                Destroy(gameObject, duration);
            }
        }
    }

    public static AudioObject CreateAndPlay(string clip, Vector3 position, Quaternion rotation,
        float duration = 0, bool destroy_when_finish_play = true) {
        GameObject o = new GameObject();
        o.name = clip;
        AudioObject auo = NGUITools.AddMissingComponent<AudioObject>(o);
        auo.Play(clip, position, rotation, duration, destroy_when_finish_play);

        // A self-destroying object is not returned, since the reference would soon point at a
        // destroyed object; e.g. a 2 s clip's object is gone after 2 s.
        if (destroy_when_finish_play) return null;
        else return auo;
    }

    public static AudioObject CreateAndPlay(string clip) {
        return CreateAndPlay(clip, Vector3.zero, Quaternion.identity);
    }
}
