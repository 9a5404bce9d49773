/*
 * Fills the panel from GlobalController.currentUpgradeAccessory each time setUp runs: the name,
 * icon, hat preview, lock header and bonus rows, with the effect totals recomputed first. show
 * registers the panel for back navigation, points the cancel button back to the caller and then
 * calls setUp. The unlock button's arguments are the state shared with setupInfo: setUnlockButton
 * puts them in the unconfirmed state, "confirm_unlock" switches them to confirmation, and
 * "unlock_item" performs the unlock.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel of one accessory (GlobalController.currentUpgradeAccessory): name, icon, the accessory
/// bonuses and, while it is locked, the unlock button with its price (first click asks for
/// confirmation, the second unlocks it through ResLoad.unlock_accessory, which calls setUp again).
/// Opened with "3" from the accessory list or "3c" from the loadout screen.
/// </summary>
public class AccessoryPanel : MenuPanelBase
{
	public Transform character_name;
	public Image ability_image;
	public MouseDownMethodCall buttonCancel;
	public RectTransform upgradeButton;
	public RectTransform infoPanel;       // holds InfoPanelReferences (header, sliders)
	public RectTransform bonusTemplate;   // one accessory bonus row

	public override void init()
	{
		ProgressPanelsV2.instance.backgroundImages[ProgressPanelsV2.instance.activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = Resources.Load<Texture>("Sprites/Menu/BackgroundImages/shop_background_image2");
	}

	public override void show()
	{
		ProgressPanelsV2.instance.setPreviousScreenSetupValue(transform, 10);
		animatedMenuElement.showAnimated();
		buttonCancel.arg1 = arg;
		// From the loadout screen, cancel sends "3c_back" with the upgrade-panel event instead of
		// the opening argument.
		if (arg == "3c")
		{
			buttonCancel.arg2 = Loc.ID.event_upgradepanel;
			buttonCancel.arg1 = "3c_back";
		}
		setUp();
	}

	public void setUp()
	{
		if (transform.childCount > 0 && transform.GetChild(0).childCount > 0)
		{
			// Taken only when that grandchild exists; otherwise the previous infoButton stays.
			infoButton = transform.GetChild(0).GetChild(0);
		}

		AccessoryManager.AccessoryInfo acc = GlobalController.currentUpgradeAccessory;
		character_name.GetComponent<LocalizationUIElement>().text = Loc.getString(acc.shopItems.shopItemID);
		ability_image.sprite = acc.shopItems.getIcon_hat;

		bool unlocked = GloFu.isAccessoryUnlocked(acc.shopItems.shopItemID);
		setUnlockButton(unlocked);

		// show the hat on the displayed character
		ProgressPanelsV2.instance.updateCharacterAccessory(true, acc);

		// The totals must be current before calcAndShowAllBonuses builds rows from them.
		GloFu.setAccessoryEffectValues();
		InfoPanelReferences refs = infoPanel.GetComponent<InfoPanelReferences>();
		if (refs.header_text != null)
		{
			refs.header_text.text = unlocked ? Loc.getString(Loc.ID.ui_text_unlocked) : Loc.getString(Loc.ID.ui_text_locked);
		}
		calcAndShowAllBonuses(bonusTemplate, infoPanel);
	}

	private void setUnlockButton(bool isUnlocked)
	{
		if (isUnlocked)
		{
			// An unlocked accessory shows no button; a price of zero or less hides it too.
			upgradeButton.gameObject.SetActive(false);
			return;
		}

		// Re-running setUp resets these arguments, which undoes a confirmation that was still
		// pending.
		upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_restricted_clicked;
		upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = "player_char_locked";

		int price = 0;
		// getPrice fills price and returns whether it is in diamonds, which selects the currency
		// icon.
		bool isDiamond = GloFu.getPrice(GlobalController.currentUpgradeAccessory.restrictionValues.priceDiamonds, GlobalController.currentUpgradeAccessory.restrictionValues.priceKoins, ref price);
		if (price <= 0)
		{
			upgradeButton.gameObject.SetActive(false);
			return;
		}
		upgradeButton.gameObject.SetActive(true);
		// Under child 1, grandchild 0 holds the price text and grandchild 1 the currency icon;
		// child 2 is the label.
		upgradeButton.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(isDiamond ? ResLoad.EMenuImages.UI_DiamondIcon : ResLoad.EMenuImages.UI_KoinIcon);
		upgradeButton.GetChild(1).GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = price.ToString();
		upgradeButton.GetChild(2).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.button_unlock);
	}

	protected override void closeMe()
	{
		animatedMenuElement.hideAnimated();
	}

	protected override void destroyed()
	{
	}

	protected override void setupInfo(string arg)
	{
		if (arg == "confirm_unlock")
		{
			upgradeButton.GetChild(2).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_confirm);
			upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.event_unlockitem;
			upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = arg;
			// The yellow tint marks a pending confirmation; the unlock branch restores white.
			upgradeButton.GetChild(1).GetComponent<Image>().color = new Color(1f, 1f, 0.514f);
		}
		else if (arg == "unlock_item")
		{
			upgradeButton.GetChild(1).GetComponent<Image>().color = Color.white;
			// Once it is unlocked, the re-run setUp hides the button.
			ResLoad.instance.unlock_accessory(GlobalController.currentUpgradeAccessory);
		}
	}
}
