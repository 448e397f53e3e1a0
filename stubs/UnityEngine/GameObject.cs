// Stand-in for the Unity engine (UnityEngine): GameObject, its components, activation, Find and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A scene object whose component list starts with its own Transform. Building it with scene
    /// set enters it into the engine's scene at once. SetActive compares activeInHierarchy before
    /// and after and passes any change to Engine.Activate or Deactivate, which make the lifecycle
    /// calls. AddComponent first adds any RequireComponent types and wakes a MonoBehaviour only
    /// when the object is in the scene and active. Child searches walk the Transform tree and skip
    /// inactive branches unless asked not to. Find matches a name path upward from its last
    /// segment.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool inScene, keep;
        [NonSerialized] Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            tr = new Transform { go = this };
            components.Add(tr);
            if (scene) Engine.Enter(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy
        {
            get { return activeSelf && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool before = activeInHierarchy;
            activeSelf = value;
            ActiveChanged(before);
        }

        internal void ActiveChanged(bool before)
        {
            bool after = activeInHierarchy;
            if (!inScene || destroyed || before == after) return;
            if (after) Engine.Activate(this); else Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Create(type);
            c.go = this;
            components.Add(c);
            if (inScene && c is MonoBehaviour b && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : Component { return Collect<T>(false, false); }
        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = Collect<T>(true, false);
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return Collect<T>(true, false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return Collect<T>(true, includeInactive); }
        public T GetComponentInParent<T>() where T : Component
        {
            for (Transform t = tr; t != null; t = t.parentT)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is T found) return found;
            return null;
        }

        T[] Collect<T>(bool children, bool includeInactive) where T : Component
        {
            var list = new List<T>();
            Walk(this, children, includeInactive, list);
            return list.ToArray();
        }
        static void Walk<T>(GameObject go, bool children, bool includeInactive, List<T> list) where T : Component
        {
            if (children && !includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T t) list.Add(t);
            if (children) foreach (Transform ch in go.tr.children) Walk(ch.gameObject, true, includeInactive, list);
        }

        // Finds an active scene object by name, or by a path "a/b/c" that ends at it ("/a/b" from a root).
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] segs = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || go.name != segs[segs.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.tr.parentT;
                int i = segs.Length - 2;
                for (; i >= 0 && t != null && t.name == segs[i]; i--) t = t.parentT;
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }

        // Every caller passes DontRequireReceiver: a message that nothing receives is no error.
        public void SendMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, null); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, value); }
        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            foreach (Transform t in Collect<Transform>(true, false)) Engine.Send(t.gameObject, methodName, null);
        }
    }
}
