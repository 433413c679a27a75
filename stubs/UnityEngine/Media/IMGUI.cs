// Stand-in for Unity's immediate-mode GUI (Unity engine): GUI.Label, GUIStyle, GUIStyleState,
// FontStyle and TextAnchor. Nothing is drawn; the last label is kept for the host to read.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic,
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight,
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>Host side: the text of the last label drawn, or null.</summary>
        public static string LastLabel { get; private set; }

        /// <summary>Host side: where the last label was drawn, in screen pixels.</summary>
        public static Rect LastLabelPosition { get; private set; }

        /// <summary>Host side: the style the last label was drawn with.</summary>
        public static GUIStyle LastLabelStyle { get; private set; }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            LastLabel = text;
            LastLabelPosition = position;
            LastLabelStyle = style;
        }
    }
}
