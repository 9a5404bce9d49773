/*
 * Turns on the first starCount+1 children, so a count of 2 shows three children.
 */
using UnityEngine;

public class RewardSign : MonoBehaviour {

	Transform myTransform;

	void Awake () {
		myTransform = transform;
	}

	public void updateStarCount(int starCount){
		for (int i = 0; i < starCount+1; i++) {
			myTransform.GetChild(i).gameObject.SetActive(true);
		}
	}

}
