/*
 * Builds a mesh that traces a polygon's outline as a band of quads, one per edge, and puts it on
 * this object's MeshFilter. The points come from the parent's PolygonCollider2D or mesh vertices,
 * depending on preferMesh, and only their x and y are used. Each edge is rotated onto the x axis
 * so that its band is a plain y offset with a mitred x shift at both ends; the result is then
 * rotated back. Widths are divided by the average of the x and y lossyScale, so the band keeps its
 * size in world units under scaling.
 */
using UnityEngine;

public class PolygonEdgeHighlight : MonoBehaviour {
    public float lineWidth = 0.25f;
    /// <summary>
    /// With lineWidth w and offset o, the band runs from −(w/2 − o) to +(w/2 + o) across the edge;
    /// the defaults 0.25 and −0.125 give −0.25 to 0, so the band lies entirely on one side of the
    /// edge.
    /// </summary>
    [Tooltip("negative for inside, positive for outside")]
    public float lineOffset = -0.125f;
    public bool generateAtStart = true;
    public bool preferMesh;
    /// <summary>
    /// A non-negative value sets the number of quads; edge i joins point i and point i+1.
    /// </summary>
    [Tooltip("-1 for no limit")]
    public int maxLines = -1;

    [HideInInspector]
    public bool generated;

    Transform myTransform;
    MeshRenderer myRenderer;

    Vector3[]  verts;
    Vector2[]   uvs;
    Vector3[] normals;
    int[]     tris;

    Vector2[] polyPoints;
    Vector3[] meshPoints;

    Mesh generatedMesh;

    // Use this for initialization
    void Awake () {
        // When generation is deferred the renderer is hidden until a later generate() call shows
        // it again.
        myTransform = transform;
        myRenderer = GetComponent<MeshRenderer>();
        if (!generateAtStart)
            setRendererActive(false);
        if(generateAtStart)
            generate();
    }

    public void setRendererActive(bool active)
    {
        myRenderer.enabled = active;
    }

    /// <summary>
    /// Rotates (x, y) counterclockwise by a radians about the origin.
    /// </summary>
    static void rotate(ref double x, ref double y, double a)
    {
        double newx = x * System.Math.Cos(a) - y * System.Math.Sin(a);
        double newy = x * System.Math.Sin(a) + y * System.Math.Cos(a);
        x = newx;
        y = newy;
    }

    static Vector3 rotated(double x, double y, double a)
    {
        rotate(ref x, ref y, a);
        return new Vector3((float)x, (float)y, 0);
    }

    /// <summary>
    /// Collider points take precedence over mesh points; if neither is set, x and y are left
    /// unchanged.
    /// </summary>
    void getPoint(int i, ref double x, ref double y)
    {
        if (polyPoints != null)
        {
            x = polyPoints[i].x;
            y = polyPoints[i].y;
        }
        else if (meshPoints != null)
        {
            x = meshPoints[i].x;
            y = meshPoints[i].y;
        }
    }

    int getNumPoints()
    {
        if (polyPoints != null)
            return polyPoints.Length;
        else if (meshPoints != null)
            return meshPoints.Length;
        return 0;
    }

    /// <summary>
    /// Reads from the parent, not from this object. With preferMesh set, mesh vertices are used and
    /// collider points are the fallback; otherwise the order is reversed.
    /// </summary>
    void getPointsBasedOnPreference()
    {
        PolygonCollider2D polyCollider = myTransform.parent.GetComponent<PolygonCollider2D>();
        MeshFilter meshFilter = myTransform.parent.GetComponent<MeshFilter>();
        if (preferMesh)
        {
            if (meshFilter != null)
            {
                Mesh mesh = meshFilter.mesh;
                if (mesh != null)
                    meshPoints = mesh.vertices;
            }
            if (meshPoints == null && polyCollider != null)
                polyPoints = polyCollider.points;
        }
        else
        {
            if (polyCollider != null)
                polyPoints = polyCollider.points;
            else if (meshFilter != null)
            {
                Mesh mesh = meshFilter.mesh;
                if (mesh != null)
                    meshPoints = mesh.vertices;
            }
        }
    }

