using System;
using System.Collections.Generic;
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    // The world map, the settings screen and the notifications, from the main menu.
    public class MenuMapTests : GameTest
    {
        // a finger's tap on a point of the world, as the active camera shows it
        static void Tap(Vector3 world)
        {
            Vector2 p = GlobalController.activeCamera.GetComponent<Camera>().WorldToScreenPoint(world);
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                Input.SetTouches(new Touch { fingerId = 0, position = p, phase = phase });
                PlayerLoop.Run(1);
            }
            Input.SetTouches();
            PlayerLoop.Run(1);
        }

        static void Click(Component button)
        {
            ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            PlayerLoop.Run(1);
        }

        static T Find<T>(string name) where T : Component
        {
            foreach (T c in UnityEngine.Object.FindObjectsOfType<T>()) if (c.name == name) return c;
            return null;
        }

        List<object[]> Select(string sql, params object[] args)
        {
            SQLite db = new SQLite();
            Assert.True(db.open(Directory.GetFiles(dataPath, "*.sqlite")[0]));
            List<object> binds = new List<object>(args);
            List<object[]> rows = new List<object[]>();
            Assert.True(db.executeSelect(sql, ref binds, ref rows));
            db.close();
            return rows;
        }

        [Fact]
        public void TappingALevelOnTheMapOpensItsThemeAndLevelAndAChestTapOpensTheChest()
        {
            StartToMenu();
            ProgressPanelsV2 pp = ProgressPanelsV2.instance;
            TableMap map = pp.tableMap;
            // the themes are open: no road block stands before them
            Assert.All(ResLoad.instance.currentRoadBlocksInPlace, b => Assert.True(b == null));

            Tap(MenuScene.LevelButtonPosition(1, 0));
            Assert.Equal(ProgressPanelsV2.MenuScreen.CharacterSelect, pp.currentMenuScreen);
            Assert.Equal(1, pp.selectedThemeIndex);
            Assert.Equal(0, pp.selectedLevelIndex);
            Assert.Equal("2", Settings.getSettingUser(DatabaseEscape.KeyValueUser.lastThemeID));
            Assert.Equal("1", Settings.getSettingUser(DatabaseEscape.KeyValueUser.lastLevelID));

            // back on the map of a build with chests (the map is refreshed when the menu is loaded again)
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_map);
            PlayerLoop.Run(5);
            Settings.instance.features.worldmap_chest = true;
            map.updateAll();
            MouseDownMethodCall chest = Find<MouseDownMethodCall>("Chest(Clone)");
            Assert.NotNull(chest);
            Tap(chest.transform.position);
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
            Assert.Equal("Low", s.qualitySelect.GetComponentInChildren<LocalizationUIElement>().text);

            Click(s.qualitySelect);
            Click(s.languageSelect);
            Click(s.musicSelect);
            Click(s.effectsSelect);
            Click(s.cameraShakeSelect);
            Assert.Equal("Med", s.qualitySelect.GetComponentInChildren<LocalizationUIElement>().text);
            Assert.Equal((int)Gval.Quality.Med, s.qualitySetting);
            Assert.Equal(Loc.getString(Loc.ID.ui_off), s.musicSelect.GetComponentInChildren<LocalizationUIElement>().text);
            Assert.False(AudioLoading.instance.transform.GetChild(0).GetComponent<AudioSource>().isPlaying);
            Assert.True(AudioLoading.instance.effectVol < -79f);
            Assert.False(s.cameraShakeEnabled);
            Assert.Equal("English", s.languageSelect.GetComponentInChildren<LocalizationUIElement>().text);
            Assert.Empty(PlayerLoop.Exceptions);
            PlayerLoop.RunUntil(() => DatabaseEscape.instance.allJobsDone, 200);
            Game.Quit();

            List<object[]> rows = Select("SELECT key, value FROM KeyValueDevice WHERE key IN ('quality', 'lang', 'musicVol', 'effectVol', 'screenShake') ORDER BY key");
            Dictionary<string, string> kept = new Dictionary<string, string>();
            foreach (object[] r in rows) kept[(string)r[0]] = (string)r[1];
            Assert.Equal("2", kept["quality"]);
            Assert.Equal("English", kept["lang"]);
            Assert.Equal("-80", kept["musicVol"]);
            Assert.Equal("-80", kept["effectVol"]);
            Assert.Equal("0", kept["screenShake"]);
        }

        [Fact]
        public void NotificationsShowBadgesInTheMenuAndAreScheduledOnThePhoneOnPause()
        {
            StartToMenu();
            ProgressPanelsV2 pp = ProgressPanelsV2.instance;
            Transform goals = pp.challengeStarCountHeader.transform.parent;
            Assert.Equal(1, goals.childCount);

            // a goal is reached (as a run reports it): back on the map, the goals header shows "!"
            ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.HitEnemies, 10f, false);
            Click(Find<MouseDownMethodCall>("ButtonSettings"));
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_back);
            PlayerLoop.Run(2);
            Assert.Equal(2, goals.childCount);
            Assert.Equal("NotificationIcon(Clone)", goals.GetChild(1).name);

            // a helper is unlocked (as its upgrade panel does it): the feed gets a tile with its icon
            Gval.GLOBALTYPE helper = ResLoad.instance.generalBoostInfo.boosts[0].myGlobalType;
            GloFu.unlockHelperDataSave(helper, pp.transform);
            PlayerLoop.Run(1);
            NotificationObject tile = Assert.Single(pp.FeedView.GetComponent<FeedView>().FeedLayout.GetComponentsInChildren<NotificationObject>());
            Assert.Equal(Loc.getString(Loc.ID.ui_text_unlocked), tile.indicationText.text);
            Assert.Same(ResLoad.instance.returnHelperAsset(helper).getBoostIcon(), tile.indicationImage.sprite);

            // the phone: a "come back" notification is scheduled when the game goes to the background,
            // and cancelled when it comes back
            Settings.instance.features.notifications = true;
            UTNotifications.Manager.Instance.CancelAllNotifications();
            PlayerLoop.SendToAll("OnApplicationPause", true);
            UTNotifications.Manager.ScheduledNotification n = Assert.Single(UTNotifications.Manager.Instance.Scheduled);
            Assert.Equal(Loc.getString(Loc.ID.ui_text_come_back_and_play), n.text);
            Assert.Equal(172800, n.triggerInSeconds);
            PlayerLoop.SendToAll("OnApplicationPause", false);
            Assert.Empty(UTNotifications.Manager.Instance.Scheduled);
            Assert.Empty(PlayerLoop.Exceptions);
        }
            [Fact]
        public void ZScratch()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            MainCameraIcons hud = Gval.mainCamScript.icons;
            PlayerLoop.Run(50);
            Gval.player.position = new Vector3(400f, 0f, 400f);
            Assert.True(PlayerLoop.RunUntil(() => hud.continueButton.gameObject.activeInHierarchy, 100));
            ScoreCounter.instance.playerDiamonds = 10;
            hud.continueButton.GetComponent<MouseDownMethodCall>().OnPointerClick(null);
            PlayerLoop.Run(200);
            Gval.player.position = new Vector3(400f, 0f, 400f);
            Assert.True(PlayerLoop.RunUntil(() => hud.giveupButton.gameObject.activeInHierarchy, 100));
            Console.WriteLine("EXC count before giveup " + PlayerLoop.Exceptions.Count);
            hud.giveupButton.GetComponent<MouseDownMethodCall>().OnPointerClick(null);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene || PlayerLoop.Exceptions.Count > 0, 300));
            int n0 = PlayerLoop.Exceptions.Count;
            for (int f = 0; f < 100; f++)
            {
                string before = "";
                foreach (Enemy e in UnityEngine.Object.FindObjectsOfType<Enemy>()) before += " " + e.name + "/" + (e.transform.parent ? e.transform.parent.name : "-") + "/" + e.transform.root.name + "/" + e.gameObject.activeInHierarchy + "/" + e.gameObject.scene.name;
                PlayerLoop.Run(1);
                if (PlayerLoop.Exceptions.Count > n0) { Console.WriteLine("frame " + f + " before:" + before); n0 = PlayerLoop.Exceptions.Count; }
            }
            foreach (var e in PlayerLoop.Exceptions) Console.WriteLine("EXC " + e);
        }
    }
}
