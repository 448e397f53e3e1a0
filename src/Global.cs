using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene singleton that lives across scenes: server settings, the server API, session
/// encryption, the bundle manager, the account id and the escape key.
/// </summary>
public class Global : MonoBehaviour {
	// <act> and <ver> are filled in per call (BaseAPICall).
	public string MemberURI = "http://127.0.0.1:5080/member/<act>?v=<ver>";
	public string ApiURI = "http://127.0.0.1:5080/api/<act>?v=<ver>";
	// Used after the login server answers "temptotest".
	public string MemberURI_TestRel = "http://127.0.0.1:5080/member-test/<act>?v=<ver>";
	public string ApiURI_TestRel = "http://127.0.0.1:5080/api-test/<act>?v=<ver>";
	// Debug mode offers test accounts at login and skips bundle downloads unless TestAssetBundle.
	public bool DebugMode = false;
	public bool UseChinaMarket = false;
	public bool TestAssetBundle = false;
	public bool TestRelMode = false;
	// The account id of this session.
	public string UDID;

	public static Global Instance;
	public GsAPI Server;
	public Cryptor Cryptor;
	public AssetBundleManager AssetBundleMgr;
	// Enabled BackButtons, the last one is clicked by the escape key.
	public static List<GameObject> NowBackButtons = new List<GameObject>();

	private bool mDisableEsc = false;

	void Awake() {
		// A scene loaded again brings its own Global; the first one stays.
		if (Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		Cryptor = new Cryptor();
		Server = gameObject.AddComponent<GsAPI>();
		Server.Init(MemberURI, ApiURI);
		Server.SetGlobalErrorCallback(OnApiCallError);
	}

	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
	}

	void Update() {
		DelayedEventManager.Update();
		if (!mDisableEsc && Input.GetKeyDown(KeyCode.Escape)) {
			if (NowBackButtons.Count > 0) {
				NowBackButtons[NowBackButtons.Count - 1].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			} else {
				UIMessageBox.Show(Localization.Get("Info"), Localization.Get("Quit"), UIMessageBox.ButtonStyle.YesNo, QuitCallback, string.Empty, "Yes", "No", string.Empty);
			}
		}
	}

	public void SetDisableEsc(bool disable) {
		mDisableEsc = disable;
	}

	static void QuitCallback(bool response, bool isCancel, string input) {
		if (response) {
			Application.Quit();
		}
	}

	/// <summary>
	/// A box whose button logs in again (loads the Login scene, which logs in on start).
	/// </summary>
	public void ShowReloginMessageBox(string title, string text, string button) {
		EventManager.Fire("Event.OnShowReloginMessageBox");
		UIMessageBox.Show(title, text, UIMessageBox.ButtonStyle.OK, ReloginCallback, string.Empty, string.Empty, string.Empty, button);
	}

	static void ReloginCallback(bool response, bool isCancel, string input) {
		Application.LoadLevel("Login");
	}

	// A failed call is sent again when the queue allows it, else the player logs in again.
	void OnApiCallError(string err, string act, string pendingKey, bool isConnectError) {
		if (!Server.Retry(pendingKey, isConnectError)) {
			ShowReloginMessageBox(Localization.Get("Error"), err, "Again");
		}
	}
}
