// Stand-in for Unity's immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIContent, GUIUtility, TextAnchor, FontStyle): styles hold their values; nothing is drawn and no control is edited; a button is pressed only when a test clicks its text (GUI.ClickForTest) for the next GUI pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public class GUIContent
    {
        public string text { get; set; }
        public GUIContent(string text) { this.text = text ?? ""; }
    }

    public class GUIStyle
    {
        public string name { get; set; } = "";
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        // Estimated with a fixed glyph size: about 0.6 em wide and 1.2 em high per line (13 when fontSize is 0, as Unity's default).
        public Vector2 CalcSize(GUIContent content)
        {
            float em = fontSize > 0 ? fontSize : 13f;
            string[] lines = (content != null && content.text != null ? content.text : "").Split('\n');
            int longest = 0;
            foreach (string l in lines) if (l.Length > longest) longest = l.Length;
            return new Vector2(Mathf.Ceil(longest * em * 0.6f), Mathf.Ceil(lines.Length * em * 1.2f));
        }
    }

    public sealed class GUISkin : Object
    {
        readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>(System.StringComparer.OrdinalIgnoreCase);
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s;
            if (!m_Styles.TryGetValue(styleName, out s)) m_Styles[styleName] = s = new GUIStyle { name = styleName };
            return s;
        }
        public GUIStyle label { get { return GetStyle("Label"); } }
        public GUIStyle button { get { return GetStyle("Button"); } }
    }

    public static class GUI
    {
        static GUISkin s_Skin;
        public static GUISkin skin { get { return s_Skin ?? (s_Skin = new GUISkin()); } set { s_Skin = value; } }
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        // A button reports a click only when a test clicked its text for this frame's GUI pass.
        static readonly List<string> s_Clicks = new List<string>();
        public static void ClickForTest(string text) { s_Clicks.Add(text); }
        internal static void EndGUIPass() { s_Clicks.Clear(); }
        public static bool Button(Rect position, string text) { return s_Clicks.Remove(text); }
        public static string TextField(Rect position, string text) { return text; }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return selected; }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }

    public static class GUIUtility
    {
        // The clipboard is kept in memory.
        public static string systemCopyBuffer { get; set; } = "";
    }
}
