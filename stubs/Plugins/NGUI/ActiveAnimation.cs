// Stand-in for NGUI 3.7 (ActiveAnimation): plays a legacy Animation forward or back, then runs its finish callbacks.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	Animation mAnim;
	string mClip;
	Direction mLastDirection;
	Direction mDisableDirection;
	bool mNotify;

	// Returns null when there is no animation, or when its object is inactive and may not be enabled.
	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection,
		EnableCondition enableBeforePlay, DisableCondition disableCondition)
	{
		if (anim == null) return null;
		if (!anim.gameObject.activeInHierarchy)
		{
			if (enableBeforePlay != EnableCondition.EnableThenPlay) return null;
			NGUITools.SetActive(anim.gameObject, true);
		}
		ActiveAnimation aa = NGUITools.AddMissingComponent<ActiveAnimation>(anim.gameObject);
		aa.mAnim = anim;
		aa.mDisableDirection = (Direction)(int)disableCondition;
		aa.onFinished.Clear();
		aa.Play(clipName, playDirection);
		return aa;
	}

	void Play(string clipName, Direction dir)
	{
		mClip = clipName;
		enabled = true;
		if (string.IsNullOrEmpty(clipName)) { if (!mAnim.isPlaying) mAnim.Play(); }
		else if (!mAnim.IsPlaying(clipName)) mAnim.Play(clipName);
		foreach (AnimationState state in mAnim)
		{
			if (!string.IsNullOrEmpty(clipName) && state.name != clipName) continue;
			state.speed = Mathf.Abs(state.speed) * (int)dir;
			if (dir == Direction.Reverse && state.time == 0f) state.time = state.length;
			else if (dir == Direction.Forward && state.time == state.length) state.time = 0f;
		}
		mLastDirection = dir;
		mNotify = true;
	}

	// Jumps the animation to its end in the current direction; the finish runs on the next update.
	public void Finish()
	{
		if (mAnim == null) return;
		foreach (AnimationState state in mAnim)
		{
			state.time = mLastDirection == Direction.Forward ? state.length : 0f;
		}
	}

	void Update()
	{
		if (mAnim == null || (string.IsNullOrEmpty(mClip) ? mAnim.isPlaying : mAnim.IsPlaying(mClip))) return;
		enabled = false;
		if (!mNotify) return;
		mNotify = false;
		EventDelegate.Execute(onFinished);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		if (mLastDirection == mDisableDirection) NGUITools.SetActive(gameObject, false);
	}
}
