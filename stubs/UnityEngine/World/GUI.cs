// Stand-in for Unity's immediate-mode GUI types used by the game: GUI (skin, DrawTexture), GUISkin, GUIStyle and
// GUIContent. Written from Unity's documented behaviour. Nothing is drawn; text is measured with a plain
// fixed advance per character (there are no font metrics here).
namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; } = "";
    }

    public class GUIStyle
    {
        /// <summary>0 means the default size (13 pixels).</summary>
        public int fontSize { get; set; }

        // Each character advances 0.6 of the font size; each line is 1.2 font sizes high.
        public Vector2 CalcSize(GUIContent content)
        {
            float size = fontSize > 0 ? fontSize : 13f;
            string[] lines = (content?.text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
            return new Vector2(Mathf.Ceil(longest * size * 0.6f), Mathf.Ceil(lines.Length * size * 1.2f));
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        static GUISkin skinValue;
        public static GUISkin skin
        {
            get { return skinValue ? skinValue : (skinValue = ScriptableObject.CreateInstance<GUISkin>()); }
            set { skinValue = value; }
        }

        /// <summary>Stand-in only: what DrawTexture was given, for the host that sends OnGUI (it clears the list first).</summary>
        public static readonly System.Collections.Generic.List<(Rect position, Texture image)> Drawn = new System.Collections.Generic.List<(Rect, Texture)>();

        /// <summary>Draws nothing here: the call is kept in Drawn.</summary>
        public static void DrawTexture(Rect position, Texture image) { Drawn.Add((position, image)); }
    }
}
