using UnityEngine;

public class PolygonColliderCornerGizmo : MonoBehaviour {

    public int[] sideStarts = new int[] { -1, -1, -1, -1 };

    public float radius = 0.1f;

    Color[] colors = new Color[] { new Color(1f, 0f, 0f, 0.5f), new Color(0f, 1f, 0f, 0.5f), new Color(0f, 0f, 1f, 0.5f), new Color(1f, 1f, 0f, 0.5f) };
}
