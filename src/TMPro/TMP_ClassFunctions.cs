/*
 * Enums and field-only structs shared by the text renderer: caret sides, masking and overflow
 * modes, tag parsing results, font face pairs, page bounds and sprite positions. The structs carry
 * no behaviour and are copied on assignment.
 */
using System;


namespace TMPro
{    
    public enum CaretPosition { None, Left, Right }
    public enum Compute_DistanceTransform_EventTypes { Processing, Completed }
    public enum MaskingOffsetMode { Percentage, Pixel }
    public enum MaskingTypes { MaskOff, MaskHard, MaskSoft }
    public enum TagUnits { Pixels, FontUnits, Percentage }
    /// <summary>
    /// Members after None are distinct bits, so they can be combined, for example NumericalValue |
    /// StringValue gives 3.
    /// </summary>
    public enum TagType { None = 0, NumericalValue = 1, StringValue = 2, ColorValue = 4 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page }
    public enum TextureMappingOptions { Character, Line, Paragraph, MatchAspect }
    /// <summary>
    /// DontRender is 0 while Render sets all eight low bits, 0xFF or 255.
    /// </summary>
    public enum TextRenderFlags { DontRender, Render = 0xFF }
    public enum TMP_TextElementType { Character, Sprite }

    /// <summary>
    /// Locates a span in text by its start index and length, together with a hash code.
    /// </summary>
    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }


    public struct XML_TagAttribute
    {
        public int nameHashCode;
        public TagType valueType;
        public int valueStartIndex;
        public int valueDecimalIndex;
        public int valueLength;
        public int valueHashCode;
    }


    /// <summary>
    /// Serializable so Unity can store a regular and italic font asset pair in saved data.
    /// </summary>
    [Serializable]
    public struct TMP_FontWeights
    {
        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }

    
    /// <summary>
    /// A page's first and last character indexes and its vertical metrics.
    /// </summary>
    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }

    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }
}
