/*
 * Drives the character detail panel for the character held in GlobalController.updgradeCharacter.
 * show() wires the cancel button and the free-upgrade button, and setUp() reads the character's
 * unlock state. setUp() then configures the main action button and activates exactly one info
 * panel, filling its lore text and stat sliders. setupInfo() gets string arguments: the confirm_*
 * cases turn the action button into a confirm step, and the unlock_* cases apply the purchase
 * through ResLoad. The panel chosen during setUp is kept in currentInfoPanel, and the confirm
 * cases read it, so setUp must have run first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The action button is expected to have three children: child 0, child 1 (the clickable part,
/// holding the price text at GetChild(0).GetChild(0) and the currency icon at
/// GetChild(0).GetChild(1)), and child 2 (the label).
/// </summary>
public class CharacterUpgradePanel : MenuPanelBase
{
    public Transform character_name;

    public RectTransform CharacterInfoPanel_locked_basic_character;
    public RectTransform CharacterInfoPanel_unlocked_basic_character;
    public RectTransform CharacterInfoPanel_locked_premium_character;
    public RectTransform CharacterInfoPanel_lore;

    public Image ability_image;

    public MouseDownMethodCall buttonCancel;
    public RectTransform upgradeButton;

    public RectTransform freeUpdgradeButton;
    public LocalizationUIElement freeUpgradeCount;


    /// <summary>
    /// The info panel activated by the last setPanelBasicInfoValues call; setupInfo reads its
    /// InfoPanelReferences, so it is null until setUp has run.
    /// </summary>
    RectTransform currentInfoPanel;
    /// <summary>
    /// Cached in show(); Update keeps this platform element visible.
    /// </summary>
    AnimatedMenuElement AnimatedMenuElement_platform;



    /// <summary>
    /// Runs every frame: if the platform display has been deactivated anywhere, it is switched back
    /// on and its show animation is replayed. It has no effect until show() has cached the element.
    /// </summary>
    private void Update()
    {
        if (AnimatedMenuElement_platform != null && !AnimatedMenuElement_platform.gameObject.activeSelf)
        { 
            AnimatedMenuElement_platform.gameObject.SetActive(true); 
            AnimatedMenuElement_platform.showAnimated(); 
        } 
    }

    /// <summary>
    /// Swaps the texture on the currently active background mesh; assigning through .material gives
    /// that renderer its own material instance, so other users of the shared material keep their
    /// texture.
    /// </summary>
    public override void init()
    {
        ProgressPanelsV2.instance.backgroundImages[ProgressPanelsV2.instance.activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = Resources.Load<Texture>("Sprites/Menu/BackgroundImages/shop_background_image2");
    }

    public override void show()
    {
        // The 1 passed with this transform is stored by ProgressPanelsV2 for navigating back.
        ProgressPanelsV2.instance.setPreviousScreenSetupValue(transform, 1);  
        animatedMenuElement.showAnimated();

        // By default the cancel button carries this panel's own arg. When the panel was opened
        // with "1c", the cancel click instead sends event_upgradepanel with "1c_back".
        buttonCancel.arg1 = arg;
        if(arg == "1c")
        {
            buttonCancel.GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.event_upgradepanel;
            buttonCancel.arg1 = "1c_back";
        }

        setUp();

        // Cached after setUp so Update can restore the character platform every frame.
        AnimatedMenuElement_platform = ProgressPanelsV2.instance.characterDisplay.GetComponent<AnimatedMenuElement>();
        

        // The free-upgrade button appears only when the player has at least one free upgrade and
        // the character exists, is unlocked and has a next level. The count is shown in brackets,
        // for example " (3)". setupInfo repeats this check after spending one.
        if (ScoreCounter.instance.playerFreeUpgrades > 0 && GlobalController.updgradeCharacter != null && GlobalController.updgradeCharacter.unlocked && GlobalController.updgradeCharacter.hasNextLvl)
        {
            freeUpdgradeButton.gameObject.SetActive(true);
            freeUpgradeCount.text = " (" + ScoreCounter.instance.playerFreeUpgrades + ")";
        }
        else
        {
            freeUpdgradeButton.gameObject.SetActive(false);
        }
    }
    
    public void setUp()
    {
        // The info button is taken from the first grandchild only when that hierarchy exists;
        // otherwise infoButton keeps its previous value.
        if (this.transform.childCount > 0 && this.transform.GetChild(0).childCount > 0)
        {
            this.infoButton = this.transform.GetChild(0).GetChild(0);
        }

        character_name.GetComponent<LocalizationUIElement>().text = Loc.getString(GlobalController.updgradeCharacter.charNameId);
        // The ability icon always comes from the first boost of the character's type.
        ability_image.sprite = ResLoad.instance.findBoostInfoAsset_all(GlobalController.updgradeCharacter.myType).boosts[0].getBoostIcon();

        // Unlock state comes from GloFu rather than the asset's unlocked flag; both the button
        // setup and the panel choice below use this value.
        bool unlocked = GloFu.isCharacterUnlocked(GlobalController.updgradeCharacter.myType); 

        setUnlockButton(unlocked);

        if (!GlobalController.updgradeCharacter.restrictionValues.premiumCharacter)
        {
            setGraphicsAndInfo(false, unlocked);
        }
        else
        {
            setGraphicsAndInfo(true, unlocked);
        }
    }

    /// <summary>
    /// Sets the action button into one of three states: locked (buy with coins or diamonds),
    /// unlocked with another level (buy upgrade with coins), or fully upgraded (button hidden).
    /// </summary>
    private void setUnlockButton(bool isUnlocked)
    {
        if (!upgradeButton.GetChild(1).gameObject.activeSelf)
        {
            upgradeButton.GetComponent<RectTransform>().localScale = upgradeButton.GetComponent<RectTransform>().localScale / 1.5f;
        }
        upgradeButton.GetChild(0).gameObject.SetActive(true);
        upgradeButton.GetChild(1).gameObject.SetActive(true);
        upgradeButton.gameObject.SetActive(true);

        if (!isUnlocked)
        {
            // A locked character's button sends ui_restricted_clicked with "player_char_locked";
            // the upgrade state below sends ui_upgrade_character with "unlock_upgrade_item"
            // instead.
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_restricted_clicked;
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = "player_char_locked";

            int price = 0;
            // GloFu.getPrice writes the price through the ref argument and returns true when the
            // price is in diamonds; the icon chosen below follows that flag.
            bool isDiamond = GloFu.getPrice(GlobalController.updgradeCharacter.restrictionValues.priceDiamonds, GlobalController.updgradeCharacter.restrictionValues.priceKoins, ref price);

            // A zero or negative price hides the whole button, so a character without a price
            // cannot be bought from this panel.
            if (price <= 0)
            {
                upgradeButton.gameObject.SetActive(false);
            }
            else
            {
                if (isDiamond)
                {
                    upgradeButton.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_DiamondIcon);
                }
                else
                {
                    upgradeButton.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_KoinIcon);
                }

                upgradeButton.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = price.ToString();
                upgradeButton.transform.GetChild(2).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.button_unlock);
            }
        }
        else if (GlobalController.updgradeCharacter.hasNextLvl)
        {
            upgradeButton.transform.GetChild(2).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.button_upgrade));
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_upgrade_character;
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = "unlock_upgrade_item";

            // The upgrade cost is the coin price of the next level entry. For example, with
            // currLevelIndex 2 it reads characterLevelValues[3]. The array must therefore hold at
            // least one more entry whenever hasNextLvl is true.
            int nextPrice = GlobalController.updgradeCharacter.characterLevelValues[GlobalController.updgradeCharacter.currLevelIndex + 1].priceKoins;

            upgradeButton.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = nextPrice.ToString();
            upgradeButton.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_KoinIcon);
        }
        else
        {
            // An unlocked character at its last level has nothing to buy, so the button is hidden.
            upgradeButton.gameObject.SetActive(false);
        }
    }

    protected override void closeMe()
    {
        // Removes the spawned character model from the menu holder before the hide animation
        // starts.
        GloFu.destroyChildren(MainMenu.instance.characterholder);
        animatedMenuElement.hideAnimated();
    }

    protected override void destroyed()
    {
    }

    /// <summary>
    /// Dispatches on the string argument. The two confirm_* cases are the first click: they relabel
    /// the action button as ui_confirm, rewire it to event_unlockitem carrying the same arg, and
    /// tint it yellow. The unlock_* cases apply the purchase and reset the tint to white.
    /// </summary>
    protected override void setupInfo(string arg)
    {
        if (arg == "confirm_unlock")
        {
            upgradeButton.transform.GetChild(2).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_confirm);
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.event_unlockitem;
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = arg;

            // Needs currentInfoPanel from setUp; the header is turned green to mark the pending
            // unlock.
            InfoPanelReferences infoRefComp = currentInfoPanel.GetComponent<InfoPanelReferences>();
            infoRefComp.header_text.text = string.Format("<color=green>{0}</color>", Loc.getString(Loc.ID.button_unlock));
            foxGuide.instance.foxGuideEventReceived(Loc.ID.event_switchinfoui, "1");

            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.button_unlock, transform, string.Empty);

            if (upgradeButton.GetChild(1) != null)
            {
                upgradeButton.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 0.514f);
            }

        }
        else if (arg == "confirm_upgrade")
        {
            upgradeButton.transform.GetChild(2).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_confirm);
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.event_unlockitem;
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = arg;

            InfoPanelReferences infoRefComp = currentInfoPanel.GetComponent<InfoPanelReferences>();
            // Rebuilds the sliders in preview mode, so each bar shows current and next-level
            // values with the gain text.
            setCharacterSliderValues(infoRefComp, true );
            infoRefComp.header_nextlevel_text.gameObject.SetActive(true);
            // Shows the level the upgrade leads to: with currLevelId 3 the text reads
            // "<ui_text_level> 4" in green.
            string nextlevel = Loc.getString(Loc.ID.ui_text_level) + " " + (GlobalController.updgradeCharacter.currLevelId + 1);
            nextlevel = string.Format( "<color=#5AC63AFF>{0}</color>", nextlevel );

            infoRefComp.header_nextlevel_text.text = nextlevel;
            foxGuide.instance.foxGuideEventReceived(Loc.ID.event_switchinfoui, "0");

            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.button_unlock, transform, string.Empty);

            if (upgradeButton.GetChild(1) != null)
            {
                upgradeButton.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 0.514f);
            }
        }
        else if (arg == "unlock_item")
        {
            // After the unlock, the character becomes the theme's selected character and its first
            // boost becomes the active boost.
            ResLoad.instance.unlock_character(GlobalController.updgradeCharacter);

            if (GlobalController.updgradeCharacter.restrictionValues.premiumCharacter)
            {
                // Only a premium character replaces selectedCharacter. For a basic one, the block
                // below works on whichever character was already selected.
                GlobalController.selectedCharacter = GlobalController.updgradeCharacter;
            }

            // Basic characters are stored under the theme index taken from their theme restriction
            // minus one; for example, a restriction cast to 2 writes themeInfos[1]. Premium
            // characters go into the currently active theme instead.
            if (!GlobalController.selectedCharacter.restrictionValues.premiumCharacter)
            {
                ResLoad.instance.themeInfos[(int)GlobalController.selectedCharacter.restrictionValues.themeRestriction - 1].selectedThemeCharacter = GlobalController.selectedCharacter;
                GlobalController.currentCharacterBoost = GlobalController.selectedCharacter.characterBoost.boosts[0];
            }
            else
            {
                ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].selectedThemeCharacter = GlobalController.selectedCharacter;
                GlobalController.currentCharacterBoost = GlobalController.selectedCharacter.characterBoost.boosts[0];
            }

            if (upgradeButton.GetChild(1) != null)
            {
                upgradeButton.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1);
            }
        }
        else if (arg == "unlock_upgrade_item")
        {
            // Paid upgrade; the next case performs the same upgrade through the free-upgrade path.
            ResLoad.instance.unlock_characterUpgrade(GlobalController.updgradeCharacter, true);

            if (upgradeButton.GetChild(1) != null)
            {
                upgradeButton.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1);
            }
        }
        else if (arg == "unlock_upgrade_item_ad")
        {
            // The second argument is false here, unlike the paid path; one free upgrade is then
            // spent from ScoreCounter.
            ResLoad.instance.unlock_characterUpgrade(GlobalController.updgradeCharacter, false);

            if (upgradeButton.GetChild(1) != null)
            {
                upgradeButton.GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1);
            }

            ScoreCounter.instance.payWithFreeUpgrade(1);


            // Re-evaluates the free-upgrade button with the same condition as show(), so it hides
            // once the count reaches zero or the character hits its last level.
            if (ScoreCounter.instance.playerFreeUpgrades > 0 && GlobalController.updgradeCharacter != null && GlobalController.updgradeCharacter.unlocked && GlobalController.updgradeCharacter.hasNextLvl)
            {
                freeUpdgradeButton.gameObject.SetActive(true);
                freeUpgradeCount.text = " (" + ScoreCounter.instance.playerFreeUpgrades + ")";
            }
            else
            {
                freeUpdgradeButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides every info panel first so that only the one picked in setInsidePanelInfo stays active.
    /// Premium characters skip setGraphics, so their model is never turned into the black
    /// silhouette.
    /// </summary>
    private void setGraphicsAndInfo(bool premiumCharacter, bool isUnlocked)
    {
        setAllInfosNotActive();

        if (premiumCharacter)
        {
            setInsidePanelInfo(premiumCharacter, isUnlocked);
            ProgressPanelsV2.instance.updateRotatingDisplay(555);
        }
        else
        {
            setGraphics(isUnlocked);
            setInsidePanelInfo(premiumCharacter, isUnlocked);
            ProgressPanelsV2.instance.updateRotatingDisplay(555);
        }
    }

    /// <summary>
    /// Picks the panel for one of four cases: locked premium, unlocked premium, locked basic and
    /// unlocked basic. Both unlocked cases reuse the unlocked-basic panel and rebuild its stat
    /// sliders.
    /// </summary>
    private void setInsidePanelInfo(bool premiumCharacter, bool isUnlocked)
    {
        if (premiumCharacter)
        {
            if (!isUnlocked)
            {
                InfoPanelReferences infoRefComp = setPanelBasicInfoValues(CharacterInfoPanel_locked_premium_character, isUnlocked);

                infoRefComp.header_text.text = string.Format("<color=#FEA621FF>{0}</color>", Loc.getString(Loc.ID.ui_text_locked));

                // Locked premium text: the premium label in the configured premium colour, a blank
                // line, then the note that the character works on any stage.
                string appendString = GloFu.changeStringColor(Loc.getString(Loc.ID.ui_text_premium_characters) + "\n\n", ResLoad.instance.generalConfigsAsset.premiumColor);
                string finalString = appendString + Loc.getString(Loc.ID.ui_text_canbeusedanystage);

                infoRefComp.gain_stars_text.text = finalString;
               
            }
            else
            {
                InfoPanelReferences infoRefComp = setPanelBasicInfoValues(CharacterInfoPanel_unlocked_basic_character, isUnlocked);
                infoRefComp.header_text.text = GloFu.changeStringColor(Loc.getString(Loc.ID.ui_text_premium), ResLoad.instance.generalConfigsAsset.premiumColor);

                // The slider group is emptied before the stat sliders are rebuilt, so repeated
                // setUp calls do not stack sliders.
                GloFu.destroyChildren(infoRefComp.sliders_layout_group);
                RectTransform spawnRect = Instantiate(infoRefComp.slider_prefab, Vector3.zero, Quaternion.identity);
                spawnRect.SetParent(infoRefComp.sliders_layout_group, false);
                setCharacterSliderValues(infoRefComp, false);

                foxGuide.instance.foxGuideEventReceived(Loc.ID.event_switchinfoui, "0");
            }
        }
        else if (!isUnlocked)
        {
            InfoPanelReferences infoRefComp = setPanelBasicInfoValues(CharacterInfoPanel_locked_basic_character, isUnlocked);

            // Locked basic characters show the number of completed challenges from
            // restrictionValues, for example "<ui_text_gain> 5".
            infoRefComp.gain_stars_text.text = Loc.getString(Loc.ID.ui_text_gain) + " " + GlobalController.updgradeCharacter.restrictionValues.unlock_challengesCompleted.ToString();
            infoRefComp.header_text.text = string.Format("<color=#FEA621FF>{0}</color>", Loc.getString(Loc.ID.ui_text_locked));
            setThemeBasedUnlockButton(GlobalController.updgradeCharacter);

        }
        else
        {
            InfoPanelReferences infoRefComp = setPanelBasicInfoValues(CharacterInfoPanel_unlocked_basic_character, isUnlocked);
            setHeaderTextBasedOnLevel(infoRefComp);
            infoRefComp.header_nextlevel_text.gameObject.SetActive(false);

            GloFu.destroyChildren(infoRefComp.sliders_layout_group);
            setCharacterSliderValues(infoRefComp, false);

            foxGuide.instance.foxGuideEventReceived(Loc.ID.event_switchinfoui, "0");
        }
    }

    /// <summary>
    /// Applies only when level 1 of the character's theme is still locked. It hides the price and
    /// click children of the action button and enlarges the button by 1.5 times. Its label then
    /// asks the player to unlock that theme first.
    /// </summary>
    private void setThemeBasedUnlockButton(CharacterInfoAsset charInfo)
    {
        if (!ProgressPanelsV2.isLevelUnlocked((int)charInfo.restrictionValues.themeRestriction, 1))
        {
            upgradeButton.GetChild(0).gameObject.SetActive(false);
            upgradeButton.GetChild(1).gameObject.SetActive(false);
            upgradeButton.GetComponent<RectTransform>().localScale = upgradeButton.GetComponent<RectTransform>().localScale * 1.5f;
            upgradeButton.GetChild(2).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.ui_text_unlock_first), Loc.getString(ThemeInfo.themeToLocID(charInfo.restrictionValues.themeRestriction)));
        }
    }

    /// <summary>
    /// Activates the given panel, records it as currentInfoPanel, fills lore and ability text and
    /// hands its animator to setAnimator. Callers then fill the remaining fields through the
    /// returned references.
    /// </summary>
    private InfoPanelReferences setPanelBasicInfoValues(RectTransform panelToFillInfo, bool unlocked)
    {
        panelToFillInfo.gameObject.SetActive(true);
        currentInfoPanel = panelToFillInfo;
        fillLoreInfo(currentInfoPanel, unlocked);

        InfoPanelReferences infoRefComp = currentInfoPanel.GetComponent<InfoPanelReferences>();
        setAnimator(infoRefComp.info_panel_animator);


        return infoRefComp;
    }

    private void setHeaderTextBasedOnLevel(InfoPanelReferences InfoPanelReferencesComp)
    {
        if (GlobalController.updgradeCharacter.hasNextLvl)
        {
            // Uses currLevelId as is, so the header shows the current level; the confirm_upgrade
            // preview shows currLevelId + 1.
            string nextlevel = Loc.getString(Loc.ID.ui_text_level) + " " + GlobalController.updgradeCharacter.currLevelId;

            if (InfoPanelReferencesComp.header_text != null)
            {
                InfoPanelReferencesComp.header_text.text = string.Format("<color=#FEA621FF>{0}</color>", nextlevel);
            }
        }
        else
        {
            if (InfoPanelReferencesComp.header_text != null)
            {
                InfoPanelReferencesComp.header_text.text = string.Format("<color=#FEA621FF>{0}</color>", Loc.getString(Loc.ID.ui_text_max_level));
            }
        }
    }

    /// <summary>
    /// Builds three sliders, one each for ability, health and damage resistance. With upgrade false
    /// each bar shows only the current value. With upgrade true each bar also shows the next-level
    /// value and a green gain text.
    /// </summary>
    private void setCharacterSliderValues(InfoPanelReferences infoPanelRefComp, bool upgrade)
    {
        int currLvlIndex = GlobalController.updgradeCharacter.currLevelIndex;

        CharacterInfoAsset.CharacterLevelValues[] levelValues = GlobalController.updgradeCharacter.characterLevelValues;

        GloFu.destroyChildren(infoPanelRefComp.sliders_layout_group.transform);
        BoostInfoAsset.Boost boost = GlobalController.updgradeCharacter.characterBoost.boosts[0];
        // Both effect arrays are read as [0] = label, [1] = numeric text.
        string[] boostInfo = boost.getEffectInfo(boost.currLevel);
        string[] maxBoostInfo = boost.getMaxEffectInfo();

        float maxNumValue = -1;



        float maxValueNum = -1;
        // float.TryParse writes 0 when it fails, so an unparsable effect text counts as 0 rather
        // than the -1 set above.
        float.TryParse(boostInfo[1], out maxNumValue);
        float.TryParse(maxBoostInfo[1], out maxValueNum);

        string boostValue = boostInfo[1] + " " + Loc.getString(boost.effectUnit);

        // The ability bar is scaled against the boost's maximum effect. For example, with current
        // 4 and max 10: 10 * 4 / 10 = 4 on a bar whose maximum is 10.
        float value = maxValueNum * maxNumValue / maxValueNum;

        if (upgrade)
        {
            string valueString = "";

            float sValue = 0.0f;

            // The ability gain is shown only if the next level entry upgrades the ability;
            // otherwise the bar text keeps the plain current value.
            if (levelValues[currLvlIndex + 1].UpdgradeAbility)
            {
                 string valueType = "-1";
                 // The character at the argument position of the localized effect text decides the
                 // sign format: "3" is shown as a reduction, any other value as a gain.
                 valueType = Loc.getString(boost.effectInfo)[GloFu.getArgumentIndexFromString(Loc.getString(boost.effectInfo))].ToString();

                 if(valueType == "-1")
                 {
                     return;
                 }
               
                 string[] nextBoostInfo = boost.getEffectInfo(boost.currLevel + 1);

                 float nextValueNum = -1;
                 if (!float.TryParse(nextBoostInfo[1], out nextValueNum)) nextValueNum = -1;

                 if (nextValueNum != -1 && boost.hasNextLvl)
                 {
                     if (valueType != "3")
                     {
                         // For example, current 4 and next 6 give sValue 2 and the text "+2
                         // <unit>" in green. With type "3", current 5 and next 4 give "- 1
                         // <unit>".
                         sValue = nextValueNum - maxNumValue;
                         valueString = GloFu.changeStringColor("+" + sValue + " " + Loc.getString(boost.effectUnit), new Color32(90, 198, 58, 255)) ; 

                     }
                     else
                     {
                         sValue = nextValueNum - maxNumValue;
                         valueString = GloFu.changeStringColor("- " + Mathf.Abs(sValue) + " " +  Loc.getString(boost.effectUnit), new Color32(90, 198, 58, 255));
                     }
                 }
               
            }
            else
            {
                valueString = boostValue;
            }

            instantiateAndSetSliderValues(infoPanelRefComp, value, sValue, maxValueNum, string.Format("{0} {1}", Loc.getString(Loc.ID.ui_text_ability), boostInfo[0]), valueString, upgrade);

             // Health gain is the next level's health minus the current one. With 100 now and 120
             // next, it shows "+ 20" in green. A zero gain shows the plain current health.
             sValue = GlobalController.updgradeCharacter.returnNextHealthValue() - levelValues[GlobalController.updgradeCharacter.currLevelIndex].Health;

                valueString = "+ " + sValue;

                if (sValue == 0)
                {
                    valueString = levelValues[GlobalController.updgradeCharacter.currLevelIndex].Health.ToString();
                }
                else
                {
                    valueString = GloFu.changeStringColor(valueString, new Color32(90, 198, 58, 255));
                }

              // The bar maximum is the health of the last level entry, so a fully upgraded
              // character fills the bar.
              instantiateAndSetSliderValues(infoPanelRefComp, levelValues[GlobalController.updgradeCharacter.currLevelIndex].Health, GlobalController.updgradeCharacter.returnNextHealthValue(), levelValues[levelValues.Length-1].Health, Loc.getString(Loc.ID.ui_health), valueString, upgrade);

              // Same rule as health: with resistance 10 now and 15 next, it shows "+ 5"; with no
              // change, it shows the current value without colour.
              sValue = GlobalController.updgradeCharacter.returnNextDamageResistanceValue() - levelValues[GlobalController.updgradeCharacter.currLevelIndex].DamageResistance;
              valueString = "+ " +sValue;

              if (sValue == 0)
              {
                  valueString = levelValues[GlobalController.updgradeCharacter.currLevelIndex].DamageResistance.ToString();
              }
              else
              {
                  valueString = GloFu.changeStringColor(valueString, new Color32(90, 198, 58, 255));
              }

              instantiateAndSetSliderValues(infoPanelRefComp, levelValues[currLvlIndex].DamageResistance, GlobalController.updgradeCharacter.returnNextDamageResistanceValue(), levelValues[levelValues.Length - 1].DamageResistance, Loc.getString(Loc.ID.ui_text_damage_reduction), valueString, upgrade);
        }
        else
        {
            // Without the preview, the next-level argument is 0 and the texts are the plain
            // current values; only damage resistance gets a " %" suffix.
            instantiateAndSetSliderValues(infoPanelRefComp, value, 0, maxValueNum, string.Format("{0} {1}", Loc.getString(Loc.ID.ui_text_ability), boostInfo[0]), boostValue, upgrade);
            instantiateAndSetSliderValues(infoPanelRefComp, levelValues[currLvlIndex].Health, 0, levelValues[levelValues.Length - 1].Health, Loc.getString(Loc.ID.ui_health), levelValues[currLvlIndex].Health.ToString(), upgrade);
            instantiateAndSetSliderValues(infoPanelRefComp, levelValues[currLvlIndex].DamageResistance, 0, levelValues[levelValues.Length - 1].DamageResistance, Loc.getString(Loc.ID.ui_text_damage_reduction), levelValues[currLvlIndex].DamageResistance.ToString() + " %", upgrade);
        }
    }

    /// <summary>
    /// Spawns one slider row under the panel's layout group. Child 1 is the current-value bar and
    /// child 0 is the next-level bar. The header and value labels are children of child 0. In
    /// preview mode both bars share maxValue; otherwise the next-level bar is zeroed.
    /// </summary>
    private void instantiateAndSetSliderValues(InfoPanelReferences infoPanelRefComp,float value, float nextValue, float maxValue, string textHeader, string textValue, bool upgrade)
    {
        RectTransform spawnRect = Instantiate(infoPanelRefComp.slider_prefab, Vector3.zero, Quaternion.identity);

        if (!upgrade)
        {
            spawnRect.SetParent(infoPanelRefComp.sliders_layout_group, false);

            spawnRect.GetChild(0).GetComponent<Slider>().value = 0;
            spawnRect.GetChild(1).GetComponent<Slider>().maxValue = maxValue;
            spawnRect.GetChild(1).GetComponent<Slider>().value =value;

            spawnRect.GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = textHeader;
            spawnRect.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = textValue;
        }
        else
        {
            spawnRect.SetParent(infoPanelRefComp.sliders_layout_group, false);

            spawnRect.GetChild(0).GetComponent<Slider>().maxValue = maxValue;
            spawnRect.GetChild(0).GetComponent<Slider>().value = nextValue;
            spawnRect.GetChild(1).GetComponent<Slider>().maxValue = maxValue;
            spawnRect.GetChild(1).GetComponent<Slider>().value = value;

            spawnRect.GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = textHeader;
            spawnRect.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = textValue;
        }
    }

    /// <summary>
    /// Builds one row per description from the boost's stats struct. usedBoostValues[i] gives the
    /// index into maxValues, currentValues and nextValues.
    /// </summary>
    private void setSliderValue(InfoPanelReferences infoPanelRefComp, bool upgrade)
    {
        BoostInfoAsset.BoostUpgradeValues validValuesStruct = GlobalController.updgradeCharacter.characterBoost.boosts[0].getBoostStats();

        GloFu.destroyChildren(infoPanelRefComp.sliders_layout_group.transform);
        for (int i = 0; i < validValuesStruct.descriptions.Length; i++)
        {
            RectTransform spawnRect = Instantiate(infoPanelRefComp.slider_prefab, Vector3.zero, Quaternion.identity);
            spawnRect.SetParent(infoPanelRefComp.sliders_layout_group, false);

            spawnRect.GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.ui_text_ability) + " " + validValuesStruct.descriptions[i], validValuesStruct.currentValues) ;

            int usedSliderVal = (int)(float)validValuesStruct.usedBoostValues[i];

            if (!upgrade)
            {
               float thisMaxValue = (float)validValuesStruct.maxValues[(int)(float)validValuesStruct.usedBoostValues[i]];
                spawnRect.GetChild(1).GetComponent<Slider>().maxValue = thisMaxValue;
                // max * (current / max) gives the current value itself. For example, max 10 and
                // current 4 give 4 on a bar whose maximum is 10.
                spawnRect.GetChild(1).GetComponent<Slider>().value = thisMaxValue * ((float)validValuesStruct.currentValues[usedSliderVal] / thisMaxValue);
                spawnRect.GetChild(0).GetComponent<Slider>().value = 0;
                spawnRect.GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                float thisMaxValue = (float)validValuesStruct.maxValues[(int)(float)validValuesStruct.usedBoostValues[i]];
                spawnRect.GetChild(1).GetComponent<Slider>().maxValue = thisMaxValue;
                spawnRect.GetChild(1).GetComponent<Slider>().value = thisMaxValue * ((float)validValuesStruct.currentValues[usedSliderVal] / thisMaxValue);
                spawnRect.GetChild(0).GetComponent<Slider>().maxValue = thisMaxValue;
                spawnRect.GetChild(0).GetComponent<Slider>().value =  thisMaxValue * ((float)validValuesStruct.nextValues[usedSliderVal] / thisMaxValue); 

                // Index 3 shows the raw difference without a plus sign. For example, next 3 and
                // current 5 show "-2", while other indices show "+2" for current 4 and next 6.
                if (usedSliderVal != 3)
                {
                    spawnRect.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format("+{0}", ((float)validValuesStruct.nextValues[usedSliderVal] - (float)validValuesStruct.currentValues[usedSliderVal]));
                }
                else
                {
                    spawnRect.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = ((float)validValuesStruct.nextValues[usedSliderVal] - (float)validValuesStruct.currentValues[usedSliderVal]).ToString();
                }
                spawnRect.GetChild(0).GetChild(1).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Fills the lore text and the ability block. An unlocked character shows the first boost's
    /// name and description; a locked one shows a large "???" instead.
    /// </summary>
    private void fillLoreInfo(RectTransform infopanel, bool unlocked)
    {
        InfoPanelReferences infoRefComp = infopanel.GetComponent<InfoPanelReferences>();
        infoRefComp.lore_text.text = Loc.getString(GlobalController.updgradeCharacter.charLoreId);

        // The ability heading is coloured with the orange configured in generalConfigsAsset.
        string ability = GloFu.changeStringColor(Loc.getString(Loc.ID.ui_text_ability), ResLoad.instance.generalConfigsAsset.orangeTextCOlor);


        string defaultText;
        if (unlocked)
        {
           defaultText = ability + "\n\n" +  Loc.getString(GlobalController.updgradeCharacter.characterBoost.boosts[0].boostName) + "\n\n" + Loc.getString(GlobalController.updgradeCharacter.characterBoost.boosts[0].boostDescription);
        }
        else
        {
            defaultText = ability + "\n\n\n<size=50>???</size>";
        }
        infoRefComp.ability_text.text = defaultText;
    }

    /// <summary>
    /// The model is expected at characterholder's first grandchild. A locked character is drawn as
    /// an unlit black silhouette, and its ability icon is greyed to half alpha with the overlay
    /// child shown. Unlocking restores the vertex-lit white material and hides the overlay.
    /// Shader.Find only finds shaders included in the build.
    /// </summary>
    private void setGraphics(bool isUnlocked)
    {
        Renderer modelrenderer = MainMenu.instance.characterholder.GetChild(0).GetChild(0).GetComponent<Renderer>();

        if (!isUnlocked)
        {
            modelrenderer.material.shader =  Shader.Find("Unlit/Color");
           modelrenderer.material.color = Color.black;
                ability_image.color = new Color32(128, 128, 128, 128);

            ability_image.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            modelrenderer.material.shader = Shader.Find("Mobile/VertexLit");
            modelrenderer.material.color = Color.white;
            ability_image.color = new Color32(255, 255, 255,255);
            ability_image.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides all four info panels, including the lore panel, before one is chosen and reactivated.
    /// </summary>
    private void setAllInfosNotActive()
    {
        CharacterInfoPanel_lore.gameObject.SetActive(false); 

        CharacterInfoPanel_locked_basic_character.gameObject.SetActive(false);
        CharacterInfoPanel_unlocked_basic_character.gameObject.SetActive(false);
        CharacterInfoPanel_locked_premium_character.gameObject.SetActive(false);
    }
}
