/*
 * Animates the boost aura model: the blend shape weight of its SkinnedMeshRenderer runs back and
 * forth between 0 and 100 at speed weight units per second (Boost sets speed from player speed).
 */
using UnityEngine;

public class BlendShapeLoop : MonoBehaviour
{
    public float speed = 100f;
    public int blendShapeIndex = 0;

    SkinnedMeshRenderer skinnedMesh;
    float phase;

    void Awake()
    {
        skinnedMesh = GetComponent<SkinnedMeshRenderer>();
    }

    void Update()
    {
        if (skinnedMesh == null)
        {
            return;
        }
        phase += speed * Time.deltaTime;
        skinnedMesh.SetBlendShapeWeight(blendShapeIndex, Mathf.PingPong(phase, 100f));
    }
}
