// Stand-in for Unity's TextMesh, Font, TextAnchor and FontStyle: written from Unity's documented behaviour.
// Nothing is drawn: the text mesh keeps its text and settings.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public sealed class Font : Object
    {
        Material fontMaterial;

        // A blank placeholder font.
        Font() { }
        public Font(string name) { this.name = name; }

        public Material material
        {
            get { return fontMaterial ?? (fontMaterial = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" }); }
            set { fontMaterial = value; }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        [field: SerializeField] public string text { get; set; } = "";
        [field: SerializeField] public Font font { get; set; }
        [field: SerializeField] public int fontSize { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
    }
}
