/*
 * A component whose Awake hook has an empty body, so it does nothing.
 */
using UnityEngine;

public class EditorRunFromLogin:MonoBehaviour
{
	void Awake()
	{
	}
}
