using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The static event bus. An event is a list [name, args...]; server replies fire each
/// instruction of the reply with the request that got it.
/// </summary>
public class EventManager {
	public class ResponseData {
		public string err;
		public QueuedAPICall.RequestData req;
		public List<object> data;
	}

	public delegate void EventHandler(ResponseData res);

	/// <summary>
	/// Raised for every fired event after the subscribed handlers (the Lua runner hands them to Lua).
	/// </summary>
	public static event Action<ResponseData> OnAnyFire;

	private class Subscription {
		public EventHandler handler;
		public bool dropOnRelogin;
	}

	private static Dictionary<string, List<Subscription>> mSubscriptions = new Dictionary<string, List<Subscription>>();

	/// <summary>
	/// A handler subscribed twice for one name is kept once. With dropOnRelogin, Relogined() drops
	/// the subscription, so Login's re-subscription on each attempt is not doubled.
	/// </summary>
	public static void Subscribe(string name, EventHandler handler, bool dropOnRelogin = true) {
		List<Subscription> list;
		if (!mSubscriptions.TryGetValue(name, out list)) {
			list = new List<Subscription>();
			mSubscriptions.Add(name, list);
		}
		if (list.Exists(s => s.handler == handler)) {
			return;
		}
		list.Add(new Subscription { handler = handler, dropOnRelogin = dropOnRelogin });
	}

	public static void Unsubscribe(string name, EventHandler handler) {
		List<Subscription> list;
		if (mSubscriptions.TryGetValue(name, out list)) {
			list.RemoveAll(s => s.handler == handler);
		}
	}

	/// <summary>
	/// Drops the subscriptions that must not outlive a login.
	/// </summary>
	public static void Relogined() {
		foreach (List<Subscription> list in mSubscriptions.Values) {
			list.RemoveAll(s => s.dropOnRelogin);
		}
	}

	public static void Fire(string name, params object[] args) {
		List<object> data = new List<object>();
		data.Add(name);
		if (args != null) {
			data.AddRange(args);
		}
		Fire(new ResponseData { data = data });
	}

	// One instruction of a server reply; its name is instruction[0].
	public static void Fire(QueuedAPICall.RequestData req, string err, List<object> instruction) {
		Fire(new ResponseData { req = req, err = err, data = instruction });
	}

	// Iterates a copy, so handlers may subscribe and unsubscribe; a failing handler is logged and
	// the others still run.
	private static void Fire(ResponseData res) {
		string name = res.data[0] as string;
		List<Subscription> list;
		if (name != null && mSubscriptions.TryGetValue(name, out list)) {
			foreach (Subscription s in list.ToArray()) {
				try {
					s.handler(res);
				} catch (Exception e) {
					Debug.LogError("EventManager: " + name + ": " + e);
				}
			}
		}
		if (OnAnyFire != null) {
			try {
				OnAnyFire(res);
			} catch (Exception e) {
				Debug.LogError("EventManager: " + name + ": " + e);
			}
		}
	}
}
