// Stand-in for the Unity engine (UnityEngine): Resources (a folder), AssetBundle (a zip) and WWW (HttpClient).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>
        /// This reads files from a folder on disk, not built resources. An exact file name wins,
        /// and otherwise the first file in that folder whose name without extension matches is
        /// used. Each file is loaded once and cached, and a miss gives null.
        /// </summary>
        public static Object Load(string path)
        {
            string full = Path.Combine(Host.ResourcesFolder, path), file = full;
            if (!File.Exists(file))
            {
                string dir = Path.GetDirectoryName(full);
                file = Directory.Exists(dir) ? Array.Find(Directory.GetFiles(dir), f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) : null;
                if (file == null) return null;
            }
            if (!cache.TryGetValue(file, out Object o)) cache[file] = o = Prefab.LoadAsset(file, File.ReadAllBytes(file));
            return o;
        }
    }

    // A zip archive whose entry names are asset paths.
    public class AssetBundle : Object
    {
        ZipArchive zip;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            // This reads a zip archive, not Unity's bundle format; data that is no zip logs an
            // error and gives null.
            try { return new AssetBundle { zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read) }; }
            catch (InvalidDataException) { Debug.LogError("AssetBundle: the data is not a bundle"); return null; }
        }

        ZipArchiveEntry Entry(string name)
        {
            if (zip == null) return null;
            // Names match ignoring case, first against the full entry path, then against the bare
            // file name or the path without its extension.
            foreach (ZipArchiveEntry e in zip.Entries) if (string.Equals(e.FullName, name, StringComparison.OrdinalIgnoreCase)) return e;
            foreach (ZipArchiveEntry e in zip.Entries)
                if (string.Equals(Path.GetFileNameWithoutExtension(e.FullName), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.ChangeExtension(e.FullName, null), name, StringComparison.OrdinalIgnoreCase)) return e;
            return null;
        }

        public Object Load(string name, Type type)
        {
            ZipArchiveEntry e = Entry(name);
            if (e == null) return null;
            if (!loaded.TryGetValue(e.FullName, out Object o))
            {
                var ms = new MemoryStream();
                using (Stream s = e.Open()) s.CopyTo(ms);
                loaded[e.FullName] = o = Prefab.LoadAsset(e.FullName, ms.ToArray());
            }
            return type.IsInstanceOfType(o) ? o : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) o.destroyed = true;
            loaded.Clear();
            zip?.Dispose();
            zip = null;
            destroyed = true;
        }
    }

    // A GET over HttpClient on a background task.
    public class WWW : IEnumerator, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        volatile float prog;
        string err;
        byte[] data;
        AssetBundle bundle;

        public WWW(string url)
        {
            Task.Run(() => Fetch(url));
        }

        async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage resp = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    long? length = resp.Content.Headers.ContentLength;
                    var ms = new MemoryStream();
                    using (Stream s = await resp.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        var buf = new byte[65536];
                        int n;
                        while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0)
                        {
                            ms.Write(buf, 0, n);
                            if (length > 0) prog = Math.Min(0.99f, (float)ms.Length / length.Value);
                        }
                    }
                    data = ms.ToArray();
                }
            }
            catch (Exception e) { err = e.Message; }
            prog = 1f;
            done = true;
        }

        // A coroutine runs it nested: it waits while the download runs.
        public object Current { get { return null; } }
        public bool MoveNext() { return !done; }
        public void Reset() { }
        public float progress { get { return prog; } }
        public string error { get { return done ? err : null; } }
        public AssetBundle assetBundle { get { return bundle ??= done && data != null ? AssetBundle.CreateFromMemoryImmediate(data) : null; } }
        public void Dispose() { cancel.Cancel(); }

        // Form-URL encoding as Unity's: UTF-8, '+' for a space, "%xx" (lower case) for the rest that is not plain.
        public static string EscapeURL(string s)
        {
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == ' ') sb.Append('+');
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
                else sb.Append((char)b);
            }
            return sb.ToString();
        }
    }
}
