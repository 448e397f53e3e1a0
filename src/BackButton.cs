/*
 * Registers this object in Global.NowBackButtons while enabled and removes it when disabled.
 */
using UnityEngine;

public class BackButton : MonoBehaviour {
	void OnEnable()
	{
		Global.NowBackButtons.Add(gameObject);
	}
	
	void OnDisable()
	{
		Global.NowBackButtons.Remove(gameObject);
	}
}
