/*
 * Drives a label by polling. SetLabelSmart takes a JSON array tagged "WatchLabel", shows its
 * initial text and attaches a WatchLabel that fires the named event at the given interval with the
 * given data. Each reply on the name plus "_Pong" sets the label to the reply's Text entry. Any
 * other string is shown as-is and removes an attached WatchLabel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Change UILabe'text when EventManager receives a event that named ${mEventName} + "_Pong"
/// </summary>
[RequireComponent(typeof(UILabel))]
public class WatchLabel : MonoBehaviour
{
	private UILabel mLab;
	private string mEventName;
	private List<object> mEventData;
	private double mInterval;
	private double mIntervalCount = 0;
	
	private bool mAwaked = false;
	
	public static string SetLabelSmart(UILabel lab, string str)
	{
		List<object> ls;
		try
		{
			ls = Json.Deserialize(str) as List<object>;
		}
		catch
		{
			ls = null;
		}

		if (ls == null || ls.Count < 4 || ((ls[0] as string) != "WatchLabel"))
		{	
			WatchLabel wl = lab.gameObject.GetComponent<WatchLabel>();
			
			if (wl != null)
				GameObject.Destroy(wl);
			
			lab.text = str;		
		}
		else
		{
			WatchLabel wl = NGUITools.AddMissingComponent<WatchLabel>(lab.gameObject);
			
			double? interval = null;
			// The fifth element can come back as a double or a long, so both are tried; a missing
			// or non-numeric value gives 0, which fires every frame.
			if (ls.Count >= 5)
				interval = ls[4] as double?;
			
			if (ls.Count >= 5 && !interval.HasValue)
			{
				long? i = ls[4] as long?;
				interval = i.HasValue ? (double)i.Value : (double?)null;
			}
			
			wl.Init((ls[1] as string), (ls[3] as List<object>), interval.HasValue ? interval.Value : 0);
			lab.text = (ls[2] as string);
			
			return ((ls[1] as string) + "_Pong");
		}
		
		return string.Empty;
	}

	private void Init(string evtName, List<object> evtData, double sec = 0)
	{
		// Dropping the old subscription first keeps a reused WatchLabel from listening to two
		// events.
		if (mEventName != null)
			EventManager.Unsubscribe(mEventName+"_Pong", cbChangeText);
		mEventName = evtName;
		mEventData = evtData;
		
		EventManager.Subscribe(mEventName+"_Pong", cbChangeText, false);
		mInterval = sec;
	}
	
	private void cbChangeText(EventManager.ResponseData res)
	{
		if (!mAwaked)
			return;
			
		var data = res.data[1] as Dictionary<object, object>;
		
		if (mLab == null)
		{
			Debug.LogError("WatchLabel Error, mLab is NULL, Event: " + (res.data[0] as string).ToString());
			return;
		}
		
		mLab.text = (data["Text"] as string);
	}
	
	void Awake()
	{
		mAwaked = true;
		mLab = gameObject.GetComponent<UILabel>();
	}
	
	void OnDestroy()
	{
		mAwaked = false;
		
		if (mEventName != null)
			EventManager.Unsubscribe(mEventName+"_Pong", cbChangeText);
	}
	
	void Update()
	{
		if (!gameObject.activeInHierarchy || (mEventName == null))
			return;
		
		mIntervalCount += Time.deltaTime;
		
		// With mInterval 0.5, the event fires on the first frame where the accumulated time
		// reaches 0.5; the count then restarts at zero, discarding any excess.
		if (mIntervalCount >= mInterval)
		{
			EventManager.Fire(mEventName, new object[]{mEventData});
			
			mIntervalCount = 0;
		}
	}
}
