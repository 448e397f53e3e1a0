// Stand-in for the Unity engine (UnityEngine): Component, the base of everything attached to a GameObject.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Forwards every lookup to the GameObject held in go; transform and name give null when go is
    /// unset, while the other members dereference it.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go?.name; } set { if (go != null) go.name = value; } }
        public Animation animation { get { return go.GetComponent<Animation>(); } }
        public Renderer renderer { get { return go.GetComponent<Renderer>(); } }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
    }
}
