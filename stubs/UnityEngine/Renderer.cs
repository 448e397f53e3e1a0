// Stand-in for the Unity engine (UnityEngine): Renderer and MeshRenderer, plain state (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] bool instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = new Material[] { value }; instanced = false; }
        }
        // As Unity: the first access copies the shared materials into this renderer's own instances.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    Material[] own = new Material[shared.Length];
                    for (int i = 0; i < shared.Length; i++)
                        if (shared[i] != null) own[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                    shared = own;
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
