// Stand-in for the Unity engine (UnityEngine): engine enums (values as Unity's).
namespace UnityEngine
{
    /// <summary>
    /// Only the members used here, with Unity's numeric values.
    /// </summary>
    public enum KeyCode { Escape = 27, LeftShift = 304, LeftAlt = 308 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, Japanese = 22, ChineseSimplified = 40, ChineseTraditional = 41 }

    public enum LogType { Error, Warning = 2, Log }
    public enum FilterMode { Point }
    public enum CameraClearFlags { SolidColor = 2 }
    public enum RenderTextureFormat { Default }
    public enum RenderTextureReadWrite { Linear = 1 }
}
