using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of the selection lists (SelectionPanel, SelectObjectsPanel): references of the item
/// prefab and what the item stands for. Its MouseDownMethodCall (arg1 = which list) sends the click
/// to the fox guide, which hands this item to the list (changeCharacter/changeHelper/changeAccessory
/// of caller, or the SelectionPanel's choice).
/// </summary>
public class SelectionItemTemplate : MonoBehaviour
{
	public new LocalizationUIElement name;   // item title
	public Image item_image;
	public RectTransform lock_image;          // count / lock badge, child 0 holds the text
	public RectTransform priceLayout;         // child 0 price text, child 1 currency icon
	public RectTransform starLayout;
	public RectTransform bottom_info;
	public Image backgroundImage;

	[System.NonSerialized]
	public Gval.GLOBALTYPE globalType = Gval.GLOBALTYPE.None;
	[System.NonSerialized]
	public Loc.ID id = Loc.ID.loc_none;
	[System.NonSerialized]
	public string arg2 = string.Empty;        // "1" selected / "0" not, or the unlock kind of a locked item
	[System.NonSerialized]
	public Transform caller;                  // the list that made this item
}
