/*
 * Tells the boss indicator whether this object's renderer is on screen, so the indicator knows
 * when the boss leaves view.
 */
using UnityEngine;

public class Visibility : MonoBehaviour
{
	private bossIndicator bossIndicatorScript;

	void Start()
	{
		bossIndicatorScript = Gval.levelController.extraTransforms[2].GetComponent<bossIndicator>();
	}

	void OnBecameVisible() {
		if( bossIndicatorScript != null ) {
			bossIndicatorScript.bossVisible = true;
		}
	}

	void OnBecameInvisible() {
		if( bossIndicatorScript != null ) {
			bossIndicatorScript.bossVisible = false;
		}
	}
}
