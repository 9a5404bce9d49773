/*
 * Builds and drives a horizontally scrolling shop menu panel from the shop item list in the
 * general config asset. init fills the layout once with one tile per listed config entry, then
 * appends timed pack tiles from client-side events, then sizes the layout to fit its children.
 * show hides the loadout panel and scrolls to the section picked by the static startType. Clicking
 * a tile calls buyItem with the config index stored on the tile, and the tile is found again by
 * counting listed entries. When billing is on, diamond and pack prices and amounts come from the
 * billing SDK rather than the config.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel : MenuPanelBase
{
	/// <summary>
	/// Picks the section findOpeningPosition scrolls to on the next show: 0 KOIN, 1 DIAMOND, 2
	/// ENERGY, 3 the far right end; any other value leaves the scroll where it is.
	/// </summary>
	[NonSerialized]
	public static int startType;

	public RectTransform shopItemTemplate;

	public RectTransform shopItemsLayout;

	public Material grayscaleMaterial;

	public override void init()
	{
		populateShopItems();
	}

	public override void show()
	{
		ProgressPanelsV2.instance.SelectObjectsPanel.gameObject.SetActive(false);
		ProgressPanelsV2.instance.changeMenuHeaderText(Loc.getString(Loc.ID.ui_text_shop), Color.white);
		animatedMenuElement.showAnimated();
		findOpeningPosition();
	}

	protected override void closeMe()
	{
		ProgressPanelsV2.instance.SelectObjectsPanel.gameObject.SetActive(true); // show() hid the loadout
		animatedMenuElement.hideAnimated();
	}

	protected override void destroyed()
	{
	}

	protected override void setupInfo(string arg)
	{
	}

	/// <summary>
	/// Sets the ScrollRect two levels above the layout. For startType 0 to 2 the scroll only moves
	/// if a tile with that type name exists, because the name test sits inside the loop. For
	/// startType 3 it is set to 1 on every pass whenever the layout has children. Tiles are named
	/// in populateShopItems.
	/// </summary>
	private void findOpeningPosition()
	{
		for (int i = 0; i < shopItemsLayout.childCount; i++)
		{
			if (ShopPanel.startType == 0)
			{
				if (shopItemsLayout.GetChild(i).name == "KOIN")
				{
					shopItemsLayout.parent.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
					break;
				}
				continue;
			}
			if (ShopPanel.startType == 1)
			{
				if (shopItemsLayout.GetChild(i).name == "DIAMOND")
				{
					shopItemsLayout.parent.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.99f;
					break;
				}
				continue;
			}
			if (ShopPanel.startType == 2)
			{
				if (shopItemsLayout.GetChild(i).name == "ENERGY")
				{
					shopItemsLayout.parent.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.99f;
					break;
				}
				continue;
			}
			if (ShopPanel.startType == 3)
			{
				shopItemsLayout.parent.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition = 1f;
			}
		}
	}

	/// <summary>
	/// Destroys any old tiles first, so calling this again rebuilds the list instead of doubling
	/// it. The child order built here must match getShopItemChild, which counts entries with the
	/// same skip rules.
	/// </summary>
	private void populateShopItems()
	{
		GloFu.destroyChildren(shopItemsLayout);
		for (int i = 0; i < ResLoad.instance.generalConfigsAsset.shopItems.Length; i++)
		{
			// An ENERGY_CAPACITY entry gets a tile only when it is the last config entry. That
			// tile is left unnamed and unfilled, and its child 5 click handler is turned off.
			// Because it comes last, it never shifts the child index of an earlier entry.
			if (ResLoad.instance.generalConfigsAsset.shopItems[i].itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY_CAPACITY)
			{
				if (i == ResLoad.instance.generalConfigsAsset.shopItems.Length - 1)
				{
					RectTransform capacityItem = UnityEngine.Object.Instantiate(shopItemTemplate, shopItemTemplate.position, shopItemTemplate.rotation);
					capacityItem.SetParent(shopItemsLayout, false);
					capacityItem.GetChild(5).GetComponent<MouseDownMethodCall>().enabled = false;
				}
				continue;
			}
			if (hasNoShopItemChild(ResLoad.instance.generalConfigsAsset.shopItems[i].itemType))
			{
				continue;
			}
			// Template children are used by position: 0 is the click target, 1 holds gain text and
			// icon, 2 the item icon, and 3 the cost text and cost currency icon.
			RectTransform shopItem = UnityEngine.Object.Instantiate(shopItemTemplate, shopItemTemplate.position, shopItemTemplate.rotation);
			shopItem.SetParent(shopItemsLayout, false);
			shopItem.name = ResLoad.instance.generalConfigsAsset.shopItems[i].itemType.ToString();
			shopItem.GetChild(2).GetComponent<Image>().sprite = ResLoad.instance.generalConfigsAsset.shopItems[i].getIcon_shop;
			if (ResLoad.instance.generalConfigsAsset.shopItems[i].itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.DIAMOND && Settings.instance.features.inAppBilling)
			{
				// In the editor the billing SDK is not queried, so billed diamond tiles keep the
				// template's amount and price text.
				if (!Application.isEditor)
				{
					// Amount and price come from the SDK, keyed by the entry's shopItemID cast to
					// int and written as a string.
					shopItem.GetChild(1).GetChild(0).GetComponent<LocalizationUIElement>().text = MySDKCaller.Billing.Instance.GetAmountForBillingIndex(((int)ResLoad.instance.generalConfigsAsset.shopItems[i].shopItemID).ToString()).ToString();
					shopItem.GetChild(3).GetChild(0).GetComponent<LocalizationUIElement>().text = MySDKCaller.Billing.Instance.GetPriceForBillingIndex(((int)ResLoad.instance.generalConfigsAsset.shopItems[i].shopItemID).ToString());
				}
			}
			else
			{
				shopItem.GetChild(1).GetChild(0).GetComponent<LocalizationUIElement>().text = ResLoad.instance.generalConfigsAsset.shopItems[i].gainAmount.ToString();
				shopItem.GetChild(3).GetChild(0).GetComponent<LocalizationUIElement>().text = ResLoad.instance.generalConfigsAsset.shopItems[i].costAmount.ToString();
			}
			shopItem.GetChild(1).GetChild(0).GetComponent<LocalizationUIElement>().color = ResLoad.instance.generalConfigsAsset.shopItems[i].textColor;
			shopItem.GetChild(1).GetChild(1).GetComponent<Image>().sprite = GloFu.getCurrencyImage(ResLoad.instance.generalConfigsAsset.shopItems[i].itemType);
			Sprite currencyImage = GloFu.getCurrencyImage(ResLoad.instance.generalConfigsAsset.shopItems[i].costType);
			// A cost type with no currency sprite, such as real money, gets its icon removed, so
			// only the price text shows.
			if (currencyImage != null)
			{
				shopItem.GetChild(3).GetChild(1).GetComponent<Image>().sprite = currencyImage;
			}
			else
			{
				UnityEngine.Object.Destroy(shopItem.GetChild(3).GetChild(1).gameObject);
			}
			// buyItem receives this config index, not the child position.
			shopItem.GetChild(0).GetComponent<MouseDownMethodCall>().arg1 = i.ToString();
			shopItem.gameObject.SetActive(true);
		}
		// Pack tiles are added before the width is measured so they count toward it.
		checkIfStartedPackAvailable();
		GridLayoutGroup gridLayout = shopItemsLayout.GetComponent<GridLayoutGroup>();
		// The width covers every child cell plus the gaps between them. For example, 4 children
		// with a 200 cell and 20 spacing give 220 per cell, so the width is 4*220-20 = 860.
		float cellWidth = gridLayout.cellSize.x + gridLayout.spacing.x;
		float totalWidth = shopItemsLayout.childCount * cellWidth - gridLayout.spacing.x;
		Vector2 sizeDelta = shopItemsLayout.sizeDelta;
		sizeDelta.x = totalWidth;
		shopItemsLayout.sizeDelta = sizeDelta;
		shopItemsLayout.parent.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
	}

	/// <summary>
	/// Builds a tile for the config entry at itemIndex on each matching loop pass, skipping packs.
	/// Unlike populateShopItems it takes gain text only from the config and hides the cost currency
	/// icon.
	/// </summary>
	private void getIAPItem(int itemIndex)
	{
		int iapItemCount = 0;
		int iapItemId = 0;
		for (int i = 0; i < iapItemCount; i++)
		{
			if (iapItemId != (int)ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].shopItemID)
			{
				continue;
			}
			if (ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.PACK)
			{
				continue;
			}
			RectTransform rectTransform = UnityEngine.Object.Instantiate(shopItemTemplate, shopItemTemplate.position, shopItemTemplate.rotation);
			rectTransform.SetParent(shopItemsLayout, false);
			rectTransform.name = ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].itemType.ToString();
			rectTransform.GetChild(2).GetComponent<Image>().sprite = ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].getIcon_shop;
			rectTransform.GetChild(1).GetChild(0).GetComponent<LocalizationUIElement>().text = ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].gainAmount.ToString();
			rectTransform.GetChild(1).GetChild(0).GetComponent<LocalizationUIElement>().color = ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].textColor;
			rectTransform.GetChild(1).GetChild(1).GetComponent<Image>().sprite = GloFu.getCurrencyImage(ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].itemType);
			Sprite currencyImage = GloFu.getCurrencyImage(ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].costType);
			if (currencyImage != null)
			{
				rectTransform.GetChild(3).GetChild(1).GetComponent<Image>().sprite = currencyImage;
			}
			else
			{
				UnityEngine.Object.Destroy(rectTransform.GetChild(3).GetChild(1).gameObject);
			}
			rectTransform.GetChild(3).GetChild(1).gameObject.SetActive(false);
			rectTransform.GetChild(0).GetComponent<MouseDownMethodCall>().arg1 = itemIndex.ToString();
			rectTransform.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Handles a click on a tile: config entry itemIndex decides the branch by item type.
	/// Game-currency costs are paid through payWithDiamonds, and each gain is written to user
	/// settings and saved async before the header is refreshed.
	/// </summary>
	public void buyItem(int itemIndex)
	{
		// Clears all floating texts left from earlier clicks, so at most one message shows at a
		// time.
		if (ProgressPanelsV2.instance.floatingTextHolder.childCount > 0)
		{
			int childCount = ProgressPanelsV2.instance.floatingTextHolder.childCount;
			for (int childIndex = childCount - 1; childIndex > -1; childIndex--)
			{
				UnityEngine.Object.Destroy(ProgressPanelsV2.instance.floatingTextHolder.GetChild(childIndex).gameObject);
			}
		}
		if (ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.DIAMOND && Settings.instance.features.inAppBilling)
		{
			int billingIndex = (int)ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].shopItemID;
			// Billed diamonds go to the SDK with the shopItemID as the billing index; nothing is
			// credited here.
			MySDKCaller.Billing.Instance.DoBilling(billingIndex.ToString(), "MyGamezSDK", "MyBillingCallBack");
		}
		else if (ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.DIAMOND && !Settings.instance.features.inAppBilling)
		{
			if (ScoreCounter.instance.payWithDiamonds(-ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].gainAmount))
			{
			}
		}
		else if (ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.KOIN)
		{
			if (ScoreCounter.instance.payWithDiamonds((int)ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].costAmount))
			{
				// Coins are stored as an int string, so any fraction of playerCoins is dropped in
				// the saved value.
				ScoreCounter.instance.playerCoins += ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].gainAmount;
				Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, DataUtils.intToString((int)ScoreCounter.instance.playerCoins));
				Settings.saveSettingsUserAsync();
				ProgressPanelsV2.instance.updateCoinValue();
			}
			else
			{
				ProgressPanelsV2.instance.showFloatingText(Loc.getString(Loc.ID.ui_text_not_enough_diamonds), getShopItemChild(itemIndex).transform);
			}
		}
		else if (ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.PACK)
		{
			if (ScoreCounter.instance.payWithDiamonds((int)ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].costAmount))
			{
			}
		}
		else if (ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY)
		{
			// Energy of 100 or more counts as full; nothing is charged and a message is shown on
			// the tile.
			if (ScoreCounter.instance.playerEnergy >= 100f)
			{
				ProgressPanelsV2.instance.showFloatingText(Loc.getString(Loc.ID.ui_text_full_energy), getShopItemChild(itemIndex).transform);
			}
			else
			{
				if (ScoreCounter.instance.payWithDiamonds((int)ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].costAmount))
				{
					GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_fill_energy_single), 1f);
					ScoreCounter.instance.playerEnergy += ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].gainAmount;
					// Energy is saved with three decimals.
					Settings.setSettingUser(DatabaseEscape.KeyValueUser.energy, ScoreCounter.instance.playerEnergy.ToString("#.000"));
					Settings.saveSettingsUserAsync();
					ProgressPanelsV2.instance.updateEnergyValue();
					NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.shop_energy_add_1, base.transform, string.Empty);
				}
				else
				{
					ProgressPanelsV2.instance.showFloatingText(Loc.getString(Loc.ID.ui_text_not_enough_diamonds), getShopItemChild(itemIndex).transform);
				}
			}
		}
		else
		{
			if (ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].itemType != GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY_FILL)
			{
				return;
			}
			if (ScoreCounter.instance.playerEnergy >= 100f)
			{
				ProgressPanelsV2.instance.showFloatingText(Loc.getString(Loc.ID.ui_text_full_energy), getShopItemChild(itemIndex).transform);
			}
			else
			{
				// Charges and fills in steps of 10 missing energy, rounded up. For example, energy
				// 37 misses 63, so 6.3 rounds up to 7 steps, and the cost and gain are both the
				// entry's amounts times 7.
				double energySteps = Math.Ceiling((100f - ScoreCounter.instance.playerEnergy) / 10f);
				if (ScoreCounter.instance.payWithDiamonds((int)(ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].costAmount * energySteps)))
				{
					GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_fill_energy_full), 1f);
					ScoreCounter.instance.playerEnergy += ResLoad.instance.generalConfigsAsset.shopItems[itemIndex].gainAmount * (float)energySteps;
					Settings.setSettingUser(DatabaseEscape.KeyValueUser.energy, ScoreCounter.instance.playerEnergy.ToString("#.000"));
					Settings.saveSettingsUserAsync();
					// After a full fill, the tile's child 4 label shows the max text and a counter
					// under child 5 is reset to 0.
					getShopItemChild(itemIndex).GetChild(4).GetChild(0).GetComponent<LocalizationUIElement>()
						.text = Loc.getString(Loc.ID.ui_max);
					getShopItemChild(itemIndex).GetChild(5).GetChild(0)
						.GetChild(0)
						.GetComponent<LocalizationUIElement>()
						.text = 0.ToString();
					ProgressPanelsV2.instance.updateEnergyValue();
				}
				else
				{
					ProgressPanelsV2.instance.showFloatingText(Loc.getString(Loc.ID.ui_text_not_enough_diamonds), getShopItemChild(itemIndex).transform);
				}
			}
		}
	}

	/// <summary>
	/// Maps a config index to its tile by counting earlier entries that produced a tile, using the
	/// same skips as populateShopItems. For example, with entries KOIN, ENERGY, DIAMOND, index 2
	/// maps to child 1. Pack tiles come after all config tiles, so they never shift this count.
	/// </summary>
	private Transform getShopItemChild(int itemIndex)
	{
		int childIndex = 0;
		for (int i = 0; i < itemIndex; i++)
		{
			GeneralConfigsAsset.SHOP_ITEM_TYPE itemType = ResLoad.instance.generalConfigsAsset.shopItems[i].itemType;
			if (itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY_CAPACITY || hasNoShopItemChild(itemType))
			{
				continue;
			}
			childIndex++;
		}
		return shopItemsLayout.GetChild(childIndex);
	}

	/// <summary>
	/// Packs and the energy items are not listed in the shop (ENERGY_CAPACITY is, as the last item only).
	/// </summary>
	private static bool hasNoShopItemChild(GeneralConfigsAsset.SHOP_ITEM_TYPE itemType)
	{
		return itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.PACK || itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY || itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY_FILL || itemType == GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY_FROM_AD;
	}

	/// <summary>
	/// Marks the matching registered event complete and removes its pack tile, found by the event
	/// id that parsePackItem used as the tile name.
	/// </summary>
	public void packItemBought(int eventID)
	{
		int count = ClientSideEvents.instance.registeredEvents.Count;
		for (int i = 0; i < count; i++)
		{
			if (eventID != ClientSideEvents.instance.registeredEvents[i].eventId)
			{
				continue;
			}
			ClientSideEvents.instance.eventCompleted(eventID);
			for (int childIndex = shopItemsLayout.childCount - 1; childIndex >= 0; childIndex--)
			{
				if (shopItemsLayout.GetChild(childIndex).name == eventID.ToString())
				{
					UnityEngine.Object.Destroy(shopItemsLayout.GetChild(childIndex).gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Adds a pack tile for each registered event of type 3. With billing on, it stops after the
	/// first one, because getIAPIndex(3) returns 3 rather than -1. With billing off, every type-3
	/// event gets a tile.
	/// </summary>
	private void checkIfStartedPackAvailable()
	{
		int packsAdded = 0;
		int count = ClientSideEvents.instance.registeredEvents.Count;
		for (int i = 0; i < count; i++)
		{
			if (ClientSideEvents.instance.registeredEvents[i].eventType != 3)
			{
				continue;
			}
			if (Settings.instance.features.inAppBilling)
			{
				int iAPIndex = getIAPIndex(3);
				if (iAPIndex != -1)
				{
					parsePackItem(i, iAPIndex);
					packsAdded++;
					break;
				}
				continue;
			}
			parsePackItem(i, -1);
			packsAdded++;
		}
	}

	/// <summary>
	/// An ID of 3 is returned as is; any other ID gives -1, because the search loop has a count of
	/// 0.
	/// </summary>
	private int getIAPIndex(int ID)
	{
		int iapItemCount = 0;
		if (ID == 3)
		{
			return ID;
		}
		int iapItemId = 0;
		for (int i = 0; i < iapItemCount; i++)
		{
			if (iapItemId == ID)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Instantiates the pack template from Resources under the layout. The tile is named by event
	/// id so that packItemBought can find it.
	/// </summary>
	private void parsePackItem(int eventIndex, int IAPItemIndex)
	{
		if (IAPItemIndex == -1 && Settings.instance.features.inAppBilling)
		{
		}
		RectTransform rectTransform = UnityEngine.Object.Instantiate(Resources.Load<RectTransform>("Prefabs/Menu/Templates/ShopPackItemTemplate"), Vector3.zero, Quaternion.identity, shopItemsLayout);
		rectTransform.name = ClientSideEvents.instance.registeredEvents[eventIndex].eventId.ToString();
		rectTransform.GetChild(1).GetComponent<LocalizationUIElement>().text = Loc.getString((Loc.ID)ClientSideEvents.instance.registeredEvents[eventIndex].eventDescId);
		rectTransform.GetChild(2).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_Icon_Starter_pack);
		int day;
		int hour;
		int minute;
		// The remaining time row, child 7, is shown only when timeToEnd returns true. It holds the
		// available text followed by the day, hour and minute counts.
		if (ClientSideEvents.instance.registeredEvents[eventIndex].timeToEnd(out day, out hour, out minute))
		{
			rectTransform.GetChild(7).GetComponent<LocalizationUIElement>().text = $"{Loc.getString(Loc.ID.ui_text_available)}\n{day}天 {hour}时 {minute}分";
			rectTransform.GetChild(7).gameObject.SetActive(value: true);
		}
		// Each reward row is shown only for a positive amount, so a pack with no koins or diamonds
		// keeps that row hidden.
		if (ClientSideEvents.instance.registeredEvents[eventIndex].reward_koins > 0)
		{
			rectTransform.GetChild(3).GetChild(0).GetChild(0)
				.GetComponent<LocalizationUIElement>()
				.text = ClientSideEvents.instance.registeredEvents[eventIndex].reward_koins.ToString();
			rectTransform.GetChild(3).GetChild(0).GetChild(1)
				.GetComponent<Image>()
				.sprite = GloFu.getMenuImage(ResLoad.EMenuImages.CURRENCY_Koin);
			rectTransform.GetChild(3).GetChild(0).gameObject.SetActive(value: true);
		}
		if (ClientSideEvents.instance.registeredEvents[eventIndex].reward_diamonds > 0)
		{
			rectTransform.GetChild(3).GetChild(1).GetChild(0)
				.GetComponent<LocalizationUIElement>()
				.text = ClientSideEvents.instance.registeredEvents[eventIndex].reward_diamonds.ToString();
			rectTransform.GetChild(3).GetChild(1).GetChild(1)
				.GetComponent<Image>()
				.sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_DiamondIcon);
			rectTransform.GetChild(3).GetChild(1).gameObject.SetActive(value: true);
		}
		// A global type of 0 means the pack unlocks no item, so the unlock row stays hidden.
		if (ClientSideEvents.instance.registeredEvents[eventIndex].globalType != 0)
		{
			tryFindItemType((Gval.GLOBALTYPE)ClientSideEvents.instance.registeredEvents[eventIndex].globalType, rectTransform);
		}
		// With billing on, the click argument is billing index 3 and the price comes from the SDK.
		// Otherwise the click argument keeps the template's value and a fixed price text is shown.
		if (Settings.instance.features.inAppBilling)
		{
			int billingIndex = 3;
			rectTransform.GetChild(0).GetComponent<MouseDownMethodCall>().arg1 = billingIndex.ToString();
			rectTransform.GetChild(5).GetChild(0).GetComponent<LocalizationUIElement>()
				.text = MySDKCaller.Billing.Instance.GetPriceForBillingIndex(billingIndex.ToString());
		}
		else
		{
			rectTransform.GetChild(5).GetChild(0).GetComponent<LocalizationUIElement>()
				.text = "99.99€";
		}
	}

	/// <summary>
	/// Fills the pack's unlock row, child 4, for a character or general boost of gType that is
	/// still locked. An unlocked one, or a type with neither flag, leaves the row hidden.
	/// </summary>
	private void tryFindItemType(Gval.GLOBALTYPE gType, RectTransform rectTransform)
	{
		if (ResLoad.instance.globalTypeInfoAsset.checkFlag(gType, Gval.GLOBALTYPE_FLAG.Player))
		{
			CharacterInfoAsset characterInfoAsset = ResLoad.instance.findCharacterInfoAsset_all(gType);
			if (characterInfoAsset.unlocked)
			{
				return;
			}
			rectTransform.GetChild(4).GetChild(0).GetComponent<LocalizationUIElement>()
				.text = Loc.getString(characterInfoAsset.charNameId);
			rectTransform.GetChild(4).GetChild(1).GetComponent<Image>()
				.sprite = characterInfoAsset.characterBoost.boosts[0].getBoostIcon();
			rectTransform.GetChild(4).gameObject.SetActive(value: true);
		}
		else
		{
			if (!ResLoad.instance.globalTypeInfoAsset.checkFlag(gType, Gval.GLOBALTYPE_FLAG.GeneralBoost))
			{
				return;
			}
			// General boosts are looked up in the boost asset for the None global type, then
			// matched by their own global type.
			BoostInfoAsset boostInfoAsset = ResLoad.instance.findBoostInfoAsset_all(Gval.GLOBALTYPE.None);
			int boostCount = boostInfoAsset.boosts.Length;
			for (int i = 0; i < boostCount; i++)
			{
				if (boostInfoAsset.boosts[i].myGlobalType != gType)
				{
					continue;
				}
				// The search stops at the first matching boost that is already unlocked. Each
				// locked match before that overwrites the row, so the last one shown wins.
				if (boostInfoAsset.boosts[i].unlocked)
				{
					break;
				}
				rectTransform.GetChild(4).GetChild(0).GetComponent<LocalizationUIElement>()
					.text = Loc.getString(boostInfoAsset.boosts[i].boostName);
				rectTransform.GetChild(4).GetChild(1).GetComponent<Image>()
					.sprite = boostInfoAsset.boosts[i].getBoostIcon();
				rectTransform.GetChild(4).gameObject.SetActive(value: true);
			}
		}
	}
}
