using UnityEngine;

public class DebugColorLogger
{
	// Colour tags only in the editor console; players log plain text.
	public static void Log(string message)
	{
		Debug.Log(Application.isEditor ? "<color=cyan>" + message + "</color>" : message);
	}
}
