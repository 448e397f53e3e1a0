// Stand-in for the Unity engine (UnityEngine): Texture and RenderTexture, plain state (no pixels).
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class RenderTexture : Texture
    {
        bool created;

        public bool Create() { created = true; return true; }
        public bool IsCreated() { return created; }

        /// <summary>
        /// This stub ignores depthBuffer, format, readWrite and antiAliasing, which Unity applies.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format,
            RenderTextureReadWrite readWrite, int antiAliasing)
        {
            return new RenderTexture { width = width, height = height };
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.created = false; }
    }
}
