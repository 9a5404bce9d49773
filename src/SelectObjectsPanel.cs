/*
 * Runs the menu panel where the player picks a character, a general boost and an accessory. Each
 * category button clears the scrolling item list and rebuilds it from one template per asset. The
 * change handlers then write the choice into GlobalController; the boost and accessory choices are
 * also saved through Settings. Highlights are white-frame clones kept in a two-slot array, and
 * every old one is destroyed before a new one is made. Update checks the selected character's
 * energy state each frame to drive the sleep timer, the restore button, the particle effect and
 * the continue button. OnEnable subscribes to ScoreCounter's state event, matches the character to
 * the theme and reopens the last category; OnDisable reverses this.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


/*
 * This script covers all the Menu items which player can use in this game. 
 * Character, General Boosts and Accessories
 */
public class SelectObjectsPanel : MonoBehaviour
{
	
	public RectTransform items; //list of items. Different items are added here based what is chosen from the categories
	public RectTransform selection_item_template; //reference for items which are added to item list
	
	/// <summary>
	/// Category buttons. The code treats child 0 as the frame image and child 1 as the icon, and on
	/// the helper button child 2 as the uses-left counter, until a highlight frame is inserted in
	/// front of them.
	/// </summary>
	public RectTransform characterSelect;
	public RectTransform helperSelect;
	public RectTransform accessoriesSelect;
	/// <summary>
	/// Template cloned for every highlight frame, both on category buttons and on list items.
	/// </summary>
	public RectTransform whiteFrame;
	
	/// <summary>
	/// Its MouseDownMethodCall arg1 switches between "1" and "0", so each click alternately opens
	/// and closes the info pane through infoButtonClicked.
	/// </summary>
	public Image infoButton;
	public SelectedInfo selectedInfoRect;
	
	/// <summary>
	/// Its parent is what gets moved, shown and hidden. Its arg1 is a per-category tag: "1c", "2c",
	/// "3c", and "3" after an accessory is picked.
	/// </summary>
	public RectTransform upgradeButton;
	/// <summary>
	/// Indexed 0 for characters, 1 for helpers and 2 for accessories, matching the
	/// updateUpgradeButton calls.
	/// </summary>
	public RectTransform[] upgradeButtonPositions;
	
	//-----------------------------------------

	public RectTransform rest_character_immediately;
	
	//-------------------------------------
	
	public LocalizationUIElement rest_timer;
	//------------
	
	//0 = main button highlight, 1 = list item highlight
	private RectTransform[] currentSelection;
	
	/// <summary>
	/// Set while the info pane is open, so Update does not bring back the restore button over it.
	/// </summary>
	private bool infoIsShown;
	
	//---
	private string lastSelection = "populateSelections_characters";
	
	private List<Gval.GLOBALTYPE> backInActionCharacters = new List<Gval.GLOBALTYPE>();
	
