/*
 * Shows one helper boost, the one held in GlobalController.currentGeneralUpgradeBoost, as a menu
 * panel with its 3D model, icon, lore, stat sliders and a single button that offers unlock,
 * upgrade or nothing. show() records the screen, animates in, routes the cancel button and calls
 * setUp, which picks the locked or unlocked info panel and rebuilds its contents. Button presses
 * come back as string keys in setupInfo: the confirm keys turn the button into a confirm step, and
 * the other keys ask ResLoad to perform the unlock or upgrade. setPanelBasicInfoValues stores the
 * active panel in currentInfoPanel, and setupInfo's confirm branches read it, so setUp must have
 * run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelperUpgradePanel : MenuPanelBase {
    public Transform character_name;
    /// <summary>
    /// Shown when the boost is locked; it has a required-challenges line, an orange "locked" header
    /// and hidden lore.
    /// </summary>
    public RectTransform HelperInfoPanel_locked;
    /// <summary>
    /// Shown when the boost is unlocked; it has a level header, a next-level header and a slider
    /// layout group.
    /// </summary>
    public RectTransform HelperInfoPanel_unlocked;
    public Image ability_image;
    public MouseDownMethodCall buttonCancel;
    /// <summary>
    /// Child 1 takes the clicks (MouseDownMethodCall plus a tintable Image), child 1/0/0 holds the
    /// price text, child 1/0/1 the currency icon, and child 2 the button label.
    /// </summary>
    public RectTransform upgradeButton;
    public LocalizationUIElement header_text;

    /// <summary>
    /// Whichever info panel setPanelBasicInfoValues activated last. It is null until setUp has run
    /// once.
    /// </summary>
    private RectTransform currentInfoPanel;
    /// <summary>
    /// Assigned at the end of show from the character display. Until then Update does nothing.
    /// </summary>
    private AnimatedMenuElement AnimatedMenuElement_platform;

    /// <summary>
    /// Each frame, if the platform object has been deactivated elsewhere, this reactivates it and
    /// replays its show animation, so the platform stays visible while the panel is up.
    /// </summary>
    void Update() {
        if (AnimatedMenuElement_platform != null && !AnimatedMenuElement_platform.gameObject.activeSelf) {
            AnimatedMenuElement_platform.gameObject.SetActive(true);
            AnimatedMenuElement_platform.showAnimated();
        }
    }

    public override void init() {
        // Reading .material gives this renderer its own material instance, so changing the texture
        // affects only the active background.
        ProgressPanelsV2.instance.backgroundImages[ProgressPanelsV2.instance.activeBackgroundImageIndex].GetComponent<MeshRenderer>().material.mainTexture = Resources.Load<Texture>("Sprites/Menu/BackgroundImages/shop_background_image2");
    }

    public override void show() {
        // Registers this panel as the previous screen with the value 7 as given.
        ProgressPanelsV2.instance.setPreviousScreenSetupValue(transform, 7);
        animatedMenuElement.showAnimated();
        // By default the cancel button carries the same arg this panel was opened with. For "2c"
        // it is re-pointed to "2c_back" with the upgrade-panel event.
        buttonCancel.arg1 = arg;
        if (arg == "2c") {
            buttonCancel.GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.event_upgradepanel;
            buttonCancel.arg1 = "2c_back";
        }
        // setUp runs before the platform lookup, so the helper display has already been rebuilt
        // when the platform reference is taken.
        setUp();

        AnimatedMenuElement_platform = ProgressPanelsV2.instance.characterDisplay.GetComponent<AnimatedMenuElement>();
    }

    /// <summary>
    /// Fills the name and icon, then sets up the button and the info panel from the boost's
    /// unlocked flag. premiumCharacter is always passed as false from here.
    /// </summary>
    public void setUp() {
        if (transform.childCount > 0 && transform.GetChild(0).childCount > 0) {
            // infoButton is an inherited field. It is taken from the first grandchild only when
            // that hierarchy exists, and otherwise keeps its previous value.
            infoButton = transform.GetChild(0).GetChild(0);
        }
        character_name.GetComponent<LocalizationUIElement>().text = Loc.getString(GlobalController.currentGeneralUpgradeBoost.boostName);
        ability_image.sprite = ResLoad.instance.returnHelperAsset(GlobalController.currentGeneralUpgradeBoost.myGlobalType).curr.icon;

        bool unlocked = GlobalController.currentGeneralUpgradeBoost.unlocked;
        setUnlockButton(unlocked);
        setGraphicsAndInfo(false, unlocked);
    }

    /// <summary>
    /// The button is shown again first because an earlier call may have hidden it. In every branch
    /// that hides it, it stays hidden until the next call.
    /// </summary>
    private void setUnlockButton(bool isUnlocked) {
        upgradeButton.gameObject.SetActive(true);
        if (isUnlocked == false) {
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_restricted_clicked;
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = "player_char_locked";

            int price = 0;
            // getPrice receives both the diamond and the koin price, writes the chosen amount into
            // price and returns whether it is premium. That flag picks the diamond or the koin
            // icon.
            bool isPremiumCurrency = GloFu.getPrice(GlobalController.currentGeneralUpgradeBoost.curr.restrictionValues.priceDiamonds, GlobalController.currentGeneralUpgradeBoost.curr.restrictionValues.priceKoins, ref price);
            // A zero or negative price means there is nothing to buy, so the unlock button is
            // hidden.
            if (price <= 0) {
                upgradeButton.gameObject.SetActive(false);
            } else {
                if (isPremiumCurrency) {
                    upgradeButton.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_DiamondIcon);
                } else {
                    upgradeButton.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_KoinIcon);
                }

                upgradeButton.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = price.ToString();
                upgradeButton.transform.GetChild(2).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.button_unlock);
            }
        } else {
            // A boost at max level has no nextLvl, so the button is hidden instead of offering an
            // upgrade.
            if (GlobalController.currentGeneralUpgradeBoost.hasNextLvl) {
                upgradeButton.transform.GetChild(2).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.button_upgrade));
                upgradeButton.transform.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_upgrade_character;
                upgradeButton.transform.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = "unlock_upgrade_item";
                int price = 0;
                // Diamonds are passed as 0, so upgrades are priced in koins only, which is why the
                // koin icon is set unconditionally.
                GloFu.getPrice(0, GlobalController.currentGeneralUpgradeBoost.nextLvl.restrictionValues.priceKoins, ref price);

                upgradeButton.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = price.ToString();
                upgradeButton.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_KoinIcon);
            } else {
                upgradeButton.gameObject.SetActive(false);
            }
        }
    }

    protected override void closeMe() {
        // Removes the helper model spawned under characterholder before the panel animates out.
        GloFu.destroyChildren(MainMenu.instance.characterholder);
        animatedMenuElement.hideAnimated();
    }

    protected override void destroyed() {
    }

    /// <summary>
    /// Handles the button's string keys. The two confirm keys re-arm the button with
    /// event_unlockitem and the same key, relabel it "confirm" and tint it yellowish (1, 1, 0.514).
    /// The two final keys perform the purchase through ResLoad and reset the tint to white.
    /// </summary>
    protected override void setupInfo(string arg) {
        if (arg == "confirm_unlock") {
            upgradeButton.transform.GetChild(2).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_confirm);
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.event_unlockitem;
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = arg;

            // Uses the panel stored by setPanelBasicInfoValues, so setUp must have run before this
            // key arrives.
            InfoPanelReferences currentInfoPanelCOmp = currentInfoPanel.GetComponent<InfoPanelReferences>();
            currentInfoPanelCOmp.header_text.text = string.Format("<color=green>{0}</color>", Loc.getString(Loc.ID.button_unlock));

            // The fox guide receives "1" here and "0" in the upgrade and unlocked-panel paths.
            foxGuide.instance.foxGuideEventReceived(Loc.ID.event_switchinfoui, "1");

            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.button_unlock, transform, string.Empty);

            if (upgradeButton.GetChild(1) != null) {
                upgradeButton.GetChild(1).GetComponent<Image>().color = new Color(1f, 1, 0.514f);
            }
        } else if (arg == "confirm_upgrade") {
            upgradeButton.transform.GetChild(2).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_confirm);
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.event_unlockitem;
            upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>().arg1 = arg;

            InfoPanelReferences currentInfoPanelCOmp = currentInfoPanel.GetComponent<InfoPanelReferences>();
            // Old sliders are destroyed before rebuilding; otherwise each confirm would add
            // another set to the layout group.
            GloFu.destroyChildren(currentInfoPanelCOmp.sliders_layout_group);
            //Create slider battery
            setSliderValue(currentInfoPanelCOmp, true);

            currentInfoPanelCOmp.header_nextlevel_text.gameObject.SetActive(true);
            // currLevel appears to be zero-based, since the header shows currLevel + 1. The next
            // level is therefore + 2: at currLevel 0 the header reads "Level 1" and this reads
            // "Level 2".
            string nextLvlTExt = Loc.getString(Loc.ID.ui_text_level) + " " + ((GlobalController.currentGeneralUpgradeBoost.currLevel + 2));
            nextLvlTExt = string.Format("<color=green>{0}</color>", nextLvlTExt);
            currentInfoPanelCOmp.header_nextlevel_text.text = nextLvlTExt;

            foxGuide.instance.foxGuideEventReceived(Loc.ID.event_switchinfoui, "0");

            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.button_unlock, transform, string.Empty);

            if (upgradeButton.GetChild(1) != null) {
                upgradeButton.GetChild(1).GetComponent<Image>().color = new Color(1f, 1, 0.514f);
            }
        } else if (arg == "unlock_item") {
            ResLoad.instance.unlock_helper(GlobalController.currentGeneralUpgradeBoost);

            if (upgradeButton.GetChild(1) != null) {
                upgradeButton.GetChild(1).GetComponent<Image>().color = Color.white;
            }
        } else if (arg == "unlock_upgrade_item") {
            ResLoad.instance.unlock_helperUpgrade(GlobalController.currentGeneralUpgradeBoost);

            if (upgradeButton.GetChild(1) != null) {
                upgradeButton.GetChild(1).GetComponent<Image>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// The order matters: everything is hidden and the old model cleared first, then the model is
    /// rebuilt, then the chosen panel is filled. The rotating display is refreshed last with the
    /// value 555 as given.
    /// </summary>
    private void setGraphicsAndInfo(bool premiumCharacter, bool isUnlocked) {
        setAllInfosNotActive();
        setGraphics(isUnlocked);
        setInsidePanelInfo(premiumCharacter, isUnlocked);

        ProgressPanelsV2.instance.updateRotatingDisplay(555);
    }

    /// <summary>
    /// Locked panels show the number of challenges needed to unlock and an orange "locked" header.
    /// Unlocked panels show the level header, hide the next-level header until an upgrade is
    /// confirmed, and rebuild the sliders from scratch.
    /// </summary>
    private void setInsidePanelInfo(bool premiumCharacter, bool isUnlocked) {
        if (isUnlocked == false) {
            InfoPanelReferences InfoPanelReferencesComp = setPanelBasicInfoValues(HelperInfoPanel_locked, isUnlocked);
            InfoPanelReferencesComp.gain_stars_text.text = Loc.getString(Loc.ID.ui_text_gain) + " " + GlobalController.currentGeneralUpgradeBoost.curr.restrictionValues.unlock_challengesCompleted.ToString();
            InfoPanelReferencesComp.header_text.text = string.Format("<color=#FEA621FF>{0}</color>", Loc.getString(Loc.ID.ui_text_locked));
        } else {
            InfoPanelReferences InfoPanelReferencesComp = setPanelBasicInfoValues(HelperInfoPanel_unlocked, isUnlocked);
            setHeaderTextBasesOnAbilityLevel(GlobalController.currentGeneralUpgradeBoost, InfoPanelReferencesComp);
            InfoPanelReferencesComp.header_nextlevel_text.gameObject.SetActive(false);

            GloFu.destroyChildren(InfoPanelReferencesComp.sliders_layout_group);
            setSliderValue(InfoPanelReferencesComp, false);

            foxGuide.instance.foxGuideEventReceived(Loc.ID.event_switchinfoui, "0");
        }
    }

    /// <summary>
    /// Activates the panel, records it as currentInfoPanel for later setupInfo calls, fills the
    /// lore and hands the panel's animator to the inherited setAnimator.
    /// </summary>
    private InfoPanelReferences setPanelBasicInfoValues(RectTransform panelToFillInfo, bool unlocked) {
        panelToFillInfo.gameObject.SetActive(true);
        currentInfoPanel = panelToFillInfo;

        fillLoreInfo(currentInfoPanel, unlocked);

        InfoPanelReferences currentInfoPanelCOmp = currentInfoPanel.GetComponent<InfoPanelReferences>();
        setAnimator(currentInfoPanelCOmp.info_panel_animator);

        return currentInfoPanelCOmp;
    }

    /// <summary>
    /// Shows the level one-based, so currLevel 2 reads "Level 3". A boost with no next level shows
    /// the max-level text instead. A panel without a header_text is left untouched.
    /// </summary>
    private void setHeaderTextBasesOnAbilityLevel(BoostInfoAsset.Boost boost, InfoPanelReferences InfoPanelReferencesComp) {
        if (boost.hasNextLvl) {
            string txt = Loc.getString(Loc.ID.ui_text_level) + " " + (boost.currLevel + 1);
            if (InfoPanelReferencesComp.header_text != null)
                InfoPanelReferencesComp.header_text.text = string.Format("<color=#FEA621FF>{0}</color>", txt);
        } else {
            if (InfoPanelReferencesComp.header_text != null)
                InfoPanelReferencesComp.header_text.text = string.Format("<color=#FEA621FF>{0}</color>", Loc.getString(Loc.ID.ui_text_max_level));
        }
    }

    /// <summary>
    /// Builds up to two sliders from the panel's prefab: duration, only when the current duration
    /// is positive, and effect, only when effectInfo is not loc_none. In each prefab, child 1 is
    /// the slider for the current value, and child 0 is the overlay slider for the next level with
    /// its value label. With upgrade false the overlay is zeroed; with upgrade true it shows the
    /// next-level value.
    /// </summary>
    private void setSliderValue(InfoPanelReferences infoPanelRefComp, bool upgrade) {
        if (GlobalController.currentGeneralUpgradeBoost != null && GlobalController.currentGeneralUpgradeBoost.curr.duration > 0) {
            RectTransform duration_Slider = Instantiate(infoPanelRefComp.slider_prefab, Vector3.zero, Quaternion.identity);
            duration_Slider.SetParent(infoPanelRefComp.sliders_layout_group, false);
            duration_Slider.GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.ui_text_power) + " " + Loc.getString(Loc.ID.boost_effect_duration));

            // The scale maximum is the duration of the last entry in boostLevels.
            float maxvalue = GlobalController.currentGeneralUpgradeBoost.boostLevels[GlobalController.currentGeneralUpgradeBoost.boostLevels.Length - 1].duration;

            if (upgrade == false) {
                duration_Slider.GetChild(1).GetComponent<Slider>().maxValue = maxvalue;
                // (max * d) / max comes back to d. For example, with max 10 and a current duration
                // of 4, 40 / 10 = 4, so the bar sits at 4 of 10 and the label reads "4 sec".
                duration_Slider.GetChild(1).GetComponent<Slider>().value = (maxvalue * GlobalController.currentGeneralUpgradeBoost.curr.duration) / maxvalue;

                duration_Slider.GetChild(0).GetComponent<Slider>().value = 0;
                duration_Slider.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format(GlobalController.currentGeneralUpgradeBoost.curr.duration.ToString() + " " + Loc.getString(Loc.ID.boost_effect_unit_sec));

                duration_Slider.GetChild(0).GetChild(1).gameObject.SetActive(true);
            } else {
                duration_Slider.GetChild(1).GetComponent<Slider>().maxValue = maxvalue;
                duration_Slider.GetChild(1).GetComponent<Slider>().value = (maxvalue * GlobalController.currentGeneralUpgradeBoost.curr.duration) / maxvalue;

                duration_Slider.GetChild(0).GetComponent<Slider>().maxValue = maxvalue;
                duration_Slider.GetChild(0).GetComponent<Slider>().value = (maxvalue * GlobalController.currentGeneralUpgradeBoost.nextLvl.duration) / maxvalue;

                // Continuing the example, a next-level duration of 6 puts the overlay at 6 and the
                // label at "+2 sec" in green.
                duration_Slider.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = GloFu.changeStringColor(string.Format("+" + (GlobalController.currentGeneralUpgradeBoost.nextLvl.duration - GlobalController.currentGeneralUpgradeBoost.curr.duration) + " " + Loc.getString(Loc.ID.boost_effect_unit_sec)), new Color32(90, 198, 58, 255));

                duration_Slider.GetChild(0).GetChild(1).gameObject.SetActive(true);
            }
        }

        if (GlobalController.currentGeneralUpgradeBoost != null && GlobalController.currentGeneralUpgradeBoost.effectInfo != Loc.ID.loc_none) {
            RectTransform effect_Slider = Instantiate(infoPanelRefComp.slider_prefab, Vector3.zero, Quaternion.identity);
            effect_Slider.SetParent(infoPanelRefComp.sliders_layout_group, false);

            //set title info of the slider
            var currEffectInfo = GlobalController.currentGeneralUpgradeBoost.getEffectInfo(GlobalController.currentGeneralUpgradeBoost.currLevel);
            // getEffectInfo and getMaxEffectInfo return arrays in which [0] is the effect's label
            // and [1] is its value as text. Only [1] is parsed.
            var maxEffectInfo = GlobalController.currentGeneralUpgradeBoost.getMaxEffectInfo();
            effect_Slider.GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.ui_text_power) + " " + currEffectInfo[0]);

            //set text info of the sliders
            float desiredValue = -1;
            float maxValue = -1;
            // -1 marks text that failed to parse. If either the current or the max value is -1,
            // neither branch runs and the slider keeps its prefab defaults.
            if (!float.TryParse(currEffectInfo[1], out desiredValue)) desiredValue = -1;
            if (!float.TryParse(maxEffectInfo[1], out maxValue)) maxValue = -1;

            if (upgrade == false && maxValue != -1 && desiredValue != -1) {
                effect_Slider.GetChild(1).GetComponent<Slider>().maxValue = maxValue;
                effect_Slider.GetChild(1).GetComponent<Slider>().value = (maxValue * GlobalController.currentGeneralUpgradeBoost.curr.duration) / maxValue;
                effect_Slider.GetChild(1).GetComponent<Slider>().value = (maxValue * desiredValue) / maxValue;

                effect_Slider.GetChild(0).GetComponent<Slider>().value = 0;
                effect_Slider.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format(currEffectInfo[1] + " " + Loc.getString(GlobalController.currentGeneralUpgradeBoost.effectUnit));

                effect_Slider.GetChild(0).GetChild(1).gameObject.SetActive(true);
            } else if (maxValue != -1 && desiredValue != -1) {
                // The upgrade view also needs the next level's value. If it fails to parse, this
                // slider is left unset as well.
                var nextLevelInfo = GlobalController.currentGeneralUpgradeBoost.getEffectInfo(GlobalController.currentGeneralUpgradeBoost.currLevel + 1);
                float nextDesiredValue = -1;
                if (!float.TryParse(nextLevelInfo[1], out nextDesiredValue)) nextDesiredValue = -1;

                if (nextDesiredValue != -1) {
                    effect_Slider.GetChild(1).GetComponent<Slider>().maxValue = maxValue;
                    effect_Slider.GetChild(1).GetComponent<Slider>().value = (maxValue * desiredValue) / maxValue;

                    effect_Slider.GetChild(0).GetComponent<Slider>().maxValue = maxValue;
                    effect_Slider.GetChild(0).GetComponent<Slider>().value = (maxValue * nextDesiredValue) / maxValue;

                    // The difference is shown with a plus sign. For example, a current value of 15
                    // and a next value of 20 give "+5" followed by the effect unit, in green.
                    effect_Slider.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = GloFu.changeStringColor(string.Format("+" + (nextDesiredValue - desiredValue) + " " + Loc.getString(GlobalController.currentGeneralUpgradeBoost.effectUnit)), new Color32(90, 198, 58, 255));

                    effect_Slider.GetChild(0).GetChild(1).gameObject.SetActive(true);
                }
            }

        }


    }

    private void fillLoreInfo(RectTransform infopanel, bool unlocked) {
        InfoPanelReferences infoPanelComp = infopanel.GetComponent<InfoPanelReferences>();

        // The lore text is filled whether the boost is locked or not. Only the ability text below
        // depends on the unlocked state.
        infoPanelComp.lore_text.text = Loc.getString(GlobalController.currentGeneralUpgradeBoost.boostLoreId);

        string power = GloFu.changeStringColor(Loc.getString(Loc.ID.ui_text_power), ResLoad.instance.generalConfigsAsset.orangeTextCOlor);

        string powerDescription;
        if (unlocked) {
            powerDescription = power + "\n\n" + Loc.getString(GlobalController.currentGeneralUpgradeBoost.boostName) + "\n\n" + Loc.getString(GlobalController.currentGeneralUpgradeBoost.boostDescription);
        } else {
            // Locked boosts hide the name and description behind a large "???".
            powerDescription = power + "\n\n\n<size=50>" + "???" + "</size>";
        }

        infoPanelComp.ability_text.text = powerDescription;
    }

    private void setGraphics(bool isUnlocked) {
        // Spawns or updates the boost's model under characterholder. Every renderer in it is then
        // recolored according to the unlocked state.
        Transform displayedChar = ProgressPanelsV2.instance.updateHelperDisplay(MainMenu.instance.characterholder, GlobalController.currentGeneralUpgradeBoost, 1.5f, MainMenu.instance.characterholder);
        if (isUnlocked == false) {
            var renderers = displayedChar.GetComponentsInChildren<Renderer>();
            for (var i = 0; i < renderers.Length; ++i) {
                // Locked helpers render as black silhouettes through Unlit/Color. Each material
                // access gives that renderer its own instance, so other uses of the model are
                // unaffected.
                renderers[i].GetComponent<Renderer>().material.shader = Shader.Find("Unlit/Color");
                renderers[i].GetComponent<Renderer>().material.color = Color.black;
            }

            ability_image.color = Color.black;
            // The icon's first child is shown only while the boost is locked.
            ability_image.transform.GetChild(0).gameObject.SetActive(true);
        } else {
            var renderers = displayedChar.GetComponentsInChildren<Renderer>();
            for (var i = 0; i < renderers.Length; ++i) {
                // Unlocked helpers are switched back to Mobile/VertexLit with a white tint. This
                // undoes the silhouette if the same model was shown locked before.
                renderers[i].GetComponent<Renderer>().material.shader = Shader.Find("Mobile/VertexLit");
                renderers[i].GetComponent<Renderer>().material.color = Color.white;
            }
            ability_image.color = Color.white;
            ability_image.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    private void setAllInfosNotActive() {
        // Passing a null boost clears the helper display before setGraphics spawns the new one.
        ProgressPanelsV2.instance.updateHelperDisplay(MainMenu.instance.characterholder, null, 0f, null);
        HelperInfoPanel_locked.gameObject.SetActive(false);
        HelperInfoPanel_unlocked.gameObject.SetActive(false);
    }

    private void parseBoostStats(InfoPanelReferences infoPanelRefComp, string infoText, bool upgrade) {

    }
}
