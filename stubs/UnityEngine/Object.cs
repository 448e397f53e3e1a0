// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object; Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        [NonSerialized] int id;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { if (id == 0) id = ++lastId; return id; }
        public override int GetHashCode() { return GetInstanceID(); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = Alive(a), aliveB = Alive(b);
            return aliveA && aliveB ? ReferenceEquals(a, b) : aliveA == aliveB;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // A child object marks its whole root hierarchy as kept, with no warning; Unity warns
            // that this works only for root GameObjects.
            if (Alive(go)) go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            return all.Length > 0 ? (T)all[0] : null;
        }
        // The array's element type is `type`, as Unity's (so `as T[]` works).
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array a = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
            return (Object[])a;
        }

        public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

        // ---- deep copy of a hierarchy; references into the copied hierarchy are remapped to the copy ----
        static readonly object Skip = new object();

        static Object Clone(Object original, bool pose, Vector3 position, Quaternion rotation)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // An object that is neither a GameObject nor a Component is copied field by field
                // here, so reference fields such as arrays and lists stay shared with the original
                // and the name is kept; Unity's Instantiate copies the serialized data and adds
                // "(Clone)" to the name.
                Object copy = (Object)original.MemberwiseClone();
                copy.id = 0;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> p in map)
                if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, c.GetType(), map);
            if (pose) { root.transform.localPosition = position; root.transform.localRotation = rotation; }
            Engine.Enter(root);
            return original is Component oc ? map[oc] : root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            go.activeSelf = src.activeSelf; go.layer = src.layer; go.tag = src.tag;
            Transform s = src.transform, d = go.transform;
            d.localPosition = s.localPosition; d.localRotation = s.localRotation; d.localScale = s.localScale;
            map[src] = go; map[s] = d;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Create(c.GetType());
                copy.go = go;
                if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in s.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentT = d;
                d.children.Add(childCopy.transform);
            }
            return go;
        }

        internal static object Create(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // Copies the fields declared from `t` down to the engine's base classes (whose fields are bookkeeping): the
        // stand-in's own fields (its native state), and elsewhere what the engine serializes, public or [SerializeField]
        // fields of serializable types. Every other field of the copy keeps the value its own construction gave it.
        static void CopyFields(object src, object dst, Type t, Dictionary<Object, Object> map, int depth = 0)
        {
            for (; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly != typeof(Object).Assembly && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Serializable(f.FieldType))) continue;
                    object v = CopyValue(f.GetValue(src), map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        // Primitives, enums, strings, engine objects, the stand-in's and [Serializable] non-generic types, and arrays and
        // lists of these; not delegates, nor System's collections.
        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            bool system = t.Namespace != null && t.Namespace.StartsWith("System");
            return !system && !typeof(Delegate).IsAssignableFrom(t) && (t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy; Unity's serializer instead gives a null list,
            // or a null field of a [Serializable] class, a new empty instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Delegate) return Skip;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 8) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, depth + 1); r.SetValue(e == Skip ? null : e, i); }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) { object c = CopyValue(e, map, depth + 1); l.Add(c == Skip ? null : c); }
                return l;
            }
            // Deep: structs, [Serializable] classes and the engine's own state classes; other objects are shared.
            bool system = t.Namespace != null && t.Namespace.StartsWith("System");
            if (system || !(t.IsValueType || t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false))) return v;
            object copy = t.IsValueType ? v : Create(t);
            CopyFields(v, copy, t, map, depth + 1);
            return copy;
        }
    }
}
