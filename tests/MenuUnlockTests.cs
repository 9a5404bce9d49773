using System;
using System.Collections.Generic;
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    // Paying diamonds on the menu: waking a sleeping character on the loadout screen, and unlocking a
    // locked character through the character locked screen and its unlock panel.
    public class MenuUnlockTests : GameTest
    {
        static void Click(Component c)
        {
            ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            PlayerLoop.Run(5);
        }

        // back to the map, and its tap on a level, as InputHandler sends it
        static ProgressPanelsV2.MenuScreen SelectLevel(string themeAndLevel)
        {
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_map);
            PlayerLoop.Run(5);
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_select_level, themeAndLevel);
            PlayerLoop.Run(10);
            return ProgressPanelsV2.instance.currentMenuScreen;
        }

        // the game's database (the account is user 1): the value of the one row selected, or a change
        object Sql(string sql, params object[] values)
        {
            if (sql.StartsWith("SELECT")) return Assert.Single(Rows(sql, values))[0];
            SQLite db = new SQLite();
            Assert.True(db.open(Directory.GetFiles(dataPath, "*.sqlite")[0]));
            List<object> binds = new List<object>(values);
            Assert.True(db.executeNonSelect(sql, ref binds));
            db.close();
            return null;
        }

        [Fact]
        public void WakingASleepingCharacterAndUnlockingALockedOnePayDiamondsAndTheDatabaseKeepsThem()
        {
            StartToMenu();
            ScoreCounter.instance.playerDiamonds = 40;
            // the bear has used up its energy in a run just now, as the start of a level saves it
            CharacterInfoAsset bear = ResLoad.instance.findCharacterInfoAsset_all(Gval.GLOBALTYPE.Character_Bear);
            bear.staminaUsed = (int)bear.characterLevelValues[0].Stamina;
            bear.timestampLastStaminaRegen = GloFu.getTicks();
            DatabaseEscape.instance.updateCharacterStamina(Settings.instance.currentUserID, bear.myType, bear.staminaUsed, bear.timestampLastStaminaRegen, true);

            Assert.Equal(ProgressPanelsV2.MenuScreen.CharacterSelect, SelectLevel("0,0"));
            SelectObjectsPanel sop = ProgressPanelsV2.instance.SelectObjectsPanel;
            MouseDownMethodCall start = ProgressPanelsV2.instance.infoView.continueButton.GetComponent<MouseDownMethodCall>();
            Transform wake = sop.rest_character_immediately.GetChild(1);
            Assert.Equal("50", wake.GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<LocalizationUIElement>().text);
            // 40 diamonds are too few: the shop opens, the bear sleeps on
            Click(wake);
            Assert.Equal(ProgressPanelsV2.MenuScreen.Shop, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.Equal(Gval.CHARACTERENERGYSTATE.SLEEPING, bear.characterEnergyState);
            Assert.Equal(40, ScoreCounter.instance.playerDiamonds);

            ScoreCounter.instance.playerDiamonds = 190;
            SelectLevel("0,0");
            Assert.True(sop.rest_character_immediately.gameObject.activeSelf);
            Click(wake);
            Assert.Equal(140, ScoreCounter.instance.playerDiamonds);
            Assert.Equal(Gval.CHARACTERENERGYSTATE.INACTION, bear.characterEnergyState);
            Assert.Equal(0, bear.staminaUsed);
            Assert.False(sop.rest_character_immediately.gameObject.activeSelf);
            Assert.True(start.enabled);

            // the arctic's first character, the walrus, costs 100 diamonds; the road block before the arctic
            // gave it away at the start (its first level is open): this account has yet to buy it
            CharacterInfoAsset walrus = ResLoad.instance.findCharacterInfoAsset_all(Gval.GLOBALTYPE.Character_Walrus);
            Sql("DELETE FROM UnlockedCharacters WHERE userID = 1 AND characterID = ?", (int)walrus.myType);
            DatabaseEscape.instance.listUnlockedCharacters.Remove(walrus.myType);
            walrus.unlocked = false;
            // the loadout of its level chooses it, and coming back to the level shows the character locked screen
            SelectLevel("2,0");
            Assert.Equal(walrus, GlobalController.selectedCharacter);
            Assert.Equal(ProgressPanelsV2.MenuScreen.CharacterLocked, SelectLevel("2,0"));
            LocalizationUIElement cost = ProgressPanelsV2.instance.characterUnlockCostText;
            Assert.Equal("100", cost.text);

            // its unlock button asks, the OK pays
            Click(cost.transform.parent);
            Assert.True(PlayerLoop.RunUntil(() => MenuPanels.instance.getInstance(Gval.MENUPANEL.UnlockPanel) != null, 50));
            UnlockPanel panel = (UnlockPanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.UnlockPanel);
            Assert.Equal("100", panel.okButtonText.text);
            Click(panel.okayButtonMouseDownMethodCall);
            Assert.True(GloFu.isCharacterUnlocked(Gval.GLOBALTYPE.Character_Walrus));
            Assert.Equal(40, ScoreCounter.instance.playerDiamonds);
            Assert.Equal(ProgressPanelsV2.MenuScreen.CharacterSelect, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.Null(MenuPanels.instance.getInstance(Gval.MENUPANEL.UnlockPanel));
            Assert.True(start.enabled);

            PlayerLoop.Run(10);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            Assert.Equal(0L, Convert.ToInt64(Sql("SELECT staminaUsed FROM UnlockedCharacters WHERE userID = 1 AND characterID = ?", (int)Gval.GLOBALTYPE.Character_Bear)));
            Assert.Equal(0L, Convert.ToInt64(Sql("SELECT level FROM UnlockedCharacters WHERE userID = 1 AND characterID = ?", (int)Gval.GLOBALTYPE.Character_Walrus)));
            Assert.Equal("40", Sql("SELECT value FROM KeyValueUser WHERE userID = 1 AND key = ?", "diamonds"));
        }
    }
}
