/*
 * Links a UI Slider to a public float field, named by valueName, of another component: Awake reads
 * that field by reflection to set the slider's start value, and each slider change writes the
 * value back to the field and into the TextValue label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderController : MonoBehaviour {

	public Transform receiver;
	public string valueName;
	public float maxValue;

	Text textValue;
	GameObject receiverObj;

	//Awake (instead of start) is used so that scripts executed later on gain control of the variable (such as drones/fighter)
	void Awake () {
		Slider slider = GetComponent<Slider>();

		Text[] childTexts = gameObject.GetComponentsInChildren<Text>();
		foreach(Text t in childTexts){
			if(t.name == "TextValue"){
				textValue = t;
			}
		}
		if(textValue == null){
			print("!!!!! TextValue child removed from debug slider !!!!!");// script is dependent on this child for showing value
		}
		// Registered before the value is set below, so that assignment can already call updateVal,
		// which relies on receiverObj being set first.
		slider.onValueChanged.AddListener(updateVal);//add event listener that triggers script with value changed to float type

		if(receiver == null || valueName.Length <= 0){
			print("!!!!! no receiver or value set for debug slider !!!!!");
		}else{
			receiverObj = receiver.gameObject;
			MonoBehaviour script = receiverObj.GetComponent<MonoBehaviour>();
			// Reads the field from the receiver's first MonoBehaviour; it must be public and hold
			// a float.
			float val = (float)(script.GetType().GetField(valueName).GetValue(script));
			slider.maxValue = maxValue;
			slider.value = val;
			transform.FindChild("Handle Slide Area").GetComponent<Text>().text = valueName;//set text in slider to value name
		}
	}

	//puts value into text, and overwrites value in script when slider is changed
	public void updateVal(float val){
		// Two decimals and no leading zero: 0.25 shows as ".25" and 3.5 as "3.50".
		textValue.text = val.ToString("#.00");
		MonoBehaviour script = receiverObj.GetComponent<MonoBehaviour>();
		script.GetType().GetField(valueName).SetValue(script, val);
	}
}
