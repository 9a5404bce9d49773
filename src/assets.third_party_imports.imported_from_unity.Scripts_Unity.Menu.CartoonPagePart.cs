/*
 * Builds a part's mesh from serialized vertex, UV and triangle arrays and, in play mode, gives it
 * a masked material whose texture tiling CartoonPage adjusts for screen width. In play mode Awake
 * records the transform's starting position and scale, the basis CartoonPage scales from, so
 * animators should move a parent holder instead. In edit mode it only creates a mesh when the
 * filter has none or an empty one. Start fills in the main and mask textures only when the
 * material lacks them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CartoonPagePart : MonoBehaviour
{

    Transform myTransform;

    [Header("do not touch position or scale with animator. Use holder for that...")]
    [Header("texture and mask can be null if this object has material")]
    public Texture myTexture;
    public Texture myMaskTexture;
    public Vector3[] verts;
    public Vector2[] uvs;
    public int[] tris;
    [Tooltip("Possibly useful for text bubbles? dunno")]
    public bool noClipOrScale;

    [System.NonSerialized]
    [Header("!! do any editing in 16:9 aspect !!")]
    public Material myMaterial;

    [System.NonSerialized]
    public Vector3 localPosOrig, localScaleOrig;
    /// <summary>
    /// Shared by all parts and looked up once, on the first part that generates a material.
    /// </summary>
    static Shader myShaderMasked;

    public bool generateMaterialRuntime = true;

    void Awake()
    {
        if(Application.isPlaying)
        {
            myTransform = transform;
            localPosOrig = myTransform.localPosition;
            localScaleOrig = myTransform.localScale;

            if(myShaderMasked == null && generateMaterialRuntime)
            {
                myShaderMasked = Shader.Find("Custom/TextureMasked");
            }
            
            if(generateMaterialRuntime)
            {
                myMaterial = new Material(myShaderMasked);
                GetComponent<MeshRenderer>().material = myMaterial;
            }
            else
            {
                // Reading .material gives this renderer its own material instance, so
                // CartoonPage's tiling changes affect only this part.
                myMaterial = GetComponent<MeshRenderer>().material;
            }

            // get the components out of the game object and put them in local variables
            MeshFilter mf = GetComponent<MeshFilter>();
            Mesh mesh = null;
            mesh = new Mesh();

            // Vertices are assigned before triangles, since the triangle indices must refer to
            // existing vertices.
            mesh.vertices = verts;
            mesh.uv = uvs;
            mesh.triangles = tris;
            mesh.name = "gen";

            // assign the local variables to the mesh filter / mesh components
            mf.mesh = mesh;

        }
        else
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            // Reuses an existing non-empty shared mesh so edit-mode Awake does not replace it each
            // time.
            Mesh mesh = mf.sharedMesh;
            if(mesh == null || mesh.vertexCount == 0)
            {
                mesh = new Mesh();
                mesh.vertices = verts;
                mesh.uv = uvs;
                mesh.triangles = tris;
                mesh.name = "gen editor";

                mf.sharedMesh = mesh;
            }
        }

    }

    void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Textures already on the material take precedence over myTexture and myMaskTexture.
        if(myMaterial.mainTexture == null)
        {
            myMaterial.mainTexture = myTexture;
        }

        if (myMaterial.GetTexture("_maskTex") == null)
        {
            myMaterial.SetTexture("_maskTex", myMaskTexture);
        }
        
    }

}
