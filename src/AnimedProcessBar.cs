using UnityEngine;

/// <summary>
/// Fills the UISlider / UIProgressBar on this object toward a target value at a steady speed and
/// writes the value into label, e.g. "{0}/{1}" with 0.5 of 200 gives "100/200".
/// </summary>
public class AnimedProcessBar : MonoBehaviour {
	public UILabel label;

	// Bar fraction per second: a full bar takes one second.
	private const float SPEED = 1f;

	private UIProgressBar mBar;
	private float mTarget;
	private float mMax;
	private string mFormat;
	private bool mRunning;

	/// <summary>
	/// target is the bar value to reach (0 to 1), max the amount of a full bar, format the label
	/// text with {0} the current amount and {1} max.
	/// </summary>
	public void setTargetValue(float target, float max, string format) {
		mBar = GetComponent<UIProgressBar>();
		mTarget = Mathf.Max(0f, Mathf.Min(1f, target));
		mMax = max;
		mFormat = format;
		mRunning = true;
	}

	/// <summary>
	/// Seconds left until the bar reaches its target; 0 when it is not moving.
	/// </summary>
	public float GetWaitTime() {
		return mRunning ? Mathf.Abs(mTarget - mBar.value) / SPEED : 0f;
	}

	void Update() {
		if (!mRunning) {
			return;
		}
		float step = SPEED * Time.deltaTime;
		float v = mBar.value;
		v = v < mTarget ? Mathf.Min(v + step, mTarget) : Mathf.Max(v - step, mTarget);
		mBar.value = v;
		if (label) {
			label.text = string.Format(mFormat, (int)(v * mMax + 0.5f), mMax);
		}
		mRunning = v != mTarget;
	}
}
