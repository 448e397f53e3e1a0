// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI; nothing is drawn, a button is "clicked" by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<string> clicks = new List<string>();

        public static bool Button(Rect position, string text) { return Clicked(text); }
        internal static bool Clicked(string text) { return clicks.Remove(text); }
    }

    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }
}
