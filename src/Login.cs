/*
 * Runs the login scene: resets the server connection, signs in to the game server, then fetches an
 * update list, pre-downloads asset bundles and loads the City scene. Start picks the route: an SDK
 * login whose result event calls LoginToGS, LoginToGS directly, or in DebugMode the test buttons
 * drawn by OnGUI. LoginToGS sends the login request and subscribes cbLoginComplate, which retries,
 * prompts or starts DownloadUpdate according to the action string in the reply. LOADING_PROGRESS
 * splits the bar into shares that LoginToGS, cbLoginComplate, DownloadUpdate and OnGUI add to in
 * turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using MiniJSON;

//================================================
//login and check update
//================================================
public class Login : MonoBehaviour {
    /// <summary>
    /// Bar shares for connect, login reply, bundle downloads and scene load, summing to 0.95; e.g.
    /// with 4 bundles and 2 done the bar reads 0.1 + 0.1 + 2 × 0.15 = 0.5.
    /// </summary>
    public readonly float[] LOADING_PROGRESS = {0.1f, 0.1f, 0.6f, 0.15f};
    public UIProgressBar loadingBar;
    public UILabel labVersion;
    public GameObject activeWhenLoginOK;
    public UILabel labLoading;
    private AsyncOperation mAsync;

    public static Login _instance = null;

    void Awake() {
        _instance = this;
        // These flags are static and outlive the scene, so each new login scene clears them before
        // any download starts.
        mStopDownload = false;
        mDownloadComplete = false;

        if (!PlayerPrefs.HasKey("Language")) {
            PlayerPrefs.SetString("Language", "ENG");
        }
    }

    Dictionary<string, List<string>> mDownloadList;
    int mNowDownloadOKCount;

    private static bool mStopDownload;
    private static bool mDownloadComplete;

    // Use this for initialization
    void Start() {
        Debug.Log("=========Login Started=======");
        // Integer division by 1000u, so a kernel version of 1203 shows as 1 until DownloadUpdate
        // rewrites the label.
        labVersion.text = "Kernel ver:" + (CurrentBundleVersion.version / 1000u);
        loadingBar.value = 0;

        // Stops queued API calls and drops the socket so login starts offline; LoginToGS restarts
        // the worker.
        Global.Instance.Server.SetApiCallWorkerStop(true);
        Global.Instance.Server.WebSocketDisconnect();
        Global.Instance.Server.IsOnline = false;
        if (Global.Instance.UseChinaMarket) {
            var sdkobj = new GameObject();
            sdkobj.name = "LJSDKMain";
            sdkobj.AddComponent<LJSDK>();
            StartCoroutine(ChinaLogin());
            EventManager.Subscribe("Event.ChinaLogin.Result", cbChinaLoginComplate);
        } else if (!Global.Instance.DebugMode) {
            LoginToGS();
        }
    }

    IEnumerator ChinaLogin() {
        // Waits two seconds before calling the SDK login; the result arrives through the
        // Event.ChinaLogin.Result subscription made in Start.
        yield return new WaitForSeconds(2.0f);
        LJSDK.Instance.Login(string.Empty);
        yield return 0;
    }

    public static void StopDownload() {
        mStopDownload = true;
    }

    public static bool IsDownloadComplete() {
        return mDownloadComplete;
    }

    /// <summary>
    /// Static so the static message box callback can read the URL passed to
    /// ShowDownloadNewClientMsgbox; when it is null or empty a fixed download page opens instead.
    /// </summary>
    private static string mApkDownloadURL;

    private static void OpenDownloadPageCallback(bool response, bool isCancel, string input) {

        if (string.IsNullOrEmpty(mApkDownloadURL)) {
            Application.OpenURL("http://www.starship-game.example");
        }
        else {
            Application.OpenURL(mApkDownloadURL);
        }
    }

    /// <summary>
    /// Alternates the stored UDID: if it already equals the device identifier a new random GUID
    /// replaces it, otherwise it is set back to the device identifier. The saved LoginKey is
    /// deleted so the retry sends an empty key.
    /// </summary>
    private void KeyNotMatchCallback(bool response, bool isCancel, string input) {
        string now_udid = PlayerPrefs.GetString("UDID", string.Empty);
        string system_udid = UDID.myDeviceUniqueIdentifier();
        Debug.Log("now_udid " + now_udid+ "system_udid " + system_udid);

        if (now_udid == system_udid) {
            Guid gid = Guid.NewGuid();
            PlayerPrefs.SetString("UDID",gid.ToString());
            Debug.Log("new udid " + gid.ToString());
        }
        else {
            PlayerPrefs.SetString("UDID",system_udid);
        }

        PlayerPrefs.DeleteKey("LoginKey");
        PlayerPrefs.Save();

        LoginToGS();
    }

    private static void UpdateCallback(bool response, bool isCancel, string input) {
        // Opens the store page, then shows the same box again with this method as its callback, so
        // each press sends the player back to the store.
        Application.OpenURL("market://details?id=" + CurrentBundleVersion.bundleIdentifier);
        UIMessageBox.Show(Localization.Get("Info"), string.Format(Localization.Get("VersionOutOfDateStore"), string.Empty) , UIMessageBox.ButtonStyle.OK, UpdateCallback, string.Empty, "Yes", "No", "OK", false);
    }

    public static void ShowDownloadNewClientMsgbox(string tag = "", string url = null) {

        string installer_name = null;

        // iOS always gets the store dialog; on Android the localized installer package name
        // decides it; on other platforms, or with no installer, the download page dialog is shown.
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            installer_name = "AppStore";
        }
        else if (Application.platform == RuntimePlatform.Android) {
            string installer = AndroidHelper.getInstallerPackageName();

            if (!string.IsNullOrEmpty(installer)) {
                installer_name = Localization.Get(installer);
            }
        }

        mApkDownloadURL = url;

        if (string.IsNullOrEmpty(installer_name)) {
            UIMessageBox.Show(Localization.Get("Info"), Localization.Get(
    "VersionOutOfDateDownload") + tag, UIMessageBox.ButtonStyle.OK, OpenDownloadPageCallback, string.Empty, "Yes", "No", "Download", false);
        }
        else {

            UIMessageBox.Show(Localization.Get("Info"), string.Format(
                Localization.Get("VersionOutOfDateStore"),installer_name) + tag, UIMessageBox.ButtonStyle.OK, UpdateCallback, string.Empty, "Yes", "No", "OK", false);

        }
    }

    private void cbLoginComplate(EventManager.ResponseData res) {
        Debug.Log("cbLoginComplate:" + res.err +
                    " " + res.req.actName +
                    " js:" + Json.Serialize(res.data));

        loadingBar.value += LOADING_PROGRESS[1];

        // The reply's second element names the outcome and the third carries its data: server
        // time, download URL or update root.
        string act = res.data[1] as string;
        if (act == "timeout") { //bkservice return time
            // For timeout the third element is the server's UTC time; it sets the TimeStamp offset
            // and is passed to the retry, where it goes into the session password.
            long utcnow = (long)res.data[2];
            TimeStamp.SetOffset(utcnow);
            LoginToGS(utcnow);
        }
        else if (act == "outofdate") { //version out of date
            string url = res.data[2] as string;
            ShowDownloadNewClientMsgbox(string.Empty, url);
        }
        else if (act == "keynotmatch") {
            UIMessageBox.Show(Localization.Get("Info"), Localization.Get("LoginKeyNotMatch"),
                                UIMessageBox.ButtonStyle.OK,
                                KeyNotMatchCallback, string.Empty, string.Empty,
                                string.Empty, "Again");

        }
        else if (act == "temptotest") { //ok
            // Switches the server to the test-release member and API endpoints, then repeats the
            // whole login there.
            Global.Instance.TestRelMode = true;
            Global.Instance.Server.Reinit(Global.Instance.MemberURI_TestRel, Global.Instance.ApiURI_TestRel);
            LoginToGS();
        }
        else if (act == "OK") { //ok
            string update_uri_backup = null;
            // A fourth element, when sent, is a backup update root tried if the first one fails.
            if (res.data.Count >= 4) {
                update_uri_backup = res.data[3] as string;

            }
            StartCoroutine(DownloadUpdate(res.data[2] as string, update_uri_backup));

        }
    }

    IEnumerator DownloadUpdate(string root_url, string backup_root_url) {
        string file_name = "ab_drd.updtlist.fcgz";
        // root_url is joined directly to the file name, so it must end with its path separator.
        string list_url = root_url + file_name;

        HTTP.Request r = new HTTP.Request("GET", list_url);
        r.headers.Add("User-Agent", "SSW (" + SystemInfo.operatingSystem + ")");

        yield return r.Send();

        string errmsg = null;
        if (r.exception != null) {
            errmsg = r.exception.Message;
        }
        else {
            if (r.response.status != 200) {
                errmsg = r.response.status.ToString() + " " + r.response.Text;
            }
        }

        // The backup is tried once, only when the first request failed and a backup root exists;
        // root_url is replaced, so the manager below is built on the backup root.
        if (!string.IsNullOrEmpty(errmsg) && !string.IsNullOrEmpty(backup_root_url)) {
            root_url = backup_root_url;
            list_url = backup_root_url + file_name;

            r = new HTTP.Request("GET", list_url);
            r.headers.Add("User-Agent", "SSW (" + SystemInfo.operatingSystem + ")");

            yield return r.Send();

            errmsg = null;
            if (r.exception != null) {
                errmsg = r.exception.Message;
            }
            else {
                if (r.response.status != 200) {
                    errmsg = r.response.status.ToString() + " " + r.response.Text;
                }
            }
        }

        if (errmsg == null) {
            // Any previous manager is unloaded before a new one is built from the downloaded list
            // bytes.
            if (Global.Instance.AssetBundleMgr != null) {
                Global.Instance.AssetBundleMgr.Unload();
            }
            Global.Instance.AssetBundleMgr = new AssetBundleManager(root_url, r.response.Bytes);

            // An empty bundle list is treated as a malformed file; the log keeps at most 200
            // characters of the body.
            if (Global.Instance.AssetBundleMgr.Count() == 0) {
                string text = r.response.Text;
                Debug.Log("DownloadUpdate error:" + list_url + ": format not correct." + text.Substring(0, Math.Min(200, text.Length)));
                Global.Instance.ShowReloginMessageBox(Localization.Get("DowloadFailedErrorTitle"), "Incorrect update file format", "Again");
                yield break;
            }

            // The custom format 0.0\.0\.0 prints each of the three decimals after its own dot, so
            // 1203 / 1000f = 1.203 shows as 1.2.0.3.
            labVersion.text = "Game ver:" + (Global.Instance.AssetBundleMgr.MaxVersion / 1000f).ToString("0.0\\.0\\.0") + " Kernel ver:" + (CurrentBundleVersion.version / 1000f).ToString("0.0\\.0\\.0");
            BaseAPICall.ClientVersion = CurrentBundleVersion.version.ToString() + "," + Global.Instance.AssetBundleMgr.MaxVersion.ToString();

            Global.Instance.Server.IsOnline = true;

            UDID.ReadLink();


            mDownloadList = Global.Instance.AssetBundleMgr.getAllPreDownloadBundle();
            foreach (var item in mDownloadList) {
                // Reset per bundle so IsDownloadComplete reads false while each load runs; every
                // exit from this loop sets it back to true.
                mDownloadComplete = false;

                labLoading.text = Localization.Get("Loading_Download");

                // Bundles load only outside DebugMode or with TestAssetBundle set; otherwise each
                // entry counts as done without loading. Only the first path in each entry's list
                // is loaded.
                if (!Global.Instance.DebugMode || Global.Instance.TestAssetBundle) {
                    yield return StartCoroutine(Global.Instance.AssetBundleMgr.LoadBundle<UnityEngine.Object>(item.Value[0], true, false));

                    // A failed download ends the sequence here without a message of its own.
                    if (!Global.Instance.AssetBundleMgr.DownloadOK) {
                        mDownloadComplete = true;
                        yield break;
                    }

                    Global.Instance.AssetBundleMgr.GetObj<TextAsset>(item.Value[0]);

                    if (mStopDownload) {
                        mDownloadComplete = true;
                        yield break;
                    }
                }


                mNowDownloadOKCount++;
                // E.g. with 5 bundles, the third one finished gives 0.2 + 3 × 0.12 = 0.56.
                loadingBar.value = LOADING_PROGRESS[0] + LOADING_PROGRESS[1] + mNowDownloadOKCount * (LOADING_PROGRESS[2] / mDownloadList.Count);
            }

            mDownloadComplete = true;

            Localization.language = string.Empty;
            yield return StartCoroutine(Global.Instance.AssetBundleMgr.LoadBundle<TextAsset>("Localize/Localization.txt", false, false));
            Localization.LoadCSV(Global.Instance.AssetBundleMgr.GetObj<TextAsset>("Localize/Localization.txt"));

            // Automatically sets the used language
            UseSystemLangByDefault.CheckAndSet();

            labLoading.text = Localization.Get("NowLoading");
            // Kept in mAsync so OnGUI switches the bar to scene-load progress.
            mAsync = Application.LoadLevelAsync("City");
            yield return mAsync;
        }
        else {

            Debug.Log("DownloadUpdate error:" + list_url + ":" + errmsg);
            // The error text itself goes through Localization.Get, so a matching key shows a
            // translated message.
            Global.Instance.ShowReloginMessageBox(Localization.Get("DowloadFailedErrorTitle"), Localization.Get("UpdateFileDownloadError") + Localization.Get(errmsg), "Again");
        }
    }

    void OnGUI() {


        // Scene loading takes priority; e.g. progress 0.5 gives 0.8 + 0.5 × 0.15 = 0.875.
        if (mAsync != null) {
            float p = LOADING_PROGRESS[0] + LOADING_PROGRESS[1] + LOADING_PROGRESS[2];
            loadingBar.value = mAsync.progress * LOADING_PROGRESS[3] + p;
        }
        else if (Global.Instance.AssetBundleMgr != null && Global.Instance.AssetBundleMgr.Download != null) {
            loadingBar.value = LOADING_PROGRESS[0] + LOADING_PROGRESS[1] + mNowDownloadOKCount * (LOADING_PROGRESS[2] / mDownloadList.Count);
            loadingBar.value += (LOADING_PROGRESS[2] / mDownloadList.Count) * Global.Instance.AssetBundleMgr.Download.progress;
        }


        if (Global.Instance.DebugMode) {
            // Test buttons show only while the bar is at 0, so the first click, whose LoginToGS
            // adds LOADING_PROGRESS[0], hides them.
            if (loadingBar.value == 0) {
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("User1 (test-udid)", GUILayout.Width(180),GUILayout.Height(60))) {
                    LoginToGS(0, "test-udid");
                }
                else if (GUILayout.Button("User2 (test-udid2)", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, "test-udid2");
                }
                else if (GUILayout.Button("User3 (test-udid3)", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, "test-udid3");
                }
                if (GUILayout.Button("User4 (test-udid4)", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, "test-udid4");
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                if (GUILayout.Button("User5 (test-udid5)", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, "test-udid5");
                }
                else if (GUILayout.Button("User6 (test-udid6)", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, "test-udid6");
                }
                else if (GUILayout.Button("User7 (test-udid7)", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, "test-udid7");
                }
                else if (GUILayout.Button("User8 (test-udid8)", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, "test-udid8");
                }
                GUILayout.EndHorizontal();

                if (GUILayout.Button("User9 (test-udid9)", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, "test-udid9");
                }


                GUILayout.BeginHorizontal();
                if (GUILayout.Button("My Device ID", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, UDID.mac());
                }

                if (GUILayout.Button("继承的 ID", GUILayout.Width(180), GUILayout.Height(60))) {
                    LoginToGS(0, UDID.ReadLocal());
                }
                GUILayout.EndHorizontal();

                if (GUILayout.Button("Clean Cache", GUILayout.Width(180), GUILayout.Height(60))) {
                    Caching.CleanCache();
                }
            }
        }
    }

    /// <summary>
    /// Login to GS, using the local udid unless in DebugMode
    /// </summary>
    /// <returns>Always <c>true</c>.</returns>
    /// <param name="utcnow">Utcnow.</param>
    /// <param name="account">User ID when DebugMode equal true</param>
    private bool LoginToGS(long utcnow = 0, string account = null) {
        // Resets event state, drops API calls queued by an earlier attempt and restarts the worker
        // stopped in Start, so a retry begins with an empty queue.
        EventManager.Relogined();
        Global.Instance.Server.ClearAllQueuedCall();
        Global.Instance.Server.SetApiCallWorkerStop(false);

        TimeStamp.Reset();
        // Outside DebugMode the account argument is ignored; in DebugMode it defaults to
        // test-udid.
        if (Global.Instance.DebugMode) {

            Global.Instance.UDID = account == null ? "test-udid" : account;

        }
        else {

            Global.Instance.UDID = UDID.ReadLocal();
        }

        Dictionary<string, object> _params = new Dictionary<string, object>();
        _params.Add("act", "login");
        // A new session password for each attempt; utcnow, zero except after a timeout reply, goes
        // into its RSA-encrypted form.
        Global.Instance.Cryptor.ResetPassword();

        _params.Add("pswd", Global.Instance.Cryptor.GetSessionPasswordEncryptedByRSA(utcnow));
        _params.Add("token",
            Global.Instance.Cryptor.Encrypt(Global.Instance.UDID)
        );
        // Empty when no key is saved, as after KeyNotMatchCallback deletes it.
        _params.Add("key", PlayerPrefs.GetString("LoginKey", string.Empty));
        _params.Add("version", CurrentBundleVersion.version.ToString());
        _params.Add("api", "1.0");
        _params.Add("os", SystemInfo.operatingSystem);
        _params.Add("build", "android");
        _params.Add("device", SystemInfo.deviceModel);
        _params.Add("screen", Screen.width + "x" + Screen.height);
        
        _params.Add("lng", UseSystemLangByDefault.CheckAndSet());

        Global.Instance.Server.SetPacketWaitTime(0.01f);
        Global.Instance.Server.ActMemberApi("login", _params, string.Empty);

        EventManager.Subscribe("Event.Login.Result", cbLoginComplate);
        loadingBar.value += LOADING_PROGRESS[0];
        labLoading.text = Localization.Get("Loading_Connect");

        return true;
    }

     void OnDisable() {
        EventManager.Unsubscribe("Event.Login.Result", cbLoginComplate);
        EventManager.Unsubscribe("Event.ChinaLogin.Result", cbChinaLoginComplate);
    }

    void cbChinaLoginComplate(EventManager.ResponseData res) {
        // Third element is the SDK user id and fourth the role name; the stored UDID becomes the
        // channel label, an underscore and the id.
        string id = res.data[2] as string;
        string role = res.data[3] as string;
        PlayerPrefs.SetString("UDID", LJSDK.Instance.getChannelLabel() +"_"+ id);
        PlayerPrefs.Save();
        LoginToGS(0, LJSDK.Instance.getChannelLabel() + "_" + id);
        // The same id and role are reported to the SDK for three events in a row.
        LJSDK.Instance.setExtData(
        "enterServer",id , "星舰战争"+ role, 1, 1, "星舰战争全球全服", 0, 1, "无帮派"  );
        LJSDK.Instance.setExtData(
        "createRole", id , "星舰战争" + role, 1, 1, "星舰战争全球全服", 0, 1, "无帮派"  );
        LJSDK.Instance.setExtData(
        "levelUp", id , "星舰战争" + role, 1, 1, "星舰战争全球全服", 0, 1, "无帮派");
    }
}
