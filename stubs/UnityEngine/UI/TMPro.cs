// Stand-in for the TextMesh Pro package (TMPro: TMP_Text, TextMeshPro, TextMeshProUGUI, TMP_FontAsset,
// TextContainer and their enums), for what src/TMPro does not hold: written from its documented API.
// The components hold their values; nothing is laid out or drawn.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100
    }

    public enum TextContainerAnchors { TopLeft = 0, Top = 1, TopRight = 2, Left = 3, Middle = 4, Right = 5, BottomLeft = 6, Bottom = 7, BottomRight = 8, Custom = 9 }

    public class TMP_FontAsset : ScriptableObject
    {
        Material materialValue;
        // The font's own material; a font asset loaded without one gets a plain one.
        public Material material
        {
            get { return materialValue != null ? materialValue : (materialValue = new Material(Shader.Find("TextMeshPro/Distance Field"))); }
            set { materialValue = value; }
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string textValue = "";
        [SerializeField] TMP_FontAsset fontValue;
        [SerializeField] Material sharedMaterial;
        Material instanceMaterial;

        public string text { get { return textValue; } set { textValue = value ?? ""; } }
        [field: SerializeField] public float fontSize { get; set; } = 36f;
        [field: SerializeField] public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        [field: SerializeField] public bool enableAutoSizing { get; set; }
        [field: SerializeField] public float fontSizeMin { get; set; } = 18f;
        [field: SerializeField] public float fontSizeMax { get; set; } = 72f;
        [field: SerializeField] public bool enableWordWrapping { get; set; } = true;
        [field: SerializeField] public float lineSpacing { get; set; }
        [field: SerializeField] public float characterSpacing { get; set; }
        [field: SerializeField] public bool richText { get; set; } = true;
        [field: SerializeField] public float outlineWidth { get; set; }
        [field: SerializeField] public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
        // TextOverflowModes is declared in src/TMPro (the game's assembly), so the stand-in holds the value as an Enum.
        public Enum OverflowMode { get; set; }

        // A new font brings its own material.
        public TMP_FontAsset font
        {
            get { return fontValue; }
            set { if (fontValue == value) return; fontValue = value; sharedMaterial = null; instanceMaterial = null; }
        }

        Material SharedMaterial
        {
            get
            {
                if (sharedMaterial != null) return sharedMaterial;
                return fontValue != null ? fontValue.material : defaultMaterial;
            }
        }

        // The shared material (the font's unless one was set).
        public override Material material
        {
            get { return SharedMaterial; }
            set { sharedMaterial = value; instanceMaterial = null; }
        }

        // This text's own material: made from the shared one the first time it is asked for.
        public Material fontMaterial
        {
            get
            {
                if (instanceMaterial == null) { instanceMaterial = new Material(SharedMaterial); sharedMaterial = instanceMaterial; }
                return instanceMaterial;
            }
            set { instanceMaterial = value; sharedMaterial = value; }
        }

        public void RecalculateMasking() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        // TextMeshPro requires a TextContainer, which Unity adds with it.
        void Awake() { if (GetComponent<TextContainer>() == null) gameObject.AddComponent<TextContainer>(); }
    }

    public class TextContainer : UIBehaviour
    {
        [field: SerializeField] public TextContainerAnchors anchorPosition { get; set; } = TextContainerAnchors.Middle;
    }
}
