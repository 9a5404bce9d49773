/*
 * Each gizmo pass draws a wire box around the world-space bounds of this object's MeshRenderer, or
 * else of its SkinnedMeshRenderer; if it has both, only the MeshRenderer box is drawn.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshBoundsGizmo : MonoBehaviour
{
    // Draw the mesh bounds in the editor
    void OnDrawGizmos()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();

        if (renderer != null)
        {
            Gizmos.DrawWireCube(renderer.bounds.center, renderer.bounds.size);
            return;
        }

        SkinnedMeshRenderer skinned = GetComponent<SkinnedMeshRenderer>();
        if (skinned != null)
        {
            Gizmos.DrawWireCube(skinned.bounds.center, skinned.bounds.size);
            return;
        }
    }
}
