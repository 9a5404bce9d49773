/*
 * F10 toggles the Debug_sliders panel and pauses play while it shows, through both the
 * MainController paused flag and Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;

//enables canvas with sliders in scene when pressing F10 (can be used if running on device)
public class DebugCanvas : MonoBehaviour {

	GameObject debugSliders;
	void Start () {
		debugSliders = GameObject.Find("Debug_sliders");
		// Flips the panel's state once, so a panel left active in the scene starts hidden.
		debugSliders.SetActive(!debugSliders.gameObject.activeSelf);
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.F10)){
			if(debugSliders.gameObject.activeSelf){
				debugSliders.SetActive(false);
				if(Gval.mainController.GetComponent<MainController>().paused){
					Gval.mainController.GetComponent<MainController>().paused = false;
				}
				Time.timeScale = 1;
			}else{
				debugSliders.SetActive(true);
				if(!Gval.mainController.GetComponent<MainController>().paused){
					Gval.mainController.GetComponent<MainController>().paused = true;
				}
				// Freezes time-scaled motion while the sliders are being edited.
				Time.timeScale = 0;
			}
		}
	}
}