	private void Awake(){
		// Must be allocated before unselectAllHighlights, which loops over this array.
		currentSelection = new RectTransform[2];
		// Called without an item, so it only destroys frames and its return value is false.
		unselectAllHighlights();

		//make sure we have right character for current theme
		if(((int)GlobalController.selectedCharacter.restrictionValues.themeRestriction-1 != GlobalController.currentThemeIndexValue) || 
		    GlobalController.selectedCharacter.restrictionValues.themeRestriction == 0){
			// Reached when the character's themeRestriction minus one differs from the theme
			// index, or when it is 0. For example, restriction 2 is kept on theme index 1, and
			// restriction 0 is always replaced. The theme's remembered character is preferred over
			// its first character.
			if(ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].selectedThemeCharacter != null){
				GlobalController.selectedCharacter = ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].selectedThemeCharacter;
			}else{
				GlobalController.selectedCharacter = ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].characters[0];
			}
		}
		
		// Writes the energy cost of refilling a character into a label found by a fixed child path
		// under the restore button, so it breaks if that prefab's hierarchy changes.
		rest_character_immediately.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<LocalizationUIElement>().text = 
			ResLoad.instance.generalConfigsAsset.fillCharacterEnergyCost.ToString();
		Destroy(rest_character_immediately.GetChild(1).GetChild(1).gameObject);
	}
	
	private void Update(){
		// One-shot flag: the regen check runs once with true after returning from pause, then the
		// flag is cleared so later frames skip it.
		if(GlobalController.cameFromPauseState){
			ScoreCounter.instance.checkAllStaminaRegens(true);
			GlobalController.cameFromPauseState = false;
		}
		
		// Any state other than INACTION gets a countdown. Only SLEEPING shows it; other states
		// such as RESTING take the reset path below.
		if(GlobalController.selectedCharacter.characterEnergyState != Gval.CHARACTERENERGYSTATE.INACTION){
			// Recomputed every frame, so the timer text updates live.
			int remainingSeconds = ScoreCounter.instance.secondsUntilCharacterEnergyRegen(GlobalController.selectedCharacter);
			
			if(GlobalController.selectedCharacter.characterEnergyState == Gval.CHARACTERENERGYSTATE.SLEEPING){
				string timeStr = GloFu.changeStringColor(GloFu.returnTimeInHoursMinutesSecondsFormat(remainingSeconds),
					ResLoad.instance.generalConfigsAsset.menuTextOrangeColor);
				string charSleepingText = Loc.getString(GlobalController.selectedCharacter.charNameId) + 
					"\n" + Loc.getString(Loc.ID.ui_text_sleeping) + "\n\n " + timeStr;
				
				rest_timer.text = charSleepingText;
				
				// The restore button is only shown while the info pane is closed;
				// infoButtonClicked hides it on open and restores it on close.
				if(!rest_character_immediately.gameObject.activeSelf && !infoIsShown){
					rest_character_immediately.gameObject.SetActive(true);
					
				}
				
				sleepingEffect(true);
			}else{
				// When not sleeping, this undoes everything setCharacterSleepingCharacterDisplay
				// did: it hides the restore button, enables continue, stops the effect and shows
				// the character model again.
				if(rest_character_immediately.gameObject.activeSelf){
					rest_character_immediately.gameObject.SetActive(false);
				}
				
				disableOrEnableContinueButton(true);
				
				sleepingEffect(false);
				
				// Child 0 of the character holder is the model that
				// setCharacterSleepingCharacterDisplay hides.
				ProgressPanelsV2.instance.characterHolder.GetChild(0).gameObject.SetActive(true);
				
				rest_timer.text = string.Empty;
			}
		}else{
			// INACTION takes the same reset as a non-sleeping state, minus the regen query.
			if(rest_character_immediately.gameObject.activeSelf){
				rest_character_immediately.gameObject.SetActive(false);
			}
			disableOrEnableContinueButton(true);
			
			sleepingEffect(false);
			
			ProgressPanelsV2.instance.characterHolder.GetChild(0).gameObject.SetActive(true);
					
			rest_timer.text = string.Empty;
		}
	}

	/// <summary>
	/// The isPlaying guards make repeated calls from Update cheap: the particle system is started
	/// or stopped only on a real change, not restarted each frame.
	/// </summary>
	private void sleepingEffect(bool enabled){
		if(!enabled && MainMenu.instance.sleepingeffectpartsys.isPlaying){
			MainMenu.instance.sleepingeffectpartsys.Stop();
			MainMenu.instance.sleepingeffectpartsys.gameObject.SetActive(false);
		}else if(enabled && !MainMenu.instance.sleepingeffectpartsys.isPlaying){
			MainMenu.instance.sleepingeffectpartsys.Play();
			MainMenu.instance.sleepingeffectpartsys.gameObject.SetActive(true);
		}
	}

	
	/// <summary>
	/// The order matters. Old frames are removed first, then the category frame is added, then the
	/// list is rebuilt; the rebuild may add the list highlight itself through
	/// populatePanelItemValues.
	/// </summary>
	public void populateSelections_characters() {
		unselectAllHighlights();
		
		highLightMainButton(characterSelect);
		
		// Every category shares the same items container, so the previous category's entries must
		// go first.
		GloFu.destroyChildren(items.transform); //remove all previous childs
		populateAvailableCharacters(); //list all available characters
	
		updateUpgradeButton(0, "1c", Loc.getString(Loc.ID.button_upgrade));
		lastSelection = "populateSelections_characters";
		upgradeButton.parent.gameObject.SetActive(true);
		
		// Queues the info hint only for player levels 2 and 3.
		if(ScoreCounter.instance.playerLevel.level > 1 && ScoreCounter.instance.playerLevel.level < 4){
			NotificationEventDispatcher.instance.AddEventToNotificationEventList(
					Loc.ID.event_showselecobjinfo, transform, string.Empty);
		}
		
		// Because of the &&, index currLevelIndex+1 is read only when hasNextLvl is true. A buy
		// badge is queued when the coins cover that next level's price.
		if(GlobalController.selectedCharacter.hasNextLvl && ScoreCounter.instance.playerCoins >= 
				GlobalController.selectedCharacter.characterLevelValues[GlobalController.selectedCharacter.currLevelIndex+1].priceKoins){
			NotificationEventDispatcher.instance.AddEventToNotificationEventList(
					Loc.ID.button_buy, transform, string.Empty);
		}else{
			// When the upgrade is not affordable, any badge left under the upgrade button from an
			// earlier state is removed.
			NotificationObject nof_object_check = upgradeButton.GetComponentInChildren<NotificationObject>();
			if(null != nof_object_check){
				nof_object_check.DestroyObject();
			}
		}
	}
	
	public void populateSelections_helpers() {
		unselectAllHighlights();
		
		highLightMainButton(helperSelect);
		
		GloFu.destroyChildren(items.transform); //remove all previous childs
		populateAvailableHelpers(); //list all available helpers
		
		// The upgrade button goes to anchor 1 and is shown only while a boost is equipped.
		updateUpgradeButton(1, "2c", Loc.getString(Loc.ID.button_upgrade));
		lastSelection = "populateSelections_helpers";
		if(GlobalController.currentGeneralBoost != null){
			upgradeButton.parent.gameObject.SetActive(true);
		}else{
			upgradeButton.parent.gameObject.SetActive(false);
		}
		
		// The null check comes first so nextLvl is never read when no boost is selected.
		if(GlobalController.currentGeneralBoost != null && GlobalController.currentGeneralBoost.hasNextLvl && ScoreCounter.instance.playerCoins >= 
				GlobalController.currentGeneralBoost.nextLvl.restrictionValues.priceKoins){
			NotificationEventDispatcher.instance.AddEventToNotificationEventList(
					Loc.ID.button_buy, transform, string.Empty);
		}else{
			NotificationObject nof_object_check = upgradeButton.GetComponentInChildren<NotificationObject>();
			if(null != nof_object_check){
				nof_object_check.DestroyObject();
			}
		}
	}
	
	public void populateSelections_accessories() {
		unselectAllHighlights();
		
		highLightMainButton(accessoriesSelect);
		
		GloFu.destroyChildren(items.transform); //remove all previous childs
		populateAvailableAccessories(); //list all available accessories
		
		// Accessories reuse the button with a buy label, but its parent is hidden right after.
		updateUpgradeButton(2, "3c", Loc.getString(Loc.ID.ui_buy));
		lastSelection = "populateSelections_accessories";
		upgradeButton.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves the button's parent onto the chosen anchor. It also sets the click tag that
	/// MouseDownMethodCall passes on and replaces the label.
	/// </summary>
	private void updateUpgradeButton(int positionIndex, string arg1, string text){
		upgradeButton.parent.position = upgradeButtonPositions[positionIndex].position;
		upgradeButton.GetComponent<MouseDownMethodCall>().arg1 = arg1;
		upgradeButton.GetChild(0).GetComponent<LocalizationUIElement>().text = text;
	}
	
	/// <summary>
	/// Tapping a character always selects it; there is no toggle-off as there is for helpers and
	/// accessories. The choice is also stored as the theme's selectedThemeCharacter, which Awake
	/// and OnEnable later use to restore it.
	/// </summary>
	public void changeCharacter(Gval.GLOBALTYPE globalType, SelectionItemTemplate SelectionItemTemplateComp) {		
		unselectAllHighlights();
		
		CharacterInfoAsset modelAsset = GloFu.getCharacterInfoAsset(globalType);
		GlobalController.selectedCharacter = modelAsset;
		ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].selectedThemeCharacter = GlobalController.selectedCharacter;
		// The character boost is reset to the first boost of the new character.
		GlobalController.currentCharacterBoost = GlobalController.selectedCharacter.characterBoost.boosts[0];

		// Same affordability rule as populateSelections_characters: the next level price is read
		// only when hasNextLvl is true.
		if(GlobalController.selectedCharacter.hasNextLvl && ScoreCounter.instance.playerCoins >= 
				GlobalController.selectedCharacter.characterLevelValues[GlobalController.selectedCharacter.currLevelIndex+1].priceKoins){
						NotificationEventDispatcher.instance.AddEventToNotificationEventList(
								Loc.ID.button_buy, transform, string.Empty);
		}else{
			//check first if we have notification object on here
			//destroy it if we have one
			NotificationObject nof_object_check = upgradeButton.GetComponentInChildren<NotificationObject>();
			if(null != nof_object_check){
				nof_object_check.DestroyObject();
			}
		}
		
		ProgressPanelsV2.instance.updateCharacterDisplay(false, false, modelAsset);
		
		// A sleeping pick greys the tapped entry's background and switches to the sleeping
		// display. Any other state re-enables continue.
		if(modelAsset.characterEnergyState == Gval.CHARACTERENERGYSTATE.SLEEPING){
			SelectionItemTemplateComp.transform.GetChild(1).GetComponent<Image>().color = Color.gray;
			setCharacterSleepingCharacterDisplay();
		}else{
			disableOrEnableContinueButton(true);
		}
		
		// The icon is copied before highLightMainButton runs, because the inserted frame would
		// shift the button's children by one.
		characterSelect.GetChild(1).GetComponent<Image>().sprite = SelectionItemTemplateComp.item_image.sprite;
		selectAndHighLightObject(SelectionItemTemplateComp.GetComponent<RectTransform>());
		highLightMainButton(characterSelect);
		
		// Refreshes the info pane only if it is open, so it shows the new character.
		if(selectedInfoRect.gameObject.activeSelf){
			selectedInfoRect.showSelectedInfo();
		}

		upgradeButton.GetComponent<MouseDownMethodCall>().arg1 = "1c";
	}
	
	public void changeHelper(Gval.GLOBALTYPE globalType, SelectionItemTemplate SelectionItemTemplateComp) {
		// The return value is true when the tapped entry is not the one holding the list
		// highlight, or when nothing is highlighted.
		bool differentObjWasSelected =  unselectAllHighlights(SelectionItemTemplateComp);

		// Clears the helper model first; the select branch rebuilds it with the new boost at full
		// scale.
		ProgressPanelsV2.instance.updateHelperDisplay(MainMenu.instance.helperholder, null, 0, null);
		
		// The entry's arg2 is its selection flag, "1" selected and "0" not. Tapping the same
		// highlighted entry again with arg2 "1" falls to the else branch and unequips the boost.
		if(SelectionItemTemplateComp.arg2 == "0" || differentObjWasSelected) {
			SelectionItemTemplateComp.arg2 = "1";
		
			BoostInfoAsset.Boost aModelAsset = ResLoad.instance.returnHelperAsset(globalType);
			GlobalController.currentGeneralBoost = aModelAsset;
			if(GlobalController.currentGeneralBoost != null){
				// Saves the selection as the boost type's integer value in string form.
				Settings.setSettingUser(DatabaseEscape.KeyValueUser.selectedGeneralBoost, DataUtils.intToString((int)GlobalController.currentGeneralBoost.myGlobalType));
			}
			// Safe to index child 1 here because unselectAllHighlights has already detached the
			// old category frame.
			helperSelect.GetChild(1).GetComponent<Image>().sprite = SelectionItemTemplateComp.item_image.sprite;
			helperSelect.GetChild(1).GetComponent<Image>().color = Color.white;
			helperSelect.GetChild(2).gameObject.SetActive(true);
			helperSelect.GetChild(2).GetChild(0).GetComponent<LocalizationUIElement>().text = GlobalController.currentGeneralBoost.usesLeft.ToString();
			
			selectAndHighLightObject(SelectionItemTemplateComp.GetComponent<RectTransform>());
			highLightMainButton(helperSelect);
			
			if(GlobalController.currentGeneralBoost != null && GlobalController.currentGeneralBoost.hasNextLvl && ScoreCounter.instance.playerCoins >= 
					GlobalController.currentGeneralBoost.nextLvl.restrictionValues.priceKoins){
				NotificationEventDispatcher.instance.AddEventToNotificationEventList(
						Loc.ID.button_buy, transform, string.Empty);
			}else{
				//check first if we have notification object on here
				//destroy it if we have one
				NotificationObject nof_object_check = upgradeButton.GetComponentInChildren<NotificationObject>();
				if(null != nof_object_check){
					nof_object_check.DestroyObject();
				}
			}
			
			ProgressPanelsV2.instance.updateHelperDisplay(MainMenu.instance.helperholder, GlobalController.currentGeneralBoost, 1f, MainMenu.instance.helperholder);
			
		}else{
			// Deselect path. The boost is cleared and the category icon goes back to the black
			// placeholder with the counter hidden; the highlight was already removed above.
			SelectionItemTemplateComp.arg2 = "0";
			
			GlobalController.currentGeneralBoost = null;
			helperSelect.GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Icon_Boosts);
			helperSelect.GetChild(1).GetComponent<Image>().color = Color.black;
			helperSelect.GetChild(2).gameObject.SetActive(false);
		}
		
		if(selectedInfoRect.gameObject.activeSelf){
			selectedInfoRect.showSelectedInfo();
		}

		// The upgrade button is only offered while a boost is equipped.
		if(GlobalController.currentGeneralBoost != null){
			upgradeButton.parent.gameObject.SetActive(true);
		}else{
			upgradeButton.parent.gameObject.SetActive(false);
		}
		upgradeButton.GetComponent<MouseDownMethodCall>().arg1 = "2c";
	}
	
	/// <summary>
	/// Same toggle scheme as changeHelper, but the accessory is found by the entry's id, because
	/// accessory entries carry GLOBALTYPE.None.
	/// </summary>
	public void changeAccessory(Gval.GLOBALTYPE globalType, SelectionItemTemplate SelectionItemTemplateComp) {
		bool differentObjWasSelected = unselectAllHighlights(SelectionItemTemplateComp);
		
		if(SelectionItemTemplateComp.arg2 == "0" || differentObjWasSelected) {
			SelectionItemTemplateComp.arg2 = "1";
		
			AccessoryManager.AccessoryInfo  aModelAsset  = GloFu.getAccessoryInfo(SelectionItemTemplateComp.id);
			GlobalController.currentAccessory = aModelAsset;
			// Saves the accessory's shopItemID as an integer string; the deselect branch saves
			// "0".
			Settings.setSettingUser(DatabaseEscape.KeyValueUser.selectedAccessorys, DataUtils.intToString((int)GlobalController.currentAccessory.shopItems.shopItemID));
			
	
			// Equips the accessory on the displayed character.
			ProgressPanelsV2.instance.updateCharacterAccessory(true,GlobalController.currentAccessory, false);
			
			accessoriesSelect.GetChild(1).GetComponent<Image>().sprite = SelectionItemTemplateComp.item_image.sprite;
			accessoriesSelect.GetChild(1).GetComponent<Image>().color = Color.white;
			
			selectAndHighLightObject(SelectionItemTemplateComp.GetComponent<RectTransform>());
			highLightMainButton(accessoriesSelect);

			upgradeButton.GetComponent<MouseDownMethodCall>().arg1 = "3";
			
		}else{
			SelectionItemTemplateComp.arg2 = "0";
			
			// Unequips through accessorySelected and passes the Mobile/VertexLit shader looked up
			// by name.
			ProgressPanelsV2.instance.accessorySelected("unequip", GlobalController.currentAccessory, Shader.Find("Mobile/VertexLit"));
			
			accessoriesSelect.GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Icon_Accessories);
			accessoriesSelect.GetChild(1).GetComponent<Image>().color = Color.black;
			// Resets to the struct default; OnEnable and returnObjectCompletionInfo test
			// shopItemID against loc_none to decide whether an accessory exists.
			GlobalController.currentAccessory = default(AccessoryManager.AccessoryInfo);
			Settings.setSettingUser(DatabaseEscape.KeyValueUser.selectedAccessorys, "0");
		}
		
		if(selectedInfoRect.gameObject.activeSelf){
			selectedInfoRect.showSelectedInfo();
		}
	}

	//-----------------------------------------------
	
	void unselectAllHighlights() { unselectAllHighlights(null); }
	
	/// <summary>
	/// The comparison uses the parent of the list frame, since selectAndHighLightObject parents the
	/// frame to the highlighted entry. With a null argument nothing is compared and false is
	/// returned.
	/// </summary>
	bool unselectAllHighlights(SelectionItemTemplate SelectionItemTemplateComp) {
		bool differentObjWasSelected = false;
		if(SelectionItemTemplateComp != null){
			if(currentSelection[1] != null){
				if(currentSelection[1].parent != null && (currentSelection[1].parent.GetComponent<RectTransform>()).GetInstanceID() 
					!= SelectionItemTemplateComp.GetComponent<RectTransform>().GetInstanceID()){
						differentObjWasSelected = true;
					}
			}else{
				differentObjWasSelected = true;
			}
		}
		
		// Slots are not set back to null. Destroyed objects compare equal to null under Unity's
		// overloaded ==, so later checks still treat them as empty.
		for(int i = currentSelection.Length - 1; i > -1; i--) {
			if(currentSelection[i] != null) {
				// Destroy only takes effect at the end of the frame. Detaching first removes the
				// frame from the parent's child indexes right away, which the GetChild(1) and
				// GetChild(2) lookups in the change handlers depend on.
				currentSelection[i].SetParent(null);
				Destroy(currentSelection[i].gameObject);
			}
		}
		return differentObjWasSelected;
	}
	
	void highLightMainButton(RectTransform selectionObject) {
		// Replaces slot 0 without destroying its old frame, so callers clear highlights first.
		RectTransform frame = Instantiate(whiteFrame, new Vector3(0, 0), Quaternion.identity);
		frame.SetParent(selectionObject, false);
		// First sibling so the frame is drawn behind the button's content. This also shifts every
		// other child index by one while the frame exists.
		frame.SetAsFirstSibling();
		currentSelection[0] = frame;
	}
	
	void selectAndHighLightObject(RectTransform selectedObject) {
		RectTransform frame = Instantiate(whiteFrame, new Vector3(0, 0), Quaternion.identity);
		frame.SetParent(selectedObject, false);
		// Shrunk to 95% so the frame sits inside the list entry.
		frame.localScale *= 0.95f;
		frame.SetAsFirstSibling();
		currentSelection[1] = frame;
	}
	
	//-----------------------------------------------
	
	void populateAvailableCharacters() {
		// Lists only characters whose themeRestriction equals the current theme or is 0. listCount
		// counts just those, so the highlight index refers to list position and not asset index.
		ThemeInfo.THEME currentTheme = ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].theme;
		int listCount = 0;
		Gval.GLOBALTYPE selectThisCharacter = GlobalController.selectedCharacter.myType;
		int highlighttest = -1;
		
		for(int i = 0, icount = ResLoad.instance.CharacterAssets.characters.Length; i<icount; i++) {
			bool highlightObj = false;

			CharacterInfoAsset modelAsset = ResLoad.instance.CharacterAssets.characters[i];

			// Shows the level as a number. Premium characters, and characters whose currLevelId
			// equals the number of level entries, show the max-level label instead; with 5 levels,
			// currLevelId 5 reads as max.
			string levelId = Loc.getString(Loc.ID.ui_text_level) + " " + (modelAsset.currLevelId).ToString();
			if(modelAsset.restrictionValues.premiumCharacter || modelAsset.currLevelId == modelAsset.characterLevelValues.Length){
				levelId = Loc.getString(Loc.ID.ui_text_max_level);
			}
			
			if(modelAsset.restrictionValues.themeRestriction == currentTheme || 
				modelAsset.restrictionValues.themeRestriction == 0){
				if(GloFu.isCharacterUnlocked(modelAsset.myType)) {
					
					// Only the first matching entry is highlighted; highlighttest stays at its
					// index.
					if(selectThisCharacter == modelAsset.myType && highlighttest == -1){
						highlighttest = listCount;
						highlightObj = true;
					}
					
					
					populatePanelItemValues(
						"SelectObjectsPanel_character",
						modelAsset.characterBoost.boosts [0].getBoostIcon (),
						GloFu.getMenuImage (ResLoad.EMenuImages.Boost_frame),
						modelAsset.myType,
						modelAsset.charNameId,
						"0",
						highlightObj, false, 0, (int)(modelAsset.characterLevelValues[modelAsset.currLevelIndex].Stamina - modelAsset.staminaUsed), levelId); //stamina type
				} else {
					// Locked entries get an unlock tag and price from returnObjectCompletionInfo.
					// The count of -1 hides their counter.
					int price = 0;
					string lock_string = returnObjectCompletionInfo(modelAsset, null, default(AccessoryManager.AccessoryInfo), ref price);
					if(modelAsset.restrictionValues.premiumCharacter){
						populatePanelItemValues(
								"SelectObjectsPanel_locked_premium_character" ,
								modelAsset.characterBoost.boosts [0].getBoostIcon (),
								GloFu.getMenuImage (ResLoad.EMenuImages.Boost_frame),
								modelAsset.myType,
								modelAsset.charNameId,
								lock_string,
								false, true, price, -1, levelId);
					}else{
						populatePanelItemValues(
								"SelectObjectsPanel_locked_character",
								modelAsset.characterBoost.boosts [0].getBoostIcon (),
								GloFu.getMenuImage (ResLoad.EMenuImages.Boost_frame),
								modelAsset.myType,
								modelAsset.charNameId,
								lock_string,
								false, true, price, -1, levelId);
					}
				}
				listCount++;
			}
		}
		
		// With no match the scroll falls back to the first entry.
		if(highlighttest == -1){
			highlighttest = 0;
		}
		
		// Scrolls the list so that the highlighted index is in view, based on how many entries
		// were added.
		GloFu.setScrollRectPositionAndSize(items, items.parent.parent.GetComponent<ScrollRect>(), highlighttest, listCount);
	}
	
	void populateAvailableHelpers() {
		// Unlike characters, every boost gets an entry, locked or not, so listCounter grows on
		// each pass.
		int listCount = ResLoad.instance.generalBoostInfo.boosts.Length;
		int listCounter = 0;
		
		Gval.GLOBALTYPE selectThisBoost = Gval.GLOBALTYPE.None;
		if(GlobalController.currentGeneralBoost != null){
			selectThisBoost = GlobalController.currentGeneralBoost.myGlobalType;
		}
		int highlighttest = -1;
		
		for(int i = 0; i<listCount; i++) {
			bool highlightObj = false;
			
			BoostInfoAsset.Boost modelAsset = ResLoad.instance.generalBoostInfo.boosts[i];
			if(modelAsset.unlocked) {
				
				// The highlighted entry starts with arg2 "1", so the first tap on it in
				// changeHelper unequips it.
				string highlightString = "0";
				if(selectThisBoost == modelAsset.myGlobalType && highlighttest == -1){
					highlighttest = listCounter;
					highlightObj = true;
					highlightString = "1";
				}

				// Unlocked helpers show the recharge price and usesLeft as the counter.
				populatePanelItemValues(
					"SelectObjectsPanel_helper",
					modelAsset.curr.icon,
					GloFu.getMenuImage(ResLoad.EMenuImages.Boost_General_Base),
					modelAsset.myGlobalType,
					modelAsset.boostName,
					highlightString,
					highlightObj, false, (int)modelAsset.rechargePrice, modelAsset.usesLeft, string.Empty);
			} else {
				int price = 0;
				string lock_tag = returnObjectCompletionInfo(null, modelAsset, default(AccessoryManager.AccessoryInfo), ref price);
				// Locked helpers show the next level's icon and the challenge count needed.
				populatePanelItemValues(
					"SelectObjectsPanel_locked_helper",
					modelAsset.nextLvl.icon, 
					GloFu.getMenuImage(ResLoad.EMenuImages.Boost_General_Base),
					modelAsset.myGlobalType,
					modelAsset.boostName,
					lock_tag,
					false, true, price, -1, string.Empty);
			}
			listCounter++;
		}
		
		if(highlighttest == -1){
			highlighttest = 0;
		}
		GloFu.setScrollRectPositionAndSize(items, items.parent.parent.GetComponent<ScrollRect>(), highlighttest, listCounter);
	}
	
	void populateAvailableAccessories() {
		AccessoryManager.AccessoryInfo[] accessoryInfoData = ResLoad.instance.accessoryManager.listAccessorys;
		int listCount = 0;
		
		// The current accessory's shopItemID picks the entry to highlight; entries pass that id as
		// their Loc.ID, which changeAccessory reads back.
		Loc.ID selectThisAccessory = GlobalController.currentAccessory.shopItems.shopItemID;
		int highlighttest = -1;
		
		for(int i = 0, icount = accessoryInfoData.Length; i < icount; i++) {
			bool highlightObj = false;
			
			AccessoryManager.AccessoryInfo modelAsset = accessoryInfoData [i];
			if(GloFu.isAccessoryUnlocked(modelAsset.shopItems.shopItemID)) {
				
				string highlightString = "0";
				if(selectThisAccessory == modelAsset.shopItems.shopItemID && highlighttest == -1){
					highlighttest = listCount;
					highlightObj = true;
					highlightString = "1";
				}
				
				
				// Accessory entries pass GLOBALTYPE.None and 0 price and hide the counter with -1.
				populatePanelItemValues(
						"SelectObjectsPanel_accessory",
						modelAsset.shopItems.getIcon_hat,
						GloFu.getMenuImage(ResLoad.EMenuImages.HatButton_frame), 
						Gval.GLOBALTYPE.None, 
						modelAsset.shopItems.shopItemID,
						highlightString,
						highlightObj, false, 0, -1, string.Empty);
			} else {
				int price = 0;
				string lock_tag = returnObjectCompletionInfo(null, null, modelAsset, ref price);
				populatePanelItemValues(
						"SelectObjectsPanel_locked_accessory",
						modelAsset.shopItems.getIcon_hat,
						GloFu.getMenuImage(ResLoad.EMenuImages.HatButton_frame), 
						Gval.GLOBALTYPE.None, 
						modelAsset.shopItems.shopItemID,
						 lock_tag,
						false, true, price, -1, string.Empty);
			}
			listCount++;
		}
		
		if(highlighttest == -1){
			highlighttest = 0;
		}
		
		GloFu.setScrollRectPositionAndSize(items, items.parent.parent.GetComponent<ScrollRect>(), highlighttest, listCount);
	}

	/// <summary>
	/// Returns the unlock tag that populatePanelItemValues receives as arg2 and writes the shown
	/// price through priceValue. The checks run in order: character, then boost, then an accessory
	/// whose id is not loc_none. With none of these it returns an empty string and leaves the price
	/// untouched.
	/// </summary>
	private string returnObjectCompletionInfo(CharacterInfoAsset characterInfoAssetComp, BoostInfoAsset.Boost boostInfoAsset, AccessoryManager.AccessoryInfo accessoryInfoAsset, ref int priceValue){
		if(characterInfoAssetComp != null){
			if(characterInfoAssetComp.restrictionValues.premiumCharacter){
				// For premium characters, GloFu.getPrice writes the price and chooses between the
				// diamond and coin tags.
				if(GloFu.getPrice(characterInfoAssetComp.restrictionValues.priceDiamonds,
				                  characterInfoAssetComp.restrictionValues.priceKoins,
				                  ref priceValue)){

                        		    return "unlock_by_diamonds"; //can be obtainted by diamonds
                        		}else{
                        		    return "unlock_by_koins";
                        		}
                        	}else{
                        		// Non-premium characters are unlocked by challenges, and the price
                        		// becomes the required challenge count.
                        		priceValue = characterInfoAssetComp.restrictionValues.unlock_challengesCompleted;
                        		return "unlock_by_chal";
                        	}
                        }else if (boostInfoAsset != null){
                        	// Boosts always use the first level's challenge requirement.
                        	priceValue = (boostInfoAsset.boostLevels[0].restrictionValues.unlock_challengesCompleted);
                        	return "unlock_by_chal";
                        }else if(accessoryInfoAsset.shopItems.shopItemID != Loc.ID.loc_none){
                        	if(GloFu.getPrice(accessoryInfoAsset.restrictionValues.priceDiamonds,
                        		                  accessoryInfoAsset.restrictionValues.priceKoins,
                        		                  ref priceValue)){
                        		    return "unlock_by_diamonds"; //can be obtainted by diamonds
                        	}else{
                        		    return "unlock_by_koins";
                        	}
                        }
                        	
                        	return string.Empty;
                    }
	
	/// <summary>
	/// Builds one list entry. arg becomes the click tag, and arg2 becomes either the selection flag
	/// "0"/"1" or the unlock tag. A count of -1 hides the counter. price feeds the star count or
	/// the recharge label. highlightObj draws the list frame, and for characters it also sets the
	/// continue button and the sleeping display.
	/// </summary>
	public void populatePanelItemValues(string arg, Sprite sprite, Sprite backGroundImage, Gval.GLOBALTYPE globalType, Loc.ID id, string arg2, bool highlightObj, bool locked, int price, int count, string itemLevel) {
		RectTransform o = Instantiate(selection_item_template, items.position, Quaternion.identity);
		o.SetParent(items, false);
		o.GetComponent<MouseDownMethodCall>().arg1 = arg;
		
		SelectionItemTemplate SelectionItemTemplateComp = o.GetComponent<SelectionItemTemplate>();
		
		o.GetChild(1).GetComponent<Image>().sprite = backGroundImage;
		
		// The counter is hidden by default and only shown at the end when count is above -1.
		SelectionItemTemplateComp.lock_image.gameObject.SetActive(false);
		
		if(locked) {
			o.GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Boost_frame_gray);
			// Half-alpha grey so locked icons look disabled.
			SelectionItemTemplateComp.item_image.color = new Color32(128, 128, 128, 128); //make the image seem disabled
			
			// The item's localized name is given to the notification listener for both locked and
			// unlocked entries.
			SelectionItemTemplateComp.starLayout.GetComponent<NotificationEventListener>().arg_custom = Loc.getString(id);
			// Challenge unlocks show a star icon with the required count. Diamond and coin unlocks
			// hide both star children and the entry's child 0.
			if(arg2 == "unlock_by_chal"){
				SelectionItemTemplateComp.starLayout.GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_NGS_Star);
				SelectionItemTemplateComp.starLayout.GetChild(0).GetComponent<LocalizationUIElement>().text = price.ToString();
			}else if(arg2 == "unlock_by_diamonds"){
				SelectionItemTemplateComp.starLayout.GetChild(0).gameObject.SetActive(false);
				SelectionItemTemplateComp.starLayout.GetChild(1).gameObject.SetActive(false);
				SelectionItemTemplateComp.transform.GetChild(0).gameObject.SetActive(false);
			}else if(arg2 == "unlock_by_koins"){
				SelectionItemTemplateComp.starLayout.GetChild(0).gameObject.SetActive(false);
				SelectionItemTemplateComp.starLayout.GetChild(1).gameObject.SetActive(false);
				SelectionItemTemplateComp.transform.GetChild(0).gameObject.SetActive(false);
			}
			
			// Locked entries never show a price row.
			Destroy(SelectionItemTemplateComp.priceLayout.parent.gameObject);
			
		} else {
			SelectionItemTemplateComp.starLayout.GetComponent<NotificationEventListener>().arg_custom = Loc.getString(id);
			//---
			SelectionItemTemplateComp.starLayout.GetChild(1).gameObject.SetActive(false);
			SelectionItemTemplateComp.starLayout.GetChild(0).GetComponent<LocalizationUIElement>().text = itemLevel;
			
			// Unlocked entries hide child 0 and get full colour back.
			o.GetChild(0).gameObject.SetActive(false);
			SelectionItemTemplateComp.item_image.color = new Color32(255, 255, 255,255); //put the image back on normal
			
			// Only entries whose background sprite is named Boost_General_Base, which are the
			// helpers, keep the price row, filled with the recharge price.
			if(backGroundImage.name == "Boost_General_Base"){
				SelectionItemTemplateComp.priceLayout.GetChild(0).GetComponent<LocalizationUIElement>().text = price.ToString();
			}else{
				Destroy(SelectionItemTemplateComp.priceLayout.parent.gameObject);
			}
			
			//----------------------------
			
			if(arg == "SelectObjectsPanel_character") {
				// Re-reads the character asset by type to get its live energy state.
				CharacterInfoAsset aModelAsset = ResLoad.instance.findCharacterInfoAsset_all (globalType);
				
				SelectionItemTemplateComp.bottom_info.GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_EnergyIcon);
				if(aModelAsset.characterEnergyState != Gval.CHARACTERENERGYSTATE.INACTION){
					// A resting, highlighted character still allows continue.
					if(aModelAsset.characterEnergyState == Gval.CHARACTERENERGYSTATE.RESTING){
						if(highlightObj){
							disableOrEnableContinueButton(true);
						}
					}else if(aModelAsset.characterEnergyState == Gval.CHARACTERENERGYSTATE.SLEEPING){
						
						// The sleep icon is a clone of the item image nested inside it. Its
						// raycastTarget is off so taps still reach the entry. Code that clears the
						// sleep state removes child 0 of item_image to take this overlay away.
						RectTransform sleepImage = Instantiate(SelectionItemTemplateComp.item_image.rectTransform,Vector3.zero, Quaternion.identity);
						sleepImage.GetComponent<Image>().raycastTarget = false;
						sleepImage.SetParent(SelectionItemTemplateComp.item_image.rectTransform, false);
						sleepImage.GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Icon_Sleeping);
						sleepImage.localScale = new Vector3(2.0f, 2.0f, 2.0f);
						SelectionItemTemplateComp.transform.GetChild(1).GetComponent<Image>().color = Color.gray;
						
						
						if(highlightObj){
							// A sleeping, highlighted character hides the model, starts the effect
							// and blocks continue.
							setCharacterSleepingCharacterDisplay();
							
							disableOrEnableContinueButton(false);
						}
					}
				}else{
					if(highlightObj){
						disableOrEnableContinueButton(true);
					}
					// An awake character drops any leftover sleep overlay.
					if(SelectionItemTemplateComp.item_image.transform.childCount > 0){
						Destroy(SelectionItemTemplateComp.item_image.transform.GetChild(0).gameObject);
					}
				}
			}
		}
		
		// Counter text is written only when it will be shown.
		if(count > -1) {
			SelectionItemTemplateComp.lock_image.transform.GetChild(0).GetComponent<LocalizationUIElement>().text = count.ToString();
			SelectionItemTemplateComp.lock_image.gameObject.SetActive(true);
		}
		
		SelectionItemTemplateComp.item_image.sprite = sprite;
		SelectionItemTemplateComp.globalType = globalType;
		SelectionItemTemplateComp.id = id;
		SelectionItemTemplateComp.arg2 = arg2;
		
		// The highlight is drawn last, after the entry's data is set.
		if(highlightObj){
			selectAndHighLightObject(o);
		}
		
		// Gives the entry a reference back to this panel.
		SelectionItemTemplateComp.caller = transform;
	}

	//-----------------------------------------------

	private void setCharacterSleepingCharacterDisplay(){
		// Hides the character model; Update shows it again once the character is no longer
		// sleeping.
		ProgressPanelsV2.instance.characterHolder.GetChild(0).gameObject.SetActive(false);
		sleepingEffect(true);
		disableOrEnableContinueButton(false);
	}
	
	/// <summary>
	/// Subscribed in OnEnable. It acts only while the character list is open, since items holds
	/// helpers or accessories otherwise.
	/// </summary>
	public void CharacterStateChangedEvent(CharacterInfoAsset charInfo){
		if(lastSelection == "populateSelections_characters"){
			voidUpdateSingleCharacterState(charInfo);
		}
	}


	/// <summary>
	/// Finds the list entry with this character's type. When the character is back in INACTION, it
	/// removes the sleep overlay, shows the current level's full stamina and sets the background
	/// back to white.
	/// </summary>
	public void voidUpdateSingleCharacterState(CharacterInfoAsset charInfo){
		int itemCount = items.childCount;

		for(int i=0; i < itemCount; i++){
			SelectionItemTemplate SelectionItemTemplateComp = items.GetChild(i).GetComponent<SelectionItemTemplate>();

			if(SelectionItemTemplateComp.globalType == charInfo.myType && charInfo.characterEnergyState == Gval.CHARACTERENERGYSTATE.INACTION){
				if(SelectionItemTemplateComp.item_image.transform.childCount > 0){
					Destroy(SelectionItemTemplateComp.item_image.transform.GetChild(0).gameObject);
				}
				//---
				SelectionItemTemplateComp.lock_image.transform.GetChild(0).GetComponent<LocalizationUIElement>().text = (charInfo.characterLevelValues[charInfo.currLevelIndex].Stamina).ToString();
				SelectionItemTemplateComp.lock_image.gameObject.SetActive(true);

				SelectionItemTemplateComp.backgroundImage.color = Color.white;
			}
		}	
	}

	/// <summary>
	/// Clears the list and sets the category buttons' frame and icon sprites to null.
	/// </summary>
	private void ClearObjectResources(){
		GloFu.destroyChildren(items.transform);
		
		//clear large images
		characterSelect.GetChild(1).GetComponent<Image>().sprite = null;
		helperSelect.GetChild(1).GetComponent<Image>().sprite = null;
		accessoriesSelect.GetChild(1).GetComponent<Image>().sprite = null;
		
		characterSelect.GetChild(0).GetComponent<Image>().sprite = null;
		helperSelect.GetChild(0).GetComponent<Image>().sprite = null;
		accessoriesSelect.GetChild(0).GetComponent<Image>().sprite = null;
	}

	/// <summary>
	/// Like the check in Awake, but when the character already fits the theme it still switches to
	/// the theme's remembered character if one is set.
	/// </summary>
	private void checkWeDontHaveThemeAndCharacterMissmatch(){
		//make sure we have right character for current theme
		if(((int)GlobalController.selectedCharacter.restrictionValues.themeRestriction-1 != GlobalController.currentThemeIndexValue) || 
		    GlobalController.selectedCharacter.restrictionValues.themeRestriction == 0){
			if(ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].selectedThemeCharacter != null){
				GlobalController.selectedCharacter = ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].selectedThemeCharacter;
			}else{
				GlobalController.selectedCharacter = ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].characters[0];
			}
		}else{ //check second if we have selectedThemeCharacter on this theme. auto select it.
			if(ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].selectedThemeCharacter != null){
				GlobalController.selectedCharacter = ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].selectedThemeCharacter;
			}
		}
	}

	void OnDisable() {
		// Matches the subscription in OnEnable, so a hidden panel gets no state events.
		ScoreCounter.CharacterStateChangedEvent -= CharacterStateChangedEvent;
		// Resets the info button to its "open" state and closes the pane, so the panel reopens in
		// its default layout.
		infoButton.GetComponent<MouseDownMethodCall>().arg1 = "1";
		selectedInfoRect.gameObject.SetActive(false);
		upgradeButton.parent.gameObject.SetActive(true);
		
		ClearObjectResources();
		unselectAllHighlights();
		
		//clear display object
		GloFu.destroyChildren(MainMenu.instance.characterholder);
		GloFu.destroyChildren(MainMenu.instance.helperholder);
		
		sleepingEffect(false);
	}
	
	private void OnEnable() {
		ScoreCounter.CharacterStateChangedEvent += CharacterStateChangedEvent;
		// Called with false here, whereas Update uses true after a pause.
		ScoreCounter.instance.checkAllStaminaRegens(false);
		
		GloFu.destroyChildren(items.transform);
		
		// The character is matched to the theme before the model is built from it.
		checkWeDontHaveThemeAndCharacterMissmatch();
		
		ProgressPanelsV2.instance.updateCharacterDisplay(true, false, GlobalController.selectedCharacter);
		
		// Frame sprites cleared in ClearObjectResources are put back here.
		characterSelect.GetChild(0).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Boost_frame);
		helperSelect.GetChild(0).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Boost_General_Base);
		accessoriesSelect.GetChild(0).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.HatButton_frame);
		
		characterSelect.GetChild(1).GetComponent<Image>().sprite = GlobalController.selectedCharacter.characterBoost.boosts[0].getBoostIcon();
		if(GlobalController.currentGeneralBoost != null){
			helperSelect.GetChild(1).GetComponent<Image>().sprite = GlobalController.currentGeneralBoost.curr.icon;
			helperSelect.GetChild(1).GetComponent<Image>().color = Color.white;
			helperSelect.GetChild(2).gameObject.SetActive(true);
			helperSelect.GetChild(2).GetChild(0).GetComponent<LocalizationUIElement>().text = GlobalController.currentGeneralBoost.usesLeft.ToString();
			
			ProgressPanelsV2.instance.updateHelperDisplay(MainMenu.instance.helperholder, GlobalController.currentGeneralBoost, 1f, MainMenu.instance.helperholder);
		}else{
			helperSelect.GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Icon_Boosts);
			helperSelect.GetChild(1).GetComponent<Image>().color = Color.black;
			helperSelect.GetChild(2).gameObject.SetActive(false);
		}
		
		// loc_none means no accessory, which shows the black placeholder icon.
		if(GlobalController.currentAccessory.shopItems.shopItemID != Loc.ID.loc_none){
			accessoriesSelect.GetChild(1).GetComponent<Image>().sprite = GlobalController.currentAccessory.shopItems.getIcon_hat;
			accessoriesSelect.GetChild(1).GetComponent<Image>().color = Color.white;
		}else{
			accessoriesSelect.GetChild(1).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Icon_Accessories);
			accessoriesSelect.GetChild(1).GetComponent<Image>().color = Color.black;
		}
		
		updateUpgradeButton(0, "1c", Loc.getString(Loc.ID.button_upgrade));
		
		// Reopens whichever category was last open; on the first enable this is characters.
		if(lastSelection == "populateSelections_characters"){
			populateSelections_characters();
		}else if(lastSelection == "populateSelections_helpers"){
			populateSelections_helpers();
		}else if(lastSelection == "populateSelections_accessories"){
			populateSelections_accessories();
		}
	}

	public void updateChargeCountOnSelectObjectsPanel(int value){
		// More than three children means a highlight frame was inserted at index 0, which moves
		// the counter from child 2 to child 3.
		if(helperSelect.childCount > 3){
			helperSelect.GetChild(3).GetChild(0).GetComponent<LocalizationUIElement>().text = value.ToString();
		}else{
			helperSelect.GetChild(2).GetChild(0).GetComponent<LocalizationUIElement>().text = value.ToString();
		}
	}
	
	public void infoButtonClicked(int arg){
		// 1 opens the pane: the upgrade button and restore button are hidden and infoIsShown is
		// set. Any other value closes it.
		if(arg == 1){
			infoButton.sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_BUTTON_Cancel_Yellow);
			infoButton.GetComponent<MouseDownMethodCall>().arg1 = "0"; // the next click closes the pane
			selectedInfoRect.gameObject.SetActive(true);
			upgradeButton.parent.gameObject.SetActive(false);
			selectedInfoRect.showSelectedInfo();
			infoIsShown = true;
			rest_character_immediately.gameObject.SetActive(false);
		
			//---
			if(null != infoButton.GetComponent<NotificationCreator>()){
				Destroy(infoButton.GetComponent<NotificationCreator>());
				NotificationObject nof_object_check = infoButton.GetComponentInChildren<NotificationObject>();
				if(null != nof_object_check){
					Destroy(nof_object_check.gameObject);
				}
			}
			//---
		}else{
			infoButton.sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_BUTTON_GoalInfo);
			infoButton.GetComponent<MouseDownMethodCall>().arg1 = "1";
			selectedInfoRect.gameObject.SetActive(false);
			upgradeButton.parent.gameObject.SetActive(true);
			infoIsShown = false;
			// The restore button comes back only if the selected character is still asleep.
			if(GlobalController.selectedCharacter.characterEnergyState == Gval.CHARACTERENERGYSTATE.SLEEPING){
				rest_character_immediately.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Enabling always rewrites the button. Disabling happens only while its MouseDownMethodCall is
	/// enabled, so repeated calls from Update and list building skip the work. Disabled means the
	/// image is hidden, clicks are off and the label reads as sleeping.
	/// </summary>
	public void disableOrEnableContinueButton(bool enableButton){
		if(enableButton){
			ProgressPanelsV2.instance.infoView.continueButton.GetComponent<Image>().enabled = true;
			ProgressPanelsV2.instance.infoView.continueButton.GetComponent<MouseDownMethodCall>().enabled = true;
			ProgressPanelsV2.instance.infoView.continueButton.GetChild(0).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.button_start);
		}else if(!enableButton && ProgressPanelsV2.instance.infoView.continueButton.GetComponent<MouseDownMethodCall>().enabled){
			ProgressPanelsV2.instance.infoView.continueButton.GetComponent<Image>().enabled = false;
			ProgressPanelsV2.instance.infoView.continueButton.GetComponent<MouseDownMethodCall>().enabled = false;
			ProgressPanelsV2.instance.infoView.continueButton.GetChild(0).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_text_sleeping);
		}
	}
}
