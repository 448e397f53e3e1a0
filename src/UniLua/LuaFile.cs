/*
 * Maps a script filename to a text asset and loads it from the asset bundle manager. The path is
 * the file's directory plus "/TxtedLua/" plus its base name with ".txt", so "scripts/main.lua"
 * becomes "scripts/TxtedLua/main.txt". Readable checks that same path.
 */
using System;
using System.IO;
using UnityEngine;

namespace UniLua
{
	internal class LuaFile
	{
		public LuaFile () {}

		public static FileLoadInfo OpenFile(string filename) {
			string path = Path.GetDirectoryName(filename).Replace('\\', '/');
            path = path + "/TxtedLua/"+ Path.GetFileNameWithoutExtension(filename) + ".txt";
            TextAsset asset = Global.Instance.AssetBundleMgr.LoadBundleBlocked<TextAsset>(path);
            if (asset == null) {
                throw new System.Exception("this file not a text type:" + filename);
            }
			// The asset's bytes are wrapped in a MemoryStream for FileLoadInfo.
			MemoryStream ms = new MemoryStream(asset.bytes);

            return new FileLoadInfo(ms);
		}

		public static bool Readable(string filename) {
			string path = Path.GetDirectoryName(filename).Replace('\\', '/');
			path = path + "/TxtedLua/" + Path.GetFileNameWithoutExtension(filename) + ".txt";
            return Global.Instance.AssetBundleMgr.IsExist(path);
		}
	}
}
