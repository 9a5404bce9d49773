/*
 * Full-screen loading overlay. The static loadingType, set before show, selects either a
 * performance-measure mode (opaque background, cinematic camera flag set, measurement text) or
 * plain "loading..." text. closeMe clears the camera flag, and Update keeps the panel drawn above
 * its siblings.
 */
using UnityEngine;

public class LoadingPanel : MenuPanelBase {

	[System.NonSerialized]
	public LocalizationUIElement myText;

	public enum LoadingType {
		Default,
		MeasurePerf
	}
	public static LoadingType loadingType;


	public override void init() {
		// The label is read from child index 2, so the prefab's child order matters.
		myText = myTransform.GetChild (2).GetComponent<LocalizationUIElement>();
	}

	public override void show() {
		if (loadingType == LoadingType.MeasurePerf) {
			GlobalController.cameraCinematicDrive = true;
			Color myColor = transform.GetChild (0).GetComponent<UnityEngine.UI.Image> ().color;
			// Only alpha is forced to 1, which makes the background fully opaque while keeping its
			// colour.
			transform.GetChild (0).GetComponent<UnityEngine.UI.Image> ().color = new Color (myColor.r, myColor.g, myColor.b, 1.0f);
			myText.text = Loc.getString (Loc.ID.ui_text_performancemeasure);
		} else {
			myText.text = string.Format(Loc.getString (Loc.ID.ui_text_loading) + "...");
		}
	}

	protected override void closeMe() {
		GlobalController.cameraCinematicDrive = false;
		animatedMenuElement.hideAnimated ();
	}

	protected override void destroyed() {}

	protected override void setupInfo(string arg) {

	}

	// ensure the loading panel has always the last sibling index
	void Update () {
		// Sibling indexes run from 0 to childCount - 1, so this test holds every frame and
		// SetAsLastSibling runs on each frame.
		if (myTransform.GetSiblingIndex() != myTransform.parent.childCount) {
			myTransform.SetAsLastSibling ();
		}
	}
}
