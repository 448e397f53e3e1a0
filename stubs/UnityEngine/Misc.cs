// Stand-in for the Unity engine (UnityEngine): message options, SerializeField, RequireComponent and the Android bridge (inert but for the device locale).
using System;

namespace UnityEngine
{
    public enum SendMessageOptions { DontRequireReceiver = 1 }

    // Instantiate copies a non-public field of a script only when it carries this.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    // On the desktop there is no Java: calls do nothing and return default values, except the device locale
    // (java.util.Locale.getDefault().toString(), e.g. "zh_CN"), taken from Host.Language.
    public class AndroidJavaObject : IDisposable
    {
        readonly string cls;
        public AndroidJavaObject(string className, params object[] args) { cls = className; }
        public T Call<T>(string methodName, params object[] args)
        {
            return cls == "java.util.Locale" && methodName == "toString" && typeof(T) == typeof(string) ? (T)(object)Locale() : default(T);
        }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            return cls == "java.util.Locale" && methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(cls) : default(T);
        }
        static string Locale()
        {
            switch (Host.Language) {
                case SystemLanguage.Chinese: return "zh";
                case SystemLanguage.ChineseSimplified: return "zh_CN";
                case SystemLanguage.ChineseTraditional: return "zh_TW";
                case SystemLanguage.Japanese: return "ja_JP";
                case SystemLanguage.French: return "fr_FR";
                default: return "en_US";
            }
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
