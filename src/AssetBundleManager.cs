using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The bundles of the update list. Each list line is
/// "&lt;bundle file&gt;\t&lt;version&gt;\t&lt;predownload 1|0&gt;\t&lt;asset path&gt;...", lines starting with '#'
/// are comments. A bundle is downloaded from the update root once and kept until Unload.
/// </summary>
public class AssetBundleManager {
	private class BundleInfo {
		public string file;
		public int version;
		public bool preDownload;
		public List<string> assets = new List<string>();
	}

	private string mRootUrl;
	private List<BundleInfo> mList = new List<BundleInfo>();
	private Dictionary<string, BundleInfo> mByAsset = new Dictionary<string, BundleInfo>();
	private Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();
	private Dictionary<string, UnityEngine.Object> mObjects = new Dictionary<string, UnityEngine.Object>();

	// The highest bundle version of the list.
	public int MaxVersion = 0;
	// The bundle download in flight, else null.
	public WWW Download = null;
	// Whether the last LoadBundle succeeded.
	public bool DownloadOK = false;

	// Lines that are not in the list's format are skipped, so a list that is no list has Count() 0.
	public AssetBundleManager(string rootUrl, byte[] updateList) {
		mRootUrl = rootUrl;
		string text = updateList == null ? string.Empty : Encoding.UTF8.GetString(updateList).TrimStart('\uFEFF');
		foreach (string raw in text.Split('\n')) {
			string line = raw.TrimEnd('\r');
			string[] f = line.Split('\t');
			BundleInfo info = new BundleInfo();
			if (line.Length == 0 || line[0] == '#' || f.Length < 4 || !int.TryParse(f[1], out info.version)) {
				continue;
			}
			info.file = f[0];
			info.preDownload = f[2] == "1";
			for (int i = 3; i < f.Length; ++i) {
				if (f[i].Length > 0) {
					info.assets.Add(f[i]);
					mByAsset[f[i]] = info;
				}
			}
			mList.Add(info);
			MaxVersion = Math.Max(MaxVersion, info.version);
		}
		Debug.Log("Update list " + rootUrl + ": " + mList.Count + " bundles, max version " + MaxVersion);
	}

	public int Count() {
		return mList.Count;
	}

	// Bundle file → its asset paths, for the bundles marked predownload.
	public Dictionary<string, List<string>> getAllPreDownloadBundle() {
		Dictionary<string, List<string>> ret = new Dictionary<string, List<string>>();
		foreach (BundleInfo info in mList) {
			if (info.preDownload && info.assets.Count > 0) {
				ret[info.file] = info.assets;
			}
		}
		return ret;
	}

	public bool IsExist(string path) {
		return FindBundle(path) != null;
	}

	// The bundle listing path, else one listing it with an extension ("UI/Form" for "UI/Form.prefab").
	private BundleInfo FindBundle(string path) {
		BundleInfo info;
		if (path == null) {
			return null;
		}
		if (mByAsset.TryGetValue(path, out info)) {
			return info;
		}
		foreach (KeyValuePair<string, BundleInfo> kv in mByAsset) {
			if (Path.ChangeExtension(kv.Key, null) == path) {
				return kv.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Downloads the bundle holding path unless it is held already; then, unless downloadOnly,
	/// loads the asset as T for GetObj. A failed download shows the relogin box unless silent.
	/// Sets DownloadOK.
	/// </summary>
	public IEnumerator LoadBundle<T>(string path, bool downloadOnly, bool silent) where T : UnityEngine.Object {
		DownloadOK = false;
		BundleInfo info = FindBundle(path);
		string err = null;
		if (info == null) {
			err = "no bundle holds " + path;
		} else if (!mBundles.ContainsKey(info.file)) {
			Download = new WWW(mRootUrl + info.file);
			yield return Download;
			err = Keep(info, Download);
			Download = null;
		}
		if (!string.IsNullOrEmpty(err)) {
			Debug.LogError("LoadBundle " + path + ": " + err);
			if (!silent) {
				Global.Instance.ShowReloginMessageBox(Localization.Get("DowloadFailedErrorTitle"), err, "Again");
			}
			yield break;
		}
		if (!downloadOnly) {
			GetObj<T>(path);
		}
		DownloadOK = true;
	}

	// The asset at path from its held bundle (loaded once), else null.
	public T GetObj<T>(string path) where T : UnityEngine.Object {
		UnityEngine.Object obj;
		if (mObjects.TryGetValue(path, out obj)) {
			return obj as T;
		}
		BundleInfo info = FindBundle(path);
		AssetBundle bundle;
		if (info == null || !mBundles.TryGetValue(info.file, out bundle)) {
			return null;
		}
		obj = bundle.Load(path, typeof(T));
		if (obj != null) {
			mObjects[path] = obj;
		}
		return obj as T;
	}

	// Keeps the bundle a finished download brought, then disposes the download. The error, else null.
	private string Keep(BundleInfo info, WWW download) {
		string err = download.error;
		if (string.IsNullOrEmpty(err)) {
			AssetBundle bundle = download.assetBundle;
			if (bundle == null) {
				err = info.file + " is not a bundle";
			} else {
				mBundles[info.file] = bundle;
				Debug.Log("Bundle downloaded: " + info.file);
			}
		}
		download.Dispose();
		return err;
	}

	// Like LoadBundle, at once: a bundle not held yet is downloaded blocking. Null when it fails.
	public T LoadBundleBlocked<T>(string path) where T : UnityEngine.Object {
		BundleInfo info = FindBundle(path);
		if (info != null && !mBundles.ContainsKey(info.file)) {
			WWW download = new WWW(mRootUrl + info.file);
			// A WWW runs on its own; MoveNext is false once it is done.
			while (download.MoveNext()) {
				Thread.Sleep(1);
			}
			string err = Keep(info, download);
			if (!string.IsNullOrEmpty(err)) {
				Debug.LogError("LoadBundleBlocked " + path + ": " + err);
				return null;
			}
		}
		return GetObj<T>(path);
	}

	// Unloads every held bundle; objects already loaded from them stay.
	public void Unload() {
		foreach (AssetBundle bundle in mBundles.Values) {
			bundle.Unload(false);
		}
		mBundles.Clear();
		mObjects.Clear();
	}
}
