// Stand-in for the Unity engine (UnityEngine): prefab files (JSON) loaded as template GameObjects, and asset loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Prefab
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // A template: outside the scene, never awakened, not found by Find; Object.Instantiate makes live copies.
        public static GameObject Load(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                var pending = new List<KeyValuePair<object, JsonElement>>();
                GameObject root = Build(doc.RootElement, null, pending);
                foreach (KeyValuePair<object, JsonElement> p in pending) SetMembers(p.Key, p.Value, root);
                return root;
            }
        }

        // An asset file or bundle entry: a ".prefab" is a template GameObject, anything else a TextAsset.
        internal static Object LoadAsset(string fileName, byte[] data)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            if (!fileName.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) return new TextAsset(data) { name = name };
            GameObject go = Load(TextAsset.Decode(data));
            if (go.name == "") go.name = name;
            return go;
        }

        static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<object, JsonElement>> pending)
        {
            var go = new GameObject(Str(e, "name") ?? "", false);
            if (e.TryGetProperty("active", out JsonElement a)) go.activeSelf = a.GetBoolean();
            if (e.TryGetProperty("layer", out JsonElement l)) go.layer = l.GetInt32();
            go.tag = Str(e, "tag") ?? go.tag;
            Transform t = go.transform;
            if (e.TryGetProperty("position", out JsonElement p)) t.localPosition = (Vector3)Convert(p, typeof(Vector3), null);
            if (e.TryGetProperty("rotation", out JsonElement r)) t.localRotation = (Quaternion)Convert(r, typeof(Quaternion), null);
            if (e.TryGetProperty("scale", out JsonElement s)) t.localScale = (Vector3)Convert(s, typeof(Vector3), null);
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type type = FindType(Str(c, "type"));
                    if (type == null) { Debug.LogError("Prefab: unknown component type " + Str(c, "type")); continue; }
                    Component comp = go.AddComponent(type);
                    if (c.TryGetProperty("fields", out JsonElement f)) pending.Add(new KeyValuePair<object, JsonElement>(comp, f));
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement c in children.EnumerateArray()) Build(c, t, pending);
            return go;
        }

        static string Str(JsonElement e, string key)
        {
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        internal static Type FindType(string name)
        {
            if (name == null) return null;
            if (types.TryGetValue(name, out Type found)) return found;
            for (int pass = 0; pass < 2 && found == null; pass++)
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] all;
                    try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                    foreach (Type t in all)
                        if (t != null && (t.FullName == name || t.Name == name) && (found == null || typeof(Component).IsAssignableFrom(t))) found = t;
                }
                if (found == null && pass == 0) // assemblies not loaded yet: load what the loaded ones reference
                    foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                        foreach (AssemblyName r in asm.GetReferencedAssemblies())
                            try { Assembly.Load(r); } catch (Exception) { }
            }
            if (found != null) types[name] = found;
            return found;
        }

        // Public fields and settable public properties.
        static void SetMembers(object target, JsonElement fields, GameObject root)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                bool set = false;
                for (Type t = target.GetType(); t != null && !set; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    if (f != null)
                    {
                        f.SetValue(target, Convert(p.Value, f.FieldType, root));
                        set = true;
                        continue;
                    }
                    PropertyInfo pr = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    if (pr != null && pr.GetSetMethod() != null)
                    {
                        pr.SetValue(target, Convert(p.Value, pr.PropertyType, root));
                        set = true;
                    }
                }
                if (!set) Debug.LogWarning("Prefab: " + target.GetType().Name + " has no field " + p.Name);
            }
        }

        static object Convert(JsonElement v, Type type, GameObject root)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return v.GetBoolean();
                case JsonValueKind.String:
                    return type.IsEnum ? Enum.Parse(type, v.GetString(), true) : v.GetString();
                case JsonValueKind.Number:
                    if (type.IsEnum) return Enum.ToObject(type, v.GetInt64());
                    return type == typeof(object) ? v.GetDouble() : System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
                case JsonValueKind.Array:
                    return ConvertArray(v, type, root);
            }
            if (v.TryGetProperty("ref", out JsonElement path)) return Resolve(path.GetString(), type, root);
            object o = type.IsValueType ? Activator.CreateInstance(type) : Object.Create(type);
            SetMembers(o, v, root);
            return o;
        }

        static object ConvertArray(JsonElement v, Type type, GameObject root)
        {
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Quaternion) || type == typeof(Color) || type == typeof(Rect))
            {
                var f = new float[4];
                int n = 0;
                foreach (JsonElement x in v.EnumerateArray()) if (n < 4) f[n++] = x.GetSingle();
                if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
                if (type == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
                if (type == typeof(Quaternion)) return new Quaternion(f[0], f[1], f[2], f[3]);
                if (type == typeof(Rect)) return new Rect(f[0], f[1], f[2], f[3]);
                return new Color(f[0], f[1], f[2], n > 3 ? f[3] : 1f);
            }
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
            var items = new List<object>();
            foreach (JsonElement x in v.EnumerateArray()) items.Add(Convert(x, element, root));
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var list = (IList)Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(element) : type);
            foreach (object x in items) list.Add(x);
            return list;
        }

        // "Root/Child/..." from the prefab's root, as the field's type wants it.
        static object Resolve(string path, Type type, GameObject root)
        {
            string[] segs = path.Split('/');
            Transform t = segs[0] == root.name ? root.transform : null;
            for (int i = 1; i < segs.Length && t != null; i++) t = t.Find(segs[i]);
            if (t == null) { Debug.LogWarning("Prefab: no object at " + path); return null; }
            if (type == typeof(Transform)) return t;
            if (typeof(Component).IsAssignableFrom(type)) return t.gameObject.GetComponent(type);
            return t.gameObject;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
        public string text { get { return Decode(data); } }
        public byte[] bytes { get { return data; } }
        internal static string Decode(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }
}
