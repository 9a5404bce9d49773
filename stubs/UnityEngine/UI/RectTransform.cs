// Stand-in for Unity's RectTransform: written from Unity's documented behaviour.
// The rectangle is computed from the anchors, pivot and sizeDelta against the parent's rectangle;
// anchoredPosition is the pivot's offset from the anchor reference point, kept in localPosition.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        internal RectTransform() { }

        Rect ParentRect { get { RectTransform p = parent as RectTransform; return p == null ? Rect.zero : p.rect; } }

        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(pr.x + pr.width * Mathf.LerpUnclamped(anchorMinValue.x, anchorMaxValue.x, pivotValue.x),
                                   pr.y + pr.height * Mathf.LerpUnclamped(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentRect.size;
                Vector2 size = Vector2.Scale(ps, anchorMaxValue - anchorMinValue) + sizeDeltaValue;
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 p = localPosition; return new Vector2(p.x, p.y) - AnchorReference; }
            set { Vector2 r = AnchorReference; localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
        }
        public Vector2 anchorMin { get { return anchorMinValue; } set { Change(() => anchorMinValue = value); } }
        public Vector2 anchorMax { get { return anchorMaxValue; } set { Change(() => anchorMaxValue = value); } }
        public Vector2 pivot { get { return pivotValue; } set { Change(() => pivotValue = value); } }
        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { Change(() => sizeDeltaValue = value); } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDeltaValue, pivotValue); }
            set
            {
                Vector2 offset = value - offsetMin;
                Vector2 pos = anchoredPosition + Vector2.Scale(offset, Vector2.one - pivotValue);
                sizeDelta = sizeDeltaValue - offset;
                anchoredPosition = pos;
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue); }
            set
            {
                Vector2 offset = value - offsetMax;
                Vector2 pos = anchoredPosition + Vector2.Scale(offset, pivotValue);
                sizeDelta = sizeDeltaValue + offset;
                anchoredPosition = pos;
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = sizeDeltaValue;
            sd[i] = size - ParentRect.size[i] * (anchorMaxValue[i] - anchorMinValue[i]);
            sizeDelta = sd;
        }

        // Corners in world space: bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null or short array throws here, whereas Unity logs an error and returns.
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        // Applies a layout change while this rectangle and those below it keep their anchored positions, as in Unity.
        void Change(Action apply)
        {
            List<KeyValuePair<RectTransform, Vector2>> keep = new List<KeyValuePair<RectTransform, Vector2>>();
            Collect(this, keep);
            apply();
            foreach (KeyValuePair<RectTransform, Vector2> k in keep) k.Key.anchoredPosition = k.Value;
        }
        static void Collect(Transform t, List<KeyValuePair<RectTransform, Vector2>> keep)
        {
            if (t is RectTransform rt) keep.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.anchoredPosition));
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), keep);
        }
    }
}
