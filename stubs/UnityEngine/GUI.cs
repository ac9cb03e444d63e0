// Stands in for Unity's immediate-mode GUI, used only by the game's debug OnGUI panels. Nothing is
// drawn: layout calls do nothing and buttons are never pressed.
using System;

namespace UnityEngine
{
    [Serializable]
    public class GUIStyle { }

    public sealed class GUILayoutOption { }

    public class GUISkin : ScriptableObject
    {
        [SerializeField] private GUIStyle m_box = new GUIStyle();
        [SerializeField] private GUIStyle[] m_CustomStyles = { new GUIStyle() };

        public GUIStyle box { get { return m_box; } set { m_box = value; } }
        public GUIStyle[] customStyles { get { return m_CustomStyles; } set { m_CustomStyles = value; } }
    }

    public static class GUI
    {
        static GUISkin s_Skin;

        public static GUISkin skin
        {
            // With no skin set, this returns a fresh GUISkin whose styles are empty. Unity gives
            // its built-in default skin with its styles set up.
            get { return s_Skin != null ? s_Skin : (s_Skin = new GUISkin()); }
            set { s_Skin = value; }
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        /// <summary>
        /// The width is dropped and the option holds no value. Unity's GUILayoutOption carries the
        /// size to the layout.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }
}
