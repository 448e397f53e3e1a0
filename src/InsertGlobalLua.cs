using UnityEngine;

public class InsertGlobalLua : MonoBehaviour {
	public string luaFile = null;
		// Use this for initialization
	void Awake () {
		// Adds a runner only when Global has none. luaFile is applied only to a newly added runner
		// and leaves an existing one untouched.
		if (Global.Instance != null) {
			LuaRunner runner = Global.Instance.gameObject.GetComponent<LuaRunner>();
	     	if (runner == null) {
	        	runner = Global.Instance.gameObject.AddComponent<LuaRunner>();
				runner.LuaScriptFile = luaFile;

		 	}
		}
	}
	
			// Update is called once per frame
	void Update () {
	
	}
}
