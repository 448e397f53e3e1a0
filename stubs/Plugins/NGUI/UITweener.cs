// Stand-in for NGUI 3.7 (UITweener, TweenAlpha, TweenPosition, TweenRotation, SpringPosition): linear tweens on game time.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	protected float mFactor = 0f;

	public void PlayForward() { enabled = true; }

	// Plays once: the factor runs from where it is to 1, then the tweener disables itself.
	protected virtual void Update()
	{
		mFactor += duration > 0f ? Time.deltaTime / duration : 1f;
		bool finished = mFactor >= 1f;
		if (finished) mFactor = 1f;
		OnUpdate(mFactor, finished);
		if (finished) enabled = false;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	float mValue = 1f;

	// The alpha of the widget or panel on the object.
	public float value
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : mValue; }
		set { UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; mValue = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	// Adds or reuses the tweener on the object and starts it from the current alpha.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = NGUITools.AddMissingComponent<TweenAlpha>(go);
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.from = comp.value;
		comp.to = alpha;
		comp.enabled = true;
		if (duration <= 0f) { comp.OnUpdate(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

// Rotates between two sets of Euler angles (so a tween may turn a full circle).
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

// Only looked up and disabled by the game (ShipDragDropItem); nothing starts one.
public class SpringPosition : MonoBehaviour { }
