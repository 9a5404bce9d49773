/*
 * Scrolls one material's main texture offset continuously along x or y at speed units per second.
 */
using UnityEngine;

public class offsetmove : MonoBehaviour
{
	private Material myMaterial;
	private Vector2 offsetVector;
	public float speed = 0.3f;
	public bool useXOffset = true;
	public int materialIndex = -1;

	void Start()
	{
		// -1 picks the renderer's main material; any other value indexes into its materials array
		// and must be in range.
		if( materialIndex == -1 ) {
			myMaterial = transform.GetComponent<Renderer>().material;
		} else {
			myMaterial = transform.GetComponent<Renderer>().materials[ materialIndex ];
		}
		offsetVector = myMaterial.mainTextureOffset;
	}

	void Update()
	{
		if( useXOffset ) {
			offsetVector += new Vector2( Time.deltaTime * speed, 0 );
			myMaterial.mainTextureOffset = offsetVector;
		} else {
			offsetVector += new Vector2( 0, Time.deltaTime * speed );
			myMaterial.mainTextureOffset = offsetVector;
		}
	}
}
