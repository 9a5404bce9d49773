/*
 * Reveals the row's delete image after a one-second press, and destroys the row when delete is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AccountManagerRow : MonoBehaviour {
	public Image deleteImage;
	bool isMouseDown;
	// Use this for initialization
	void Start () {
		
	}

	public void mouseDown(){
		// Only the first press starts a timer; mouseUp stops it by name.
		if (isMouseDown == false) {
			StartCoroutine ("mouseHold");
		}
		isMouseDown = true;
	}

	public void mouseUp(){
		isMouseDown = false;
		StopCoroutine ("mouseHold");
	}


	IEnumerator mouseHold(){
		yield return new WaitForSeconds (1);	
		if(isMouseDown){
			deleteImage.enabled = true;
		}
	}

	public void deleteClicked(){

		Destroy (this.gameObject);
	}
}
