/*
 * Handles an ad prompt panel: cancel hides it, clears the main menu darkening, and brings back the
 * character display when the character-select screen is current.
 */
using UnityEngine;

public class AdPanel : MonoBehaviour {

	Transform _transform;
	// Use this for initialization
	void Awake () {
		_transform = transform;
	}

	void Start () {

	}
	
	public void watch(){

		if(ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.CharacterSelect){
		}
	}

	public void cancel(){
		_transform.gameObject.SetActive (false);
		MainMenu.instance.setDarkenEnabled (false);

		if(ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.CharacterSelect){
			ProgressPanelsV2.instance.characterDisplay.gameObject.SetActive(true);
		}
	}
}
