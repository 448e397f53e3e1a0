// Stand-in for the Unity engine (UnityEngine): Material, Shader and Skybox; values kept per property name.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shader.Find makes and caches a Shader for any name, so it never gives null the way Unity
    /// does for an unknown shader. Material keeps its values in a dictionary keyed by kind prefix
    /// and property name.
    /// </summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader s;
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<string, object>(source.values);
        }

        public Shader shader { get; set; }

        T Get<T>(string key) { object v; return values.TryGetValue(key, out v) ? (T)v : default(T); }
        public void SetTexture(string propertyName, Texture texture) { values["tex:" + propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>("tex:" + propertyName); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { values["off:" + propertyName] = offset; }
        public void SetFloat(string propertyName, float value) { values["float:" + propertyName] = value; }
        public float GetFloat(string propertyName) { return Get<float>("float:" + propertyName); }
    }

    public class Skybox : Behaviour
    {
    }
}
