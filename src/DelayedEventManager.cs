using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Events held to be fired later through EventManager. Global pumps Update each frame.
/// </summary>
public static class DelayedEventManager {
	private class DelayedEvent {
		public float time;
		public string name;
		public object[] args;
	}

	private static List<DelayedEvent> mDelayed = new List<DelayedEvent>();
	private static bool mFiring = true;

	/// <summary>
	/// Holds an event for delay seconds. This also resumes firing after StopFire.
	/// </summary>
	public static void Fire(float delay, string name, params object[] args) {
		mDelayed.Add(new DelayedEvent { time = Time.time + delay, name = name, args = args });
		mFiring = true;
	}

	// Drops every held event.
	public static void ClearDelayed() {
		mDelayed.Clear();
	}

	// Held events stay held and fire only once firing resumes.
	public static void StopFire() {
		mFiring = false;
	}

	public static void Update() {
		// Pumped every frame: nothing to sort while nothing is held.
		if (!mFiring || mDelayed.Count == 0) {
			return;
		}
		// The events due now, in time order; one held by a handler waits for a later frame, and
		// one cleared or stopped by a handler is not fired.
		foreach (DelayedEvent e in mDelayed.Where(d => d.time <= Time.time).OrderBy(d => d.time).ToList()) {
			if (!mFiring) {
				return;
			}
			if (mDelayed.Remove(e)) {
				EventManager.Fire(e.name, e.args);
			}
		}
	}
}