    public void generate()
    {
        generated = true;
        myTransform = transform; // PolygonConstellation.Awake may call this before this object's Awake

        getPointsBasedOnPreference();

        Vector3 scale = myTransform.lossyScale;
        // For example, a scale of (2, 4) gives 3, so a 0.25 width becomes about 0.083 local units.
        double magnitude = ((double)scale.x + (double)scale.y) / 2;

        int numOriginalPoints = getNumPoints();
        int numLines = (maxLines >= 0) ? maxLines : numOriginalPoints;

        // Setup buffer (allocate)
        int numVertices = numLines * 2 * 2; // numLines * 4 verts per line
        verts = new Vector3[numVertices];
        int iVerts = 0;

        normals = new Vector3[numVertices];
        for (int i = 0; i < numVertices; ++i)
            normals[i] = Vector3.back;

        uvs = new Vector2[numVertices];
        int iUVs = 0;

        int numTris = numLines * 2 * 3; // numLines * 2 triangles per line * 3 verts per triangle
        tris = new int[numTris];
        int iTris = 0;

        verts = new Vector3[numVertices];

        for (int i = 0; i < numLines; ++i) // Create triangles for each line in this polygon
        {
            // Get points which determine how to shape this line
            int prev = i - 1;
            // prev, next and next_next wrap around the point list, so the last edge joins the last
            // point back to point 0.
            if (prev < 0)
                prev = numOriginalPoints - 1;
            int cur = i;
            int next = i + 1;
            if (next >= numOriginalPoints)
                next = 0;
            int next_next = i + 2;
            if (next_next >= numOriginalPoints)
                next_next -= numOriginalPoints;

            double prevx = 0, prevy = 0;
            getPoint(prev, ref prevx, ref prevy);

            double curx = 0, cury = 0;
            getPoint(cur, ref curx, ref cury);

            double nextx = 0, nexty = 0;
            getPoint(next, ref nextx, ref nexty);

            double next_nextx = 0, next_nexty = 0;
            getPoint(next_next, ref next_nextx, ref next_nexty);

            // Find angles between points (to determine placement of lines)
            double angle_cur_prev = System.Math.Atan2(cury - prevy, curx - prevx);
            double angle_next_next_cur = System.Math.Atan2(next_nexty - nexty, next_nextx - nextx);
            double angle_next_cur = System.Math.Atan2(nexty - cury, nextx - curx);

            // Rotate points to make calculations easier
            double angle_offset = angle_next_cur - angle_cur_prev;
            // The half-angles are passed to tan, which repeats every 180°, so it makes no
            // difference that an atan2 difference may land outside ±180°.
            double angle_offset_next = angle_next_next_cur - angle_next_cur;
            // After this rotation the edge from cur to next runs along +x, so the band's sides are
            // constant-y lines.
            rotate(ref curx, ref cury, -angle_next_cur);
            rotate(ref nextx, ref nexty, -angle_next_cur);
            
            // Get x,ys for each triangle
            double rcx = -(lineWidth / 2.0 - lineOffset) * System.Math.Tan(angle_offset / 2.0) / magnitude;
            // The right side is at −(w/2 − o) and the top side at +(w/2 + o), both divided by
            // magnitude.
            double rcy = -(lineWidth / 2.0 - lineOffset) / magnitude;
            Vector3 rc = rotated(curx + rcx, cury + rcy, angle_next_cur);
            // Each end is shifted along the edge by its side distance times tan(half the turn
            // angle) to mitre the joint; at a 90° corner tan 45° = 1, so the shift equals the
            // distance and neighbouring quads meet on the bisector.
            double tcx = (lineWidth / 2.0 + lineOffset) * System.Math.Tan(angle_offset / 2.0) / magnitude;
            double tcy = (lineWidth / 2.0 + lineOffset) / magnitude;
            Vector3 tc = rotated(curx + tcx, cury + tcy, angle_next_cur);
            double rnx = (lineWidth / 2.0 - lineOffset) * System.Math.Tan(angle_offset_next / 2.0) / magnitude;
            double rny = -(lineWidth / 2.0 - lineOffset) / magnitude;
            Vector3 rn = rotated(nextx + rnx, nexty + rny, angle_next_cur);
            double tnx = -(lineWidth / 2.0 + lineOffset) * System.Math.Tan(angle_offset_next / 2.0) / magnitude;
            double tny = (lineWidth / 2.0 + lineOffset) / magnitude;
            Vector3 tn = rotated(nextx + tnx, nexty + tny, angle_next_cur);
            // Two triangles, (0,1,3) and (0,3,2), over the vertex order rc, tc, rn, tn cover the
            // quad.
            tris[iTris++] = iVerts + 0;
            tris[iTris++] = iVerts + 1;
            tris[iTris++] = iVerts + 3;
            tris[iTris++] = iVerts + 0;
            tris[iTris++] = iVerts + 3;
            tris[iTris++] = iVerts + 2;

            // u is 1 on the rc/rn side and 0 on the tc/tn side; v is 0 at the current point and 1
            // at the next one.
            uvs[iUVs++] = new Vector2(1, 0);
            uvs[iUVs++] = new Vector2(0, 0);
            uvs[iUVs++] = new Vector2(1, 1);
            uvs[iUVs++] = new Vector2(0, 1);

            verts[iVerts++] = rc;
            verts[iVerts++] = tc;
            verts[iVerts++] = rn;
            verts[iVerts++] = tn;

        }

        // Create a mesh
        Mesh mesh = new Mesh();
        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.normals = normals;
        mesh.triangles = tris;
        mesh.name = "Generated mesh";

        MeshFilter mf = GetComponent<MeshFilter>();
        // Destroys the mesh from an earlier generate() call before replacing it, so regenerating
        // does not leave old meshes behind.
        if (generatedMesh != null)
            Destroy(generatedMesh);
        generatedMesh = mesh;
        mf.mesh = mesh;
        // Shows the renderer that Awake hid when generation was deferred.
        if (!generateAtStart)
            setRendererActive(true);
    }
}
