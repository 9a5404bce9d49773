using UnityEngine;

public class PolygonColliderCornerGizmo : MonoBehaviour {

    public int[] sideStarts = new int[] { -1, -1, -1, -1 };

    public float radius = 0.1f;

    Color[] colors = new Color[] { new Color(1f, 0f, 0f, 0.5f), new Color(0f, 1f, 0f, 0.5f), new Color(0f, 0f, 1f, 0.5f), new Color(1f, 1f, 0f, 0.5f) };

    // Marks the collider corner where each side starts (-1: not set) with a sphere in that side's colour.
    void OnDrawGizmos() {
        Vector2[] points = GetComponent<PolygonCollider2D>().points;
        for (int side = 0; side < sideStarts.Length; side++) {
            if (sideStarts[side] < 0 || sideStarts[side] >= points.Length) continue;
            Gizmos.color = colors[side];
            Gizmos.DrawSphere(transform.TransformPoint(points[sideStarts[side]]), radius);
        }
    }
}
