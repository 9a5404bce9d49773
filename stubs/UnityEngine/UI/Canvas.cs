// Stand-in for Unity's Canvas (UnityEngine) and GraphicRaycaster (UnityEngine.UI): written from Unity's
// documented behaviour. GraphicRaycaster finds the graphics of its canvas under a screen point; a
// screen-space-overlay canvas has its world units in screen pixels.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public RenderMode renderMode { get; set; }
        [field: SerializeField] public Camera worldCamera { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            Camera cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            Vector3[] corners = new Vector3[4];
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.rectTransform == null) continue;
                g.rectTransform.GetWorldCorners(corners);
                if (cam != null)
                    for (int c = 0; c < 4; c++) corners[c] = cam.WorldToScreenPoint(corners[c]);
                if (!Inside(corners, eventData.position)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = i, sortingOrder = canvas.sortingOrder,
                    distance = cam == null ? 0f : Vector3.Distance(cam.transform.position, g.transform.position),
                    screenPosition = eventData.position
                });
            }
        }

        // Whether p lies in the quad given by its corners in order (on the same side of every edge).
        static bool Inside(Vector3[] q, Vector2 p)
        {
            int sign = 0;
            for (int i = 0; i < 4; i++)
            {
                Vector3 a = q[i], b = q[(i + 1) % 4];
                float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                int s = cross > 0f ? 1 : cross < 0f ? -1 : 0;
                if (s == 0) continue;
                if (sign == 0) sign = s; else if (s != sign) return false;
            }
            return sign != 0;
        }
    }
}
