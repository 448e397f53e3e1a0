// Stand-in for the Unity engine (UnityEngine): Transform, the position/rotation/scale hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 lpos = Vector3.zero, lscale = Vector3.one;
        Quaternion lrot = Quaternion.identity;

        public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }

        public Vector3 position
        {
            get { return parentT == null ? lpos : parentT.TransformPoint(lpos); }
            set { lpos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? lrot : parentT.rotation * lrot; }
            set { lrot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// This stub multiplies the scales axis by axis. Unity's lossyScale also takes the parents'
        /// rotations into account, so the two differ under a rotated, unevenly scaled parent.
        /// </summary>
        public Vector3 lossyScale { get { return parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = lpos + lrot * Vector3.Scale(lscale, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Unscale(Quaternion.Inverse(lrot) * (p - lpos), lscale);
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        static Vector3 Unscale(Vector3 v, Vector3 s) { return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z)); }

        // As Unity, the world pose stays.
        public Transform parent
        {
            get { return parentT; }
            set
            {
                Transform p = value;
                if (ReferenceEquals(p, parentT)) return;
                for (Transform t = p; t != null; t = t.parentT)
                    if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a Transform a child of itself or of its own child."); return; }
                Vector3 wp = position, ws = lossyScale;
                Quaternion wr = rotation;
                bool before = go.activeInHierarchy;
                parentT?.children.Remove(this);
                parentT = p;
                p?.children.Add(this);
                position = wp;
                rotation = wr;
                lscale = p == null ? ws : Unscale(ws, p.lossyScale);
                go.ActiveChanged(before);
            }
        }

        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, whereas Unity
        /// throws its own UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // A name, or a path "a/b" of names of children below this one.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string seg in name.Split('/'))
            {
                if (seg.Length == 0) continue;
                t = t.children.Find(c => c.name == seg);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir);
        }
        public void Translate(Vector3 translation) { position = position + rotation * translation; }
        public void Rotate(Vector3 eulerAngles) { lrot = lrot * Quaternion.Euler(eulerAngles); }
    }
}
