using UnityEngine;

/// <summary>
/// Holds the inspector references of an info panel prefab (character, helper and accessory info),
/// so the panels can fill the header, lore and ability texts and build the stat sliders.
/// </summary>
public class InfoPanelReferences : MonoBehaviour
{
	public LocalizationUIElement header_text;
	public LocalizationUIElement header_nextlevel_text;
	public LocalizationUIElement gain_stars_text;
	public LocalizationUIElement lore_text;
	public LocalizationUIElement ability_text;

	// parent of the slider rows; slider_prefab is instantiated into it
	public RectTransform sliders_layout_group;
	public RectTransform slider_prefab;

	// layout switch animation, handed to MenuPanelBase.setAnimator
	public Animator info_panel_animator;
}
