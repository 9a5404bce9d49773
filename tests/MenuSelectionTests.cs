/*
 * Drives the loadout screen and the panels it opens through simulated clicks, then checks the
 * selected character, helper and hat, the currencies and the rows saved to the database. Each test
 * starts at the menu and sends the map's level-select event to reach the loadout. Items are found
 * in the panel's list by global type or id, and frames are run after each click so that handlers
 * acting on later frames have finished. The first two tests call Game.Quit before reading database
 * rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    // The loadout screen (character select) and the panels it opens: choosing a character, helper and hat,
    // the energy check, and unlocking and upgrading them.
    public class MenuSelectionTests : GameTest
    {
        /// <summary>
        /// Sends the click through the event system's dispatch, as a real tap would, and then runs
        /// five frames so that effects delayed by a frame show before the caller asserts.
        /// </summary>
        static void Click(Component c)
        {
            ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            PlayerLoop.Run(5);
        }

        // the map's tap on the forest's first level, as InputHandler sends it
        static SelectObjectsPanel OpenLoadout()
        {
            // Ten frames let the menu switch screens; the assertion fails at once if the loadout
            // did not open.
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_select_level, "0,0");
            PlayerLoop.Run(10);
            Assert.Equal(ProgressPanelsV2.MenuScreen.CharacterSelect, ProgressPanelsV2.instance.currentMenuScreen);
            return ProgressPanelsV2.instance.SelectObjectsPanel;
        }

        /// <summary>
        /// Returns the first list item whose global type matches and, when an id other than
        /// loc_none is given, whose id matches as well. Hats are listed with GLOBALTYPE.None, so
        /// they are told apart only by id. Returns null when nothing matches, and the caller's Arg
        /// or Click then throws.
        /// </summary>
        static SelectionItemTemplate Item(SelectObjectsPanel sop, Gval.GLOBALTYPE type, Loc.ID id = Loc.ID.loc_none)
        {
            foreach (Transform t in sop.items)
            {
                SelectionItemTemplate item = t.GetComponent<SelectionItemTemplate>();
                if (item.globalType == type && (id == Loc.ID.loc_none || item.id == id)) return item;
            }
            return null;
        }

        /// <summary>
        /// The click handler's first argument names the action the item triggers, which is how the
        /// tests tell a selectable item from a locked one.
        /// </summary>
        static string Arg(SelectionItemTemplate item) { return item.GetComponent<MouseDownMethodCall>().arg1; }
        /// <summary>
        /// The model on display is the character holder's first child.
        /// </summary>
        static Transform Displayed() { return MainMenu.instance.characterholder.GetChild(0); }

        [Fact]
        public void ChoosingCharacterHelperAndHatChangesTheLoadoutAndASleepingCharacterCannotStart()
        {
            StartToMenu();
            // the bear has used up its energy just now
            CharacterInfoAsset bear = ResLoad.instance.findCharacterInfoAsset_all(Gval.GLOBALTYPE.Character_Bear);
            // Using up the full stamina of level 0, with the regen timestamp set to now, leaves no
            // regained energy, which puts the bear in the SLEEPING state.
            bear.staminaUsed = (int)bear.characterLevelValues[0].Stamina;
            bear.timestampLastStaminaRegen = GloFu.getTicks();
            SelectObjectsPanel sop = OpenLoadout();
            MouseDownMethodCall start = ProgressPanelsV2.instance.infoView.continueButton.GetComponent<MouseDownMethodCall>();

            // the forest's characters: the bear and the moose to choose, the fox still locked
            Assert.Equal(3, sop.items.childCount);
            Assert.Equal("SelectObjectsPanel_character", Arg(Item(sop, Gval.GLOBALTYPE.Character_Moose)));
            Assert.Equal("SelectObjectsPanel_locked_character", Arg(Item(sop, Gval.GLOBALTYPE.Character_Fox)));
            // the sleeping bear cannot start: its pane tells how long it sleeps
            Assert.Equal(Gval.CHARACTERENERGYSTATE.SLEEPING, bear.characterEnergyState);
            // The start button's handler is disabled, so the click below leaves the screen where
            // it was.
            Assert.False(start.enabled);
            Assert.Equal(Loc.getString(Loc.ID.ui_text_sleeping), start.transform.GetChild(0).GetComponent<LocalizationUIElement>().text);
            Assert.True(sop.rest_character_immediately.gameObject.activeSelf);
            Assert.StartsWith(Loc.getString(Loc.ID.char_bear) + "\n" + Loc.getString(Loc.ID.ui_text_sleeping), sop.rest_timer.text);
            Click(start);
            Assert.Equal(ProgressPanelsV2.MenuScreen.CharacterSelect, ProgressPanelsV2.instance.currentMenuScreen);

            // Choosing the moose replaces the displayed model with a clone of its prefab, enables
            // start again and hides the rest-now button.
            Click(Item(sop, Gval.GLOBALTYPE.Character_Moose));
            Assert.Equal(Gval.GLOBALTYPE.Character_Moose, GlobalController.selectedCharacter.myType);
            Assert.Equal("Character_Moose(Clone)", Displayed().name);
            Assert.True(start.enabled);
            Assert.False(sop.rest_character_immediately.gameObject.activeSelf);
            Assert.Equal(Loc.getString(Loc.ID.button_start), start.transform.GetChild(0).GetComponent<LocalizationUIElement>().text);
            // the info pane tells of what was chosen last
            Click(sop.infoButton);
            InfoPanelReferences info = sop.selectedInfoRect.GetComponent<InfoPanelReferences>();
            Assert.Equal(Loc.getString(Loc.ID.char_moose), info.header_text.text);

            // the helpers: the koin magnet is free, the slow-mo still locked
            Click(sop.helperSelect);
            Assert.Equal("SelectObjectsPanel_locked_helper", Arg(Item(sop, Gval.GLOBALTYPE.Boost_general_slomo)));
            Click(Item(sop, Gval.GLOBALTYPE.Boost_general_koinMagnet));
            Assert.Equal(Gval.GLOBALTYPE.Boost_general_koinMagnet, GlobalController.currentGeneralBoost.myGlobalType);
            Assert.Equal("Helper_koinMagnet(Clone)", MainMenu.instance.helperholder.GetChild(0).name);
            // The helper choice is written to the user settings at once, not only on quit.
            Assert.Equal("313", Settings.getSettingUser(DatabaseEscape.KeyValueUser.selectedGeneralBoost));

            // the hats: the first is worn on the moose's head
            Click(sop.accessoriesSelect);
            Click(Item(sop, Gval.GLOBALTYPE.None, Loc.ID.hat_cube1));
            Assert.Equal(Loc.ID.hat_cube1, GlobalController.currentAccessory.shopItems.shopItemID);
            // The hat's model is placed under the displayed character's child tagged
            // Accessory_HEAD.
            Assert.Equal("hat_cube1(Clone)", GloFu.findChildWithTag(Displayed(), "Accessory_HEAD").GetChild(0).name);
            Assert.Equal("700", Settings.getSettingUser(DatabaseEscape.KeyValueUser.selectedAccessorys));
            Assert.Equal(Loc.getString(Loc.ID.hat_cube1), info.header_text.text);
            // A second click on the info button hides the pane it opened.
            Click(sop.infoButton);
            Assert.False(info.gameObject.activeSelf);

            // the header's map button leads back to the map
            Click(ProgressPanelsV2.instance.MainHeaderIndicator.Find("ButtonMap"));
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, ProgressPanelsV2.instance.currentMenuScreen);
            // the moose uses up its energy too; the loadout opens on the hats, which leave the start as it was: it tells of the lack and leads to the shop's energy
            CharacterInfoAsset moose = GlobalController.selectedCharacter;
            // The moose may have levelled, so its current level's stamina is used, not level 0's.
            moose.staminaUsed = (int)moose.characterLevelValues[moose.currLevelIndex].Stamina;
            moose.timestampLastStaminaRegen = GloFu.getTicks();
            OpenLoadout();
            Click(start);
            PopupPanel popup = ProgressPanelsV2.instance.popupPanel.GetComponent<PopupPanel>();
            Assert.Equal(Loc.getString(Loc.ID.ui_text_outofenergy), popup.popupText.text);
            Click(popup.yesButton);
            // The tuple checks the screen and the shop's start type in one assertion.
            Assert.Equal((ProgressPanelsV2.MenuScreen.Shop, 2), (ProgressPanelsV2.instance.currentMenuScreen, ShopPanel.startType));
            Assert.Null(ProgressPanelsV2.instance.popupPanel);
            PlayerLoop.Run(70); // the menu saves the theme's character now and then
            // The saved selection is read only after quitting.
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            List<object[]> rows = Rows("SELECT characterID FROM SelectedCharacters WHERE userID = 1 AND themeID = ?", (int)ThemeInfo.THEME.FOREST);
            // Assert.Single needs exactly one row for this user and theme; the value is widened to
            // long so the check holds whatever integer type the query returns.
            Assert.Equal((long)Gval.GLOBALTYPE.Character_Moose, Convert.ToInt64(Assert.Single(rows)[0]));
        }

        [Fact]
        public void UnlockingAndUpgradingPaysForItAndTheDatabaseKeepsIt()
        {
            StartToMenu();
            // what the player has earned in runs before
            ScoreCounter.instance.playerCoins = 1000;
            ScoreCounter.instance.playerDiamonds = 30;
            SelectObjectsPanel sop = OpenLoadout();

            // the locked fox: its panel offers it for 300 koins; the first click asks, the second buys
            Click(Item(sop, Gval.GLOBALTYPE.Character_Fox));
            CharacterUpgradePanel character = (CharacterUpgradePanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.CharacterUpgradePanel);
            Assert.Equal(ProgressPanelsV2.MenuScreen.PlatformDisplay, ProgressPanelsV2.instance.currentMenuScreen);
            // The upgrade button's second child carries the buy action, and its price label sits
            // two levels below it.
            MouseDownMethodCall action = character.upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>();
            LocalizationUIElement price = action.transform.GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>();
            Assert.Equal("300", price.text);
            // A locked character is shown in black.
            Assert.Equal(Color.black, Displayed().GetChild(0).GetComponent<Renderer>().material.color);
            Click(action);
            // The first click only sets the confirm step in arg2, so the fox is still locked until
            // the second click.
            Assert.Equal(Loc.ID.event_unlockitem, action.arg2);
            Assert.False(GloFu.isCharacterUnlocked(Gval.GLOBALTYPE.Character_Fox));
            Click(action);
            Assert.True(GloFu.isCharacterUnlocked(Gval.GLOBALTYPE.Character_Fox));
            Assert.Equal(700, ScoreCounter.instance.playerCoins);
            // now its upgrade, for 400
            Assert.Equal("400", price.text);
            // Confirm, then buy: this takes the fox to level index 1, and at the last level the
            // upgrade button is hidden.
            Click(action);
            Click(action);
            Assert.Equal(1, GlobalController.updgradeCharacter.currLevelIndex);
            Assert.Equal(300, ScoreCounter.instance.playerCoins);
            Assert.False(character.upgradeButton.gameObject.activeSelf); // the last level
            Click(character.buttonCancel);
            Assert.Equal(ProgressPanelsV2.MenuScreen.CharacterSelect, ProgressPanelsV2.instance.currentMenuScreen);
            // After cancelling, the rebuilt list shows the fox as selectable.
            Assert.Equal("SelectObjectsPanel_character", Arg(Item(sop, Gval.GLOBALTYPE.Character_Fox)));

            // the slow-mo helper for 200; its upgrade costs 300 of the 100 left: no upgrade, the shop opens
            Click(sop.helperSelect);
            Click(Item(sop, Gval.GLOBALTYPE.Boost_general_slomo));
            HelperUpgradePanel helper = (HelperUpgradePanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.HelperUpgradePanel);
            action = helper.upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>();
            // Unlocking the slow-mo also takes a confirm click and a buy click.
            Click(action);
            Click(action);
            BoostInfoAsset.Boost slomo = ResLoad.instance.returnHelperAsset(Gval.GLOBALTYPE.Boost_general_slomo);
            Assert.True(slomo.unlocked);
            Assert.Equal(100, ScoreCounter.instance.playerCoins);
            // The upgrade's 300 is more than the 100 left, so neither coins nor level change and
            // the shop opens instead.
            Click(action);
            Click(action);
            Assert.Equal(0, slomo.currLevel);
            Assert.Equal(100, ScoreCounter.instance.playerCoins);
            Assert.Equal(ProgressPanelsV2.MenuScreen.Shop, ProgressPanelsV2.instance.currentMenuScreen);

            // the second hat for 20 diamonds
            sop = OpenLoadout();
            Click(sop.accessoriesSelect);
            Click(Item(sop, Gval.GLOBALTYPE.None, Loc.ID.hat_cube2));
            AccessoryPanel hat = (AccessoryPanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.AccessoryPanel);
            action = hat.upgradeButton.GetChild(1).GetComponent<MouseDownMethodCall>();
            Assert.Equal("20", action.transform.GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text);
            Transform headSlot = GloFu.findChildWithTag(Displayed(), "Accessory_HEAD");
            // The slot's scale is taken before the unlock so it can be compared once the unlock's
            // bump has run.
            Vector3 headScale = headSlot.localScale;
            Click(action);
            Click(action);
            Assert.True(GloFu.isAccessoryUnlocked(Loc.ID.hat_cube2));
            Assert.Equal(10, ScoreCounter.instance.playerDiamonds);
            Assert.False(hat.upgradeButton.gameObject.activeSelf);

            // Ten frames let the bump finish before the scale is compared.
            PlayerLoop.Run(10);
            // the unlock's bump on the hat's slot ends at the slot's own size
            Assert.Equal(headScale, headSlot.localScale);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            // The database keeps the fox at level 1 and the slow-mo unlocked at boost level 0
            // under characterID 0, and holds one row for the new hat. Koins and diamonds are
            // stored as strings in KeyValueUser.
            Assert.Equal(1L, Convert.ToInt64(Assert.Single(Rows("SELECT level FROM UnlockedCharacters WHERE userID = 1 AND characterID = ?", (int)Gval.GLOBALTYPE.Character_Fox))[0]));
            Assert.Equal(0L, Convert.ToInt64(Assert.Single(Rows("SELECT boostLevel FROM UnlockedBoosts WHERE userID = 1 AND characterID = 0 AND boostID = ?", (int)Gval.GLOBALTYPE.Boost_general_slomo))[0]));
            Assert.Single(Rows("SELECT 1 FROM Accessorys WHERE userID = 1 AND accessoryID = ?", (int)Loc.ID.hat_cube2));
            Assert.Equal("100", Rows("SELECT value FROM KeyValueUser WHERE userID = 1 AND key = ?", "koins")[0][0]);
            Assert.Equal("10", Rows("SELECT value FROM KeyValueUser WHERE userID = 1 AND key = ?", "diamonds")[0][0]);
        }

        [Fact]
        public void TheMapsHelperListOpensTheHelpersPanelAndLeadsBackToTheListAndTheMap()
        {
            StartToMenu();
            // The map's secondary boost button opens the helper list without going through the
            // loadout.
            Click(ProgressPanelsV2.instance.ButtonMap_secondaryboostbutton);
            SelectionPanel list = (SelectionPanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.SelectionPanel);
            Assert.Equal(ProgressPanelsV2.MenuScreen.SelectionScreen, ProgressPanelsV2.instance.currentMenuScreen);
            // every helper, the locked slow-mo with its lock and price
            SelectionItemTemplate slomo = list.items.GetChild(0).GetComponent<SelectionItemTemplate>();
            // The list holds exactly two helpers; the first is the locked slow-mo with its price,
            // and the second shows no lock.
            Assert.Equal(2, list.items.childCount);
            Assert.Equal(Loc.getString(Loc.ID.boost_general_slomo), slomo.name.text);
            Assert.True(slomo.lock_image.gameObject.activeSelf);
            Assert.Equal("200", slomo.priceLayout.GetChild(0).GetComponent<LocalizationUIElement>().text);
            Assert.False(list.items.GetChild(1).GetComponent<SelectionItemTemplate>().lock_image.gameObject.activeSelf);
            // the koin magnet's info is its own row, not the hedgehog spikes'
            Assert.NotEqual(Loc.getString(Loc.ID.boost_general_headgehog_spikes_info), ResLoad.instance.returnHelperAsset(Gval.GLOBALTYPE.Boost_general_koinMagnet).getInfoText(0));

            // Clicking an item closes the list and opens the helper's upgrade panel, which shows
            // the helper's model in the character holder.
            Click(slomo);
            HelperUpgradePanel helper = (HelperUpgradePanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.HelperUpgradePanel);
            Assert.Null(MenuPanels.instance.getInstance(Gval.MENUPANEL.SelectionPanel));
            Assert.Equal(ProgressPanelsV2.MenuScreen.PlatformDisplay, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.Equal(Loc.getString(Loc.ID.boost_general_slomo), helper.character_name.GetComponent<LocalizationUIElement>().text);
            Assert.Equal("Helper_slomo(Clone)", MainMenu.instance.characterholder.GetChild(0).name);

            // Cancel builds a new list instance, so the panel is fetched again before its own
            // cancel leads back to the map.
            Click(helper.buttonCancel);
            list = (SelectionPanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.SelectionPanel);
            Assert.Equal(ProgressPanelsV2.MenuScreen.SelectionScreen, ProgressPanelsV2.instance.currentMenuScreen);
            Click(list.buttonCancel);
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, ProgressPanelsV2.instance.currentMenuScreen);
            // This test does not quit, so only the player loop's exceptions are checked.
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }
}
