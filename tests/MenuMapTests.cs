/*
 * Drives the menu scene after StartToMenu through pointer clicks, map taps at world positions and
 * fox-guide events, then checks the current menu screen, ScoreCounter values and what the settings
 * or database kept. Click sends a pointer click through Unity's EventSystem and advances one
 * frame; Find looks up a loaded component by name. Every test asserts that PlayerLoop recorded no
 * exceptions. The tests that read tables wait for DatabaseEscape.allJobsDone before Game.Quit, so
 * queued writes have reached the rows that Rows reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    // The world map, the settings screen and the notifications, from the main menu.
    public class MenuMapTests : GameTest
    {
        /// <summary>
        /// The result of ExecuteEvents.Execute is not checked, so a target without a click handler
        /// does not fail here; a later assertion has to catch it.
        /// </summary>
        static void Click(Component button)
        {
            ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // Advances one frame so the caller's assertions see the click's effects.
            PlayerLoop.Run(1);
        }

        /// <summary>
        /// Returns the first component of type T whose name matches exactly, or null. Unity's
        /// FindObjectsOfType only returns active objects, so a hidden button is not found.
        /// </summary>
        static T Find<T>(string name) where T : Component
        {
            foreach (T c in UnityEngine.Object.FindObjectsOfType<T>()) if (c.name == name) return c;
            return null;
        }

        [Fact]
        public void TappingALevelOnTheMapOpensItsThemeAndLevelALockedOneShowsWhatOpensItAndAChestTapOpensTheChest()
        {
            StartToMenu();
            ProgressPanelsV2 pp = ProgressPanelsV2.instance;
            TableMap map = pp.tableMap;
            // the themes are open: no road block stands before them
            Assert.All(ResLoad.instance.currentRoadBlocksInPlace, b => Assert.True(b == null));

            // the forest's second level is locked: its node's badge tells the goals that open it, a tap bumps it
            Transform badge = mapPathController.instance.starIndications[0].GetChild(1).GetComponent<ChallengeStarsOnMapHolder>().openStarCountHolder;
            Assert.Equal("3", badge.GetChild(1).GetComponent<LocalizationUIElement>().text);
            // Theme 0, level 1 in zero-based indices is the forest's second level. A tap on a
            // locked level only scales its badge up, and the screen stays on the map.
            Levels.Tap(MenuScene.LevelButtonPosition(0, 1));
            Assert.True(badge.localScale.x > 1f);
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, pp.currentMenuScreen);

            // An open level leads to character select. Its stored theme and level IDs are
            // one-based, so indices 1 and 0 are kept as "2" and "1".
            Levels.Tap(MenuScene.LevelButtonPosition(1, 0));
            Assert.Equal(ProgressPanelsV2.MenuScreen.CharacterSelect, pp.currentMenuScreen);
            Assert.Equal(1, pp.selectedThemeIndex);
            Assert.Equal(0, pp.selectedLevelIndex);
            Assert.Equal("2", Settings.getSettingUser(DatabaseEscape.KeyValueUser.lastThemeID));
            Assert.Equal("1", Settings.getSettingUser(DatabaseEscape.KeyValueUser.lastLevelID));

            // back on the map of a build with chests (the map is refreshed when the menu is loaded again)
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_map);
            // Lets the return to the map finish before the map is rebuilt.
            PlayerLoop.Run(5);
            Settings.instance.features.worldmap_chest = true;
            // The chest only appears after updateAll rebuilds the map with the feature flag on.
            map.updateAll();
            MouseDownMethodCall chest = Find<MouseDownMethodCall>("Chest(Clone)");
            Assert.NotNull(chest);
            Levels.Tap(chest.transform.position);
            // Assert.True with Unity's overloaded == detects the destroyed chest. Assert.Null
            // compares references and would not.
            Assert.True(chest == null);
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, pp.currentMenuScreen);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void SettingsScreenChangesQualityLanguageSoundAndShakeAndKeepsThem()
        {
            StartToMenu();
            Click(Find<MouseDownMethodCall>("ButtonSettings"));
            Assert.Equal(ProgressPanelsV2.MenuScreen.ShowSettings, ProgressPanelsV2.instance.currentMenuScreen);
            Settings s = Settings.instance;
            // The quality setting starts at "Low".
            Assert.Equal("Low", s.qualitySelect.GetComponentInChildren<LocalizationUIElement>().text);
            // the menu's music plays until the music is switched off
            AudioSource music = AudioLoading.instance.transform.GetChild(0).GetComponent<AudioSource>();
            Assert.True(music.isPlaying && music.clip == AudioLoading.instance.menuMusic);

            // Each select gets one click. Quality moves from Low to Med, music, effects and shake
            // go off, and the language still reads English afterwards.
            Click(s.qualitySelect);
            Click(s.languageSelect);
            Click(s.musicSelect);
            Click(s.effectsSelect);
            Click(s.cameraShakeSelect);
            Assert.Equal("Med", s.qualitySelect.GetComponentInChildren<LocalizationUIElement>().text);
            Assert.Equal((int)Gval.Quality.Med, s.qualitySetting);
            Assert.Equal(Loc.getString(Loc.ID.ui_off), s.musicSelect.GetComponentInChildren<LocalizationUIElement>().text);
            Assert.False(music.isPlaying);
            // A mixer volume under -79 means the music is muted; it is kept as "-80".
            Assert.True(AudioLoading.instance.musicMixer.GetFloat("musicVol", out float musicVol) && musicVol < -79f);
            Assert.True(AudioLoading.instance.effectVol < -79f);
            Assert.False(s.cameraShakeEnabled);
            Assert.Equal("English", s.languageSelect.GetComponentInChildren<LocalizationUIElement>().text);
            // the translations read the same with a newline after their last row
            string off = Loc.getString(Loc.ID.ui_off);
            // Reloads the translations with a trailing newline and the same language index. The
            // lookup must still return the same text, so an extra empty row does not shift or
            // break the parsed rows.
            Loc.instantiate(Resources.Load<TextAsset>("XFiles/translations").text + "\n");
            Loc.instance.loadLang(1);
            Assert.Equal(off, Loc.getString(Loc.ID.ui_off));
            Assert.Empty(PlayerLoop.Exceptions);
            // Waits for the queued writes so the KeyValueDevice rows exist once the game quits.
            RunUntil(() => DatabaseEscape.instance.allJobsDone);
            Game.Quit();

            List<object[]> rows = Rows("SELECT key, value FROM KeyValueDevice WHERE key IN ('quality', 'lang', 'musicVol', 'effectVol', 'screenShake') ORDER BY key");
            Dictionary<string, string> kept = new Dictionary<string, string>();
            foreach (object[] r in rows) kept[(string)r[0]] = (string)r[1];
            Assert.Equal("2", kept["quality"]);
            Assert.Equal("English", kept["lang"]);
            Assert.Equal("-80", kept["musicVol"]);
            Assert.Equal("-80", kept["effectVol"]);
            // "0" is the stored form of the disabled shake from the earlier assertion.
            Assert.Equal("0", kept["screenShake"]);
        }

        [Fact]
        public void NotificationsShowBadgesInTheMenuAndAreScheduledOnThePhoneOnPause()
        {
            StartToMenu();
            ProgressPanelsV2 pp = ProgressPanelsV2.instance;
            Transform goals = pp.challengeStarCountHeader.transform.parent;
            // At first the goals header holds a single child. An unclaimed goal adds a
            // NotificationIcon clone as its second child.
            Assert.Equal(1, goals.childCount);

            // a goal is reached (as a run reports it): back on the map, the goals header shows "!"
            ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.HitEnemies, 10f, false);
            Click(Find<MouseDownMethodCall>("ButtonSettings"));
            // Leaving settings with the back event returns to the map, where the header is
            // refreshed.
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_back);
            PlayerLoop.Run(2);
            Assert.Equal(2, goals.childCount);
            Assert.Equal("NotificationIcon(Clone)", goals.GetChild(1).name);

            // a helper is unlocked (as its upgrade panel does it): the feed gets a tile with its icon
            Gval.GLOBALTYPE helper = ResLoad.instance.generalBoostInfo.boosts[0].myGlobalType;
            // Unlocking a helper is expected to add exactly one tile to the feed, showing the
            // unlocked text and that helper's boost icon.
            GloFu.unlockHelperDataSave(helper, pp.transform);
            PlayerLoop.Run(1);
            NotificationObject tile = Assert.Single(pp.FeedView.GetComponent<FeedView>().FeedLayout.GetComponentsInChildren<NotificationObject>());
            Assert.Equal(Loc.getString(Loc.ID.ui_text_unlocked), tile.indicationText.text);
            Assert.Same(ResLoad.instance.returnHelperAsset(helper).getBoostIcon(), tile.indicationImage.sprite);

            // the phone: a "come back" notification is scheduled when the game goes to the background,
            // and cancelled when it comes back
            UTNotifications.Manager.Instance.CancelAllNotifications();
            PlayerLoop.SendToAll("OnApplicationPause", true);
            UTNotifications.Manager.ScheduledNotification n = Assert.Single(UTNotifications.Manager.Instance.Scheduled);
            Assert.Equal(Loc.getString(Loc.ID.ui_text_come_back_and_play), n.text);
            // 172800 seconds is two days (2 × 24 × 3600).
            Assert.Equal(172800, n.triggerInSeconds);
            PlayerLoop.SendToAll("OnApplicationPause", false);
            // Resuming cancels the pending notification.
            Assert.Empty(UTNotifications.Manager.Instance.Scheduled);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void AfterARunTheLevelsHunterWalksTheMapAndATapKnocksItOutForAKoin()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            GlobalController.instance.gameEnded(false);
            // gameEnded(false) leads back to the menu scene; up to 300 frames are allowed for the
            // load.
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 300));
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_map);
            PlayerLoop.Run(2);

            // the forest's first level has hunters: one walks from its button towards the next, a figure without the level's AI
            Transform walker = Assert.Single(ProgressPanelsV2.instance.tableMap.themeRouteControllers[0].transform.Cast<Transform>());
            Assert.Null(walker.GetComponent<Enemy>());
            Vector3 next = MenuScene.LevelButtonPosition(0, 1);
            float before = Vector3.Distance(walker.position, next);
            PlayerLoop.Run(100);
            // Over 100 frames the hunter must come more than 0.5 units closer to the next level's
            // button.
            Assert.True(Vector3.Distance(walker.position, next) < before - 0.5f);

            long koins = ScoreCounter.instance.playerCoins;
            // The tap aims one unit above the walker's position.
            Levels.Tap(walker.position + Vector3.up);
            // The walker is destroyed and replaced by a ragdoll clone. It pays one koin, which the
            // user settings keep at once.
            Assert.True(walker == null);
            Assert.NotNull(GameObject.Find("Hunter_ragdoll(Clone)"));
            Assert.Equal(koins + 1, ScoreCounter.instance.playerCoins);
            Assert.Equal((koins + 1).ToString(), Settings.getSettingUser(DatabaseEscape.KeyValueUser.koins));
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void TheHuntersBaseDestroyedInARunBlowsUpItsVaultOnTheMapOnceAndItsKoinsAndDiamondsAreKept()
        {
            StartToMenu();
            ScoreCounter sc = ScoreCounter.instance;
            long koins = sc.playerCoins;
            int diamonds = sc.playerDiamonds;
            Hunters_base mapBase = ProgressPanelsV2.instance.tableMap.huntersBase.GetComponent<Hunters_base>();
            // earlier runs' catapult left the base one hit from destroyed; a level is chosen, the map screen left
            sc.updateAchievement(Gval.CHALLENGETYPE.DestroyHunterBase, 39f, false);
            // Selecting level "0,0" moves off the map screen, so the next button_map event is a
            // fresh return to it.
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_select_level, "0,0");
            PlayerLoop.Run(2);
            // in the run the catapult's last rock hits the level's copy of the base (EffectCaster)
            UnityEngine.Object.Instantiate(Resources.Load<Transform>("Prefabs/GeneralPrefabs/Hunters_base")).GetComponent<Hunters_base>().hitBase();

            // back on the map: no building is left, the vault explodes and pays out, once
            for (int visit = 0; visit < 2; visit++)
            {
                foxGuide.instance.foxGuideEventReceived(Loc.ID.button_map);
                PlayerLoop.Run(1);
                Assert.Equal(visit == 0, UnityEngine.Object.FindObjectOfType<VaultExplosion>() != null);
                // Waits until the explosion object is gone before leaving the map again.
                Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<VaultExplosion>() == null, 500));
                foxGuide.instance.foxGuideEventReceived(Loc.ID.button_select_level, "0,0");
                PlayerLoop.Run(2);
            }
            Assert.All(mapBase.targets, t => Assert.False(t.gameObject.activeSelf));
            // The koin and diamond gains must equal the configured vault rewards exactly once.
            Assert.Equal(koins + ResLoad.instance.generalConfigsAsset.vaultDestroyKoinReward, sc.playerCoins);
            Assert.Equal(diamonds + ResLoad.instance.generalConfigsAsset.vaultDestroyDiamondReward, sc.playerDiamonds);
            Assert.Empty(PlayerLoop.Exceptions);
            RunUntil(() => DatabaseEscape.instance.allJobsDone);
            Game.Quit();

            Dictionary<string, string> kept = new Dictionary<string, string>();
            // This query has no userID filter, so it reads the koins and diamonds rows of every
            // user.
            foreach (object[] r in Rows("SELECT key, value FROM KeyValueUser WHERE key IN ('koins', 'diamonds')")) kept[(string)r[0]] = (string)r[1];
            Assert.Equal(sc.playerCoins.ToString(), kept["koins"]);
            Assert.Equal(sc.playerDiamonds.ToString(), kept["diamonds"]);
        }
    }
}
