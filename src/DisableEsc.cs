/*
 * Turns the global disable-Esc setting on when enabled and off when disabled.
 */
using UnityEngine;

public class DisableEsc : MonoBehaviour
{
	void OnEnable()
	{
		Global.Instance.SetDisableEsc(true);
	}

	void OnDisable()
	{
		Global.Instance.SetDisableEsc(false);
	}
}
