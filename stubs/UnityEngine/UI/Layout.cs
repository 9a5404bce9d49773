// Stand-in for Unity's UI layout and effect components (UnityEngine.RectOffset; UnityEngine.UI: ScrollRect,
// LayoutGroup, GridLayoutGroup, BaseMeshEffect, Shadow, Outline): written from Unity's documented API.
// They hold their values; no layout is run and nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        [field: SerializeField] public int left { get; set; }
        [field: SerializeField] public int right { get; set; }
        [field: SerializeField] public int top { get; set; }
        [field: SerializeField] public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [field: SerializeField] public RectTransform content { get; set; }
        /// <summary>
        /// Unlike Unity, setting a normalized position here only stores it and does not move the
        /// content, and moving the content does not change it.
        /// </summary>
        [field: SerializeField] public float horizontalNormalizedPosition { get; set; }
        [field: SerializeField] public float verticalNormalizedPosition { get; set; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [field: SerializeField] public RectOffset padding { get; set; } = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        [field: SerializeField] public Vector2 spacing { get; set; } = Vector2.zero;
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        [field: SerializeField] public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        [field: SerializeField] public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }
}
