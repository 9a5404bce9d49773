/*
 * Relays fox guide animation events to the foxGuide instance and lets an animation hide the canvas
 * that holds this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class itemHolder : MonoBehaviour
{
	public Transform item;
	public Image img;
	public RectTransform rectTransform;

	public void animEventFox() {
		foxGuide.instance.foxGuideAnimatorEventReceived();
	}
	
	public void foxGuideAnimator_showFinished() {
		foxGuide.instance.foxGuideAnimator_showFinished();
	}
	
	public void foxGuideAnimator_hideFinished() {
		foxGuide.instance.foxGuideAnimator_hideFinished();
	}
	
	public void disableFoxCanvas() {
		// Deactivates the parent object, not this one.
		transform.parent.gameObject.SetActive(false);
	}
}
