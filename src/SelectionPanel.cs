/*
 * Shows a scrollable list of characters, helpers or accessories as tiles and, when closed, hands
 * the chosen entry to the matching upgrade panel. show reads arg as a selection index of 1, 2 or
 * 3. It sets the header and the back-screen value, then calls one populate method. Each populate
 * method walks a resource list, builds one tile per entry through populatePanelItemValues, and
 * scrolls toward the entry already stored in GlobalController. closeMe parses arg again and uses
 * globalType or id to decide which upgrade panel opens next.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectionPanel : MenuPanelBase {
    public RectTransform items;
    public RectTransform selection_item_template;
    public LocalizationUIElement header_text;
    public RectTransform accessory_bonus_info;
    public RectTransform lowerheader;

    //Close Button
    public MouseDownMethodCall buttonCancel;


    /// <summary>
    /// NonSerialized keeps Unity from saving this in the prefab, so every instance starts at None,
    /// which closeMe treats as nothing chosen for characters and helpers.
    /// </summary>
    [NonSerialized]
    public Gval.GLOBALTYPE globalType = Gval.GLOBALTYPE.None;

    /// <summary>
    /// Same role as globalType but for accessories; loc_none means no accessory was chosen.
    /// </summary>
    [NonSerialized]
    public Loc.ID id = Loc.ID.loc_none;

    public override void init() {

    }


    public override void show() {
        // Default back-screen value; the branches below overwrite it for indices 1 to 3, so it
        // stays only when arg does not parse to one of them.
        ProgressPanelsV2.instance.setPreviousScreenSetupValue(this.transform, 0);
        // When arg has more than one character, the second character is stored on ProgressPanelsV2
        // and arg is cut to its first character. For example, "31" stores "1" and leaves "3", so
        // only a single-digit index reaches the parse below.
        if (arg.Length > 1) {
            ProgressPanelsV2.instance.SelectionPanelFromLevelOrGoalView = arg[1].ToString();
            arg = arg[0].ToString();
        }

        int selectionIndex = 0;
        // TryParse writes 0 on failure, so an unparsable arg matches no branch and the panel opens
        // empty, with the header unchanged.
        int.TryParse(arg, out selectionIndex);

        animatedMenuElement.showAnimated();

        if(selectionIndex == 1) {
            ProgressPanelsV2.instance.setPreviousScreenSetupValue(this.transform, 9);
            ProgressPanelsV2.instance.changeMenuHeaderText(Loc.getString(Loc.ID.ui_text_characters), Color.white);
            populateCharacterUpgradeItems();
        } else if(selectionIndex == 2) {
            ProgressPanelsV2.instance.setPreviousScreenSetupValue(this.transform, 8);
            ProgressPanelsV2.instance.changeMenuHeaderText(Loc.getString(Loc.ID.ui_text_helpers), Color.white);
            populateHelperUpgradeItems();
        } else if(selectionIndex == 3) {
            ProgressPanelsV2.instance.setPreviousScreenSetupValue(this.transform, 10);
            ProgressPanelsV2.instance.changeMenuHeaderText(Loc.getString(Loc.ID.ui_accessories), Color.white);
            populateAccessoryItems();
        }
    }

    protected override void closeMe() {
        animatedMenuElement.hideAnimated();
        int selectionIndex = 0;
        int.TryParse(arg, out selectionIndex);
        // The selection index must match the list that was shown, and a tile must have set
        // globalType or id. Only then is the chosen asset put into GlobalController and the
        // upgrade panel opened, with the same index passed on as its argument.
        if(selectionIndex == 1 && globalType != Gval.GLOBALTYPE.None) {
            GlobalController.updgradeCharacter = ResLoad.instance.findCharacterInfoAsset_all(globalType);
            ProgressPanelsV2.instance.changeMenuScreen(22, true);
            MenuPanels.instance.loadPanelPrefab(Gval.MENUPANEL.CharacterUpgradePanel, false, MenuPanels.ActionOnLoadDone.InstantiateShowAnimated, "1");
        } else if(selectionIndex == 2 && globalType != Gval.GLOBALTYPE.None) {
            GlobalController.currentGeneralUpgradeBoost = ResLoad.instance.returnHelperAsset(globalType);
            ProgressPanelsV2.instance.changeMenuScreen(22, true);
            MenuPanels.instance.loadPanelPrefab(Gval.MENUPANEL.HelperUpgradePanel, false, MenuPanels.ActionOnLoadDone.InstantiateShowAnimated, "2");
        } else if(selectionIndex == 3 && id != Loc.ID.loc_none) {
            GlobalController.currentUpgradeAccessory = ResLoad.instance.findAccessoryInfoAsset(id);
            ProgressPanelsV2.instance.changeMenuScreen(22, true);
            MenuPanels.instance.loadPanelPrefab(Gval.MENUPANEL.AccessoryPanel, false, MenuPanels.ActionOnLoadDone.InstantiateShowAnimated, "3");
        } else {
            GlobalController.updgradeCharacter = null;
            GlobalController.currentGeneralUpgradeBoost = null;
            GlobalController.currentUpgradeAccessory = new AccessoryManager.AccessoryInfo();
        }
    }
    protected override void destroyed() { }

    protected override void setupInfo(string arg) { }



    /// <summary>
    /// Overload for characters and helpers: no extra sprite, and the loc ID is loc_none, so the
    /// bottom info never shows an effect icon.
    /// </summary>
    public void populatePanelItemValues(string name, Sprite sprite, string price, bool isUnlocked, Color color, bool openByDiamonds, int childIndex, Gval.GLOBALTYPE globalType, int starCountToOpen, string level) {
        populatePanelItemValues(name, sprite, null, price, isUnlocked, color, openByDiamonds, childIndex, globalType, Loc.ID.loc_none, starCountToOpen, level);
    }
    /// <summary>
    /// Overload for accessories: globalType is None and the loc ID identifies the tile.
    /// </summary>
    public void populatePanelItemValues(string name, Sprite sprite, Sprite extraSprite, string price, bool isUnlocked, Color color, bool openByDiamonds, int childIndex, Loc.ID locId, int starCountToOpen, string level) {
        populatePanelItemValues(name, sprite, extraSprite, price, isUnlocked, color, openByDiamonds, childIndex, Gval.GLOBALTYPE.None, locId, starCountToOpen, level);
    }
    public void populatePanelItemValues(string name, Sprite sprite, Sprite extraSprite, string price, bool isUnlocked, Color color, bool openByDiamonds, int childIndex, Gval.GLOBALTYPE globalType, Loc.ID locId, int starCountToOpen, string level) {
        // Each call adds one new tile under items. SetParent with worldPositionStays false lets
        // the parent layout place it.
        Transform childTra = Instantiate(selection_item_template, items.position, Quaternion.identity);
        childTra.SetParent(items, false);
        // Tags the click with this panel's name; the tile's globalType and id below tell which
        // entry was clicked.
        childTra.GetComponent<MouseDownMethodCall>().arg1 = "SelectionPanel";

        SelectionItemTemplate item = childTra.GetComponent<SelectionItemTemplate>();
        if(item != null) {
            item.name.text = name;
            item.item_image.sprite = sprite;
            item.transform.GetChild(0).GetComponent<Image>().color = color;
            item.globalType = globalType;
            item.id = locId;

            if(!isUnlocked) {
                // Locked tiles get a half-transparent grey icon, a lock, and the grayscale
                // material on their background.
                item.item_image.color = new Color32(128, 128, 128, 128);
                item.lock_image.gameObject.SetActive(true);
                item.priceLayout.gameObject.SetActive(true);
                item.priceLayout.transform.GetChild(0).GetComponent<LocalizationUIElement>().text = price;
                int red = -1;
                // TryParse writes 0 on failure, so a price of "0" or a non-number hides the price
                // row. A price such as "250" shows with a diamond or coin icon depending on
                // openByDiamonds.
                int.TryParse(price, out red);
                if(red <= 0) {
                    item.priceLayout.gameObject.SetActive(false);
                } else {
                    if(openByDiamonds) {
                        item.priceLayout.transform.GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_DiamondIcon);
                    } else {
                        item.priceLayout.transform.GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_KoinIcon);
                    }
                    item.priceLayout.transform.GetChild(0).gameObject.SetActive(true);
                    item.priceLayout.transform.GetChild(0).GetComponent<LocalizationUIElement>().text = price;
                    item.priceLayout.gameObject.SetActive(true);
                }
                // The star requirement row appears only when at least one star is needed.
                if(starCountToOpen > 0) {
                    item.starLayout.gameObject.SetActive(true);
                    item.starLayout.transform.GetChild(0).GetComponent<LocalizationUIElement>().text = starCountToOpen.ToString();
                } else {
                    item.starLayout.gameObject.SetActive(false);
                }
                childTra.GetChild(0).GetComponent<Image>().material = ProgressPanelsV2.instance.grayscaleMaterial;
                item.bottom_info.gameObject.SetActive(false);
            } else {
                item.lock_image.gameObject.SetActive(false);
                item.priceLayout.gameObject.SetActive(false);
                item.starLayout.gameObject.SetActive(false);

                // Only accessory tiles (those with a loc ID) can show the effect icon, and only
                // when one was supplied; otherwise the icon slot is hidden.
                if(locId != Loc.ID.loc_none) {
                    if(extraSprite != null) {
                        item.bottom_info.transform.GetChild(0).GetComponent<Image>().sprite = extraSprite;
                    } else {
                        item.bottom_info.transform.GetChild(0).gameObject.SetActive(false);
                    }
                    item.bottom_info.transform.GetChild(1).GetComponent<LocalizationUIElement>().text = level;
                } else {
                    item.bottom_info.transform.GetChild(0).gameObject.SetActive(false);
                    item.bottom_info.transform.GetChild(1).GetComponent<LocalizationUIElement>().text = level;
                }
            }
        }
    }

    public void populateAccessoryItems() {
        // Called before the loop that builds the tiles.
        GloFu.setAccessoryEffectValues();
        int i = 0;
        int setCurrent = 0;
        Loc.ID currentId = Loc.ID.loc_none;
        // The accessory already in GlobalController decides which tile the list scrolls to.
        if(GlobalController.currentUpgradeAccessory.shopItems.shopItemID != Loc.ID.loc_none) {
            currentId = GlobalController.currentUpgradeAccessory.shopItems.shopItemID;
        }
        foreach(AccessoryManager.AccessoryInfo info in ResLoad.instance.accessoryManager.listAccessorys) {
            bool unlocked = GloFu.isAccessoryUnlocked(info.shopItems.shopItemID);
            int costvalue = 0;
            // getPrice fills costvalue and returns whether the price is in diamonds, which picks
            // the currency icon on the tile.
            bool isDiamondPrice = GloFu.getPrice(info.restrictionValues.priceDiamonds, info.restrictionValues.priceKoins, ref costvalue);
            // The level text is the absolute value followed by the marking, so a value of -5 shows
            // as "5" and then the marking.
            populatePanelItemValues(Loc.getString(info.shopItems.shopItemID), info.shopItems.getIcon_hat, ResLoad.instance.getAccessoryEffectSprite(info.accessoryEffectType), costvalue.ToString(), unlocked, Color.cyan, isDiamondPrice, i, info.shopItems.shopItemID, info.restrictionValues.unlock_challengesCompleted, Mathf.Abs(info.value).ToString() + " " + info.valueMarking.ToString());
            if(currentId == info.shopItems.shopItemID) {
                // The scroll target is one before the current tile. If the current accessory is
                // the third tile (i = 2), setCurrent is 1; for the first tile it is -1. It stays 0
                // when nothing matches.
                setCurrent = i - 1;
            }
            i++;
        }
        // Expects the panel's second child to hold the ScrollRect. i is now the number of tiles
        // built.
        GloFu.setScrollRectPositionAndSize(items, transform.GetChild(1).GetComponent<ScrollRect>(), setCurrent, i);
        calcAndShowAllBonuses(accessory_bonus_info, lowerheader);
        // In this file, the lower header with the bonus info is switched on only in the accessory
        // view.
        lowerheader.gameObject.SetActive(true);
    }

    public void populateHelperUpgradeItems() {
        int i = 0;
        int setCurrent = 0;
        Gval.GLOBALTYPE currentType = Gval.GLOBALTYPE.None;
        // Without a helper in GlobalController, currentType stays None, no tile matches, and
        // setCurrent stays 0.
        if(GlobalController.currentGeneralUpgradeBoost != null) {
            currentType = GlobalController.currentGeneralUpgradeBoost.myGlobalType;
        }
        foreach(BoostInfoAsset.Boost info in ResLoad.instance.generalBoostInfo.boosts) {
            bool unlocked = info.unlocked;
            int costvalue = 0;
            bool isDiamondPrice = GloFu.getPrice(info.curr.restrictionValues.priceDiamonds, info.curr.restrictionValues.priceKoins, ref costvalue);
            // The level is shown one-based: currLevel 0 appears as the ui_text_level string
            // followed by 1.
            populatePanelItemValues(Loc.getString(info.boostName), info.curr.icon, costvalue.ToString(), unlocked, Color.cyan, isDiamondPrice, i, info.myGlobalType, info.curr.restrictionValues.unlock_challengesCompleted, Loc.getString(Loc.ID.ui_text_level) + " " + (info.currLevel + 1).ToString());
            if(currentType == info.myGlobalType) {
                setCurrent = i - 1;
            }
            i++;
        }
        GloFu.setScrollRectPositionAndSize(items, transform.GetChild(1).GetComponent<ScrollRect>(), setCurrent, i);
    }

    public void populateCharacterUpgradeItems() {
        int i = 0;
        int setCurrent = 0;
        Gval.GLOBALTYPE currentType = Gval.GLOBALTYPE.None;
        // Falls back to the selected character, so the list scrolls toward it when no upgrade
        // target is set.
        if(GlobalController.updgradeCharacter != null) { 
            currentType = GlobalController.updgradeCharacter.myType;
        } else {
            currentType = GlobalController.selectedCharacter.myType;
        }
        foreach(CharacterInfoAsset info in ResLoad.instance.CharacterAssets.characters) {
            bool unlocked = GloFu.isCharacterUnlocked(info.myType);
            int costvalue = 0;
            bool isDiamondPrice = GloFu.getPrice(info.restrictionValues.priceDiamonds, info.restrictionValues.priceKoins, ref costvalue);
            Color color = Color.white;
            // Premium characters share one premium color; all others are tinted by their theme
            // restriction.
            if(!info.restrictionValues.premiumCharacter) {
                color = ResLoad.instance.generalConfigsAsset.returnThemeColor(info.restrictionValues.themeRestriction);
            } else {
                color = ResLoad.instance.generalConfigsAsset.returnPremiumColor();
            }
            string bottomL1 = Loc.getString(Loc.ID.ui_text_level) + " " + info.currLevelId.ToString();
            // Premium characters always show the max-level text. Others show it once currLevelId
            // equals the number of level values; with 5 level values, currLevelId 5 shows max
            // level.
            if(info.restrictionValues.premiumCharacter || info.currLevelId == info.characterLevelValues.Length) {
                bottomL1 = Loc.getString(Loc.ID.ui_text_max_level);
            }
            // The tile icon comes from the first entry of the character's boosts, so each
            // character needs at least one boost.
            populatePanelItemValues(Loc.getString(info.charNameId), info.characterBoost.boosts[0].getBoostIcon(), costvalue.ToString(), unlocked, color, isDiamondPrice, i, info.myType, info.restrictionValues.unlock_challengesCompleted, bottomL1);
            if(currentType == info.myType) {
                setCurrent = i - 1;
            }
            i++;
        }
        // Same scroll call as in the other two lists, using the one-before index computed in the
        // loop.
        GloFu.setScrollRectPositionAndSize(items, transform.GetChild(1).GetComponent<ScrollRect>(), setCurrent, i);
    }
}
