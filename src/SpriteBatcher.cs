using UnityEngine;

/// <summary>
/// Draws several HUD sprites with one shared multi-texture material (texture slots _Tex1.._Tex4).
/// The material is exposed so that callers can swap the texture of a slot (the goal icon uses _Tex4).
/// </summary>
public class SpriteBatcher : MonoBehaviour
{
	public Material myMaterial;

	void Awake()
	{
		// one material instance for this batch, so changing a slot does not touch the asset
		Renderer rend = GetComponent<Renderer>();
		if (rend != null)
		{
			if (myMaterial == null)
				myMaterial = rend.material;
			else
				rend.sharedMaterial = myMaterial;
		}
	}
}
