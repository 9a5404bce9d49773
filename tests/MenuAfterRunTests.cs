using System;
using System.Collections.Generic;
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // After a run (game over, challenges done, level up and its gift, the goal view), the profile's
    // achievements, and the fox guide's tutorial with the intro cartoon.
    public class MenuAfterRunTests : GameTest
    {
        static void Click(Component c)
        {
            Assert.True(ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler), c.name);
        }

        static T Open<T>(Gval.MENUPANEL panel) where T : MenuPanelBase { return (T)MenuPanels.instance.getInstance(panel); }

        static string Text(Transform t) { return t.GetComponent<LocalizationUIElement>().text; }

        static List<string> AvailableTexts(LevelUpPanel levelUp)
        {
            List<string> texts = new List<string>();
            foreach (Transform item in levelUp.availableLayouter) texts.Add(Text(item.GetChild(1)));
            return texts;
        }

        // What a finished run on the forest's first level leaves (its score counts, its goals, the player
        // of the level scene, gone with it), then the return to the menu as GlobalController.gameEnded makes it.
        static int EndRun(bool goalsPassed)
        {
            GlobalController.currentThemeIndexValue = 0;
            GlobalController.currentLevelIndexValue = 0;
            GlobalController.currentGameMode = GlobalController.GAMEMODE.GAMEMODE_NORMAL;
            ScoreCounter sc = ScoreCounter.instance;
            sc.clockedTime = 40f;
            sc.scoreKO = 150f;
            sc.enemyKOs = 3;
            sc.coinsCollected = 20;
            sc.currentRuntimeChallenges.Clear();
            if (!goalsPassed) sc.currentRuntimeChallenges.Add(ResLoad.instance.levelAchievements.achievements[1]);
            GameObject player = new GameObject("Player");
            player.SetActive(false);
            ObjectGlobalInfo info = player.AddComponent<ObjectGlobalInfo>();
            info.myCharacterInfo = ResLoad.instance.themeInfos[0].characters[0];
            MainCharacterController controller = player.AddComponent<MainCharacterController>();
            controller.myGlobInfo = info;
            Gval.playerController = controller;
            UnityEngine.Object.Destroy(player);

            int score = sc.getCurrentScore();
            ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.GameOver);
            SceneManager.LoadScene(1);
            Assert.True(PlayerLoop.RunUntil(() => Open<GameOverPanel>(Gval.MENUPANEL.GameOverPanel) != null, 50));
            PlayerLoop.Run(5);
            return score;
        }

        List<object[]> Select(string sql, params object[] values)
        {
            Game.Quit();
            return Rows(sql, values);
        }

        [Fact]
        public void ARunThatPassedItsGoalsShowsTheResultsThenTheLevelUpAndItsGiftAndSavesThem()
        {
            StartToMenu();
            long koins = ScoreCounter.instance.playerCoins;
            int diamonds = ScoreCounter.instance.playerDiamonds;
            int score = EndRun(true);

            // the results: the score and the koins gained, the goal view with its continue button
            GameOverPanel gameOver = Open<GameOverPanel>(Gval.MENUPANEL.GameOverPanel);
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.Equal(score.ToString(), Text(gameOver.simplifiedScoreView.GetChild(2)));
            Assert.Contains(score.ToString(), Text(gameOver.totalKoinsRect.GetChild(2)));
            InfoView goals = gameOver.infoView;
            Assert.True(goals.goalView.gameObject.activeInHierarchy);
            Assert.False(goals.skipButton.gameObject.activeSelf);
            Assert.Equal(Loc.getString(Loc.ID.ui_text_completed), goals.progressText.text);   // its goals passed
            Assert.Equal(Loc.ID.ui_text_continue, goals.continueButton.GetChild(0).GetComponent<LocalizationUIElement>().id);
            Assert.False(gameOver.TVButton.gameObject.activeSelf);   // no ad offer (multiplyEarnedKoins): the ad service never has an ad

            // over it the level up: the next player level, what it unlocked, and the free gift
            LevelUpPanel levelUp = Open<LevelUpPanel>(Gval.MENUPANEL.LevelUpPanel);
            Assert.NotNull(levelUp);
            Assert.Equal("2", levelUp.playerLevelText.text);
            Assert.Equal(2, ScoreCounter.instance.playerLevel.level);
            Assert.True(PlayerLoop.RunUntil(() => levelUp.giftRect.gameObject.activeSelf, 200));
            Assert.Contains(Loc.getString(Loc.ID.ui_text_free_gift) + "!", AvailableTexts(levelUp));

            // closing it opens the gift: it opens by itself with the first reward, each click takes the next
            Click(levelUp.transform.Find("Close").GetComponent<MouseDownMethodCall>());
            Assert.True(PlayerLoop.RunUntil(() => Open<OpenGiftPanel>(Gval.MENUPANEL.OpenGiftPanel) != null, 200));
            OpenGiftPanel gift = Open<OpenGiftPanel>(Gval.MENUPANEL.OpenGiftPanel);
            Assert.True(PlayerLoop.RunUntil(() => gift.receivedHolder.gameObject.activeSelf, 300));
            long koinsWon = ScoreCounter.instance.playerCoins - koins;
            Assert.Contains(koinsWon, new long[] { 100, 200, 300 });
            Click(gift.giftImage);
            Assert.Equal(diamonds + 200, ScoreCounter.instance.playerDiamonds); // level 2's free gift holds 200 diamonds
            Assert.Equal("0", Text(gift.giftImage.GetChild(0).GetChild(0)));
            Click(gift.giftImage);

            // the empty gift closes, and the menu goes back to the map
            Assert.True(PlayerLoop.RunUntil(() => gift == null && ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.LevelSelect, 300));
            Assert.Null(Open<GameOverPanel>(Gval.MENUPANEL.GameOverPanel));
            Assert.Empty(PlayerLoop.Exceptions);

            Dictionary<string, string> saved = new Dictionary<string, string>();
            foreach (object[] row in Select("SELECT key, value FROM KeyValueUser WHERE userID = ?", 1L)) saved[(string)row[0]] = (string)row[1];
            Assert.Equal("1", saved["claimedLevel"]);
            Assert.Equal((koins + koinsWon).ToString(), saved["koins"]);
            Assert.Equal((diamonds + 200).ToString(), saved["diamonds"]);
        }

        [Fact]
        public void ARunThatCompletedAChallengeButLeftGoalsPaysTheChallengeWithoutALevelUp()
        {
            StartToMenu();
            long koins = ScoreCounter.instance.playerCoins;
            // the bear's challenge of the forest's first level, which the run completed
            CharacterInfoAsset bear = ResLoad.instance.themeInfos[0].characters[0];
            ThemeInfo.Challenge challenge = new ThemeInfo.Challenge
            {
                id = 7, charRestriction = bear.myType, themeRestriction = ThemeInfo.THEME.FOREST, levelRestriction = 1,
                challengeType = Gval.CHALLENGETYPE.HitEnemies, completionMax = 3, challengeCompletionReward = 50, stringId = Loc.ID.ui_challenge,
            };
            bear.challenges = new[] { challenge };
            ProgressPanelsV2.instance.latestCompletedChallenges.Add(challenge);
            EndRun(false);

            ChallengeDonePanel done = Open<ChallengeDonePanel>(Gval.MENUPANEL.ChallengeCompleted);
            Transform accept = done.transform.Find("Accept");
            Click(accept);   // a tap carried over from the game is ignored in the panel's first second
            Assert.True(PlayerLoop.RunUntil(() => done.challengeLayouter.childCount == 1, 200));
            Transform row = done.challengeLayouter.GetChild(0);
            Assert.Equal("7", row.name);
            Assert.Equal("50", Text(row.GetChild(2)));
            Assert.True(PlayerLoop.RunUntil(() => ScoreCounter.instance.playerCoins == koins + 50, 200));
            Assert.True(row.GetChild(0).gameObject.activeSelf);
            Assert.Empty(ProgressPanelsV2.instance.latestCompletedChallenges);

            // accepted, the cloth and the ribbon go up and the panel closes; the goals left earn no level up
            Click(accept);
            Assert.True(PlayerLoop.RunUntil(() => done == null, 500));
            PlayerLoop.Run(5);
            Assert.Null(Open<LevelUpPanel>(Gval.MENUPANEL.LevelUpPanel));
            Assert.Equal(1, ScoreCounter.instance.playerLevel.level);

            // the goal view tells the level's goals are still to do; its continue goes back to the map
            InfoView goals = Open<GameOverPanel>(Gval.MENUPANEL.GameOverPanel).infoView;
            Assert.Equal(Loc.getString(Loc.ID.ui_text_in_progress), goals.progressText.text);
            // the header keeps its koins over the results, and shows its diamonds and energy again on the map
            Transform header = ProgressPanelsV2.instance.MainHeaderIndicator;
            Assert.True(header.GetChild(1).gameObject.activeSelf);
            Assert.False(header.GetChild(3).gameObject.activeSelf);
            Click(goals.continueButton);
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, ProgressPanelsV2.instance.currentMenuScreen);
            PlayerLoop.Run(5);
            Assert.True(header.GetChild(2).gameObject.activeSelf && header.GetChild(3).gameObject.activeSelf);
            Assert.False(MenuPanels.instance.isPanelActive(Gval.MENUPANEL.GameOverPanel));
            Assert.Empty(PlayerLoop.Exceptions);
            Assert.Equal((koins + 50).ToString(), Select("SELECT value FROM KeyValueUser WHERE userID = ? AND key = ?", 1L, "koins")[0][0]);
        }

        [Fact]
        public void AchievementProgressShowsInTheProfileAndEachGradeIsClaimedOnceForItsDiamonds()
        {
            StartToMenu();
            int diamonds = ScoreCounter.instance.playerDiamonds;
            // a run hits 25 enemies (grades at 10, 20, 40) and saves the achievements at its end
            ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.HitEnemies, 10f, false);
            ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.HitEnemies, 15f, false);
            ScoreCounter.instance.saveAchievements();
            Assert.Equal(2, ScoreCounter.instance.countUnclaimedAchievements);

            Click(Array.Find(MainMenu.instance.menuCanvas.GetComponentsInChildren<MouseDownMethodCall>(), b => b.name == "ProfileButton"));
            Assert.True(PlayerLoop.RunUntil(() => Open<ProfilePanel>(Gval.MENUPANEL.ProfilePanel) != null, 50));
            Assert.Equal(ProgressPanelsV2.MenuScreen.Profile, ProgressPanelsV2.instance.currentMenuScreen);
            ProfilePanel profile = Open<ProfilePanel>(Gval.MENUPANEL.ProfilePanel);
            Assert.True(PlayerLoop.RunUntil(() => profile.achievementLayouter.Find("1") != null, 200));
            Transform row = profile.achievementLayouter.Find("1");
            Transform claim = row.GetChild(4);
            Assert.Equal("10/10", Text(row.GetChild(2).GetChild(0)));
            Assert.Equal("5", Text(claim.GetChild(1).GetChild(0)));

            // each claim pays the grade's diamonds and shows the next grade
            Click(claim);
            Assert.Equal(diamonds + 5, ScoreCounter.instance.playerDiamonds);
            Assert.Equal("20/20", Text(row.GetChild(2).GetChild(0)));
            Assert.Equal("10", Text(claim.GetChild(1).GetChild(0)));
            Click(claim);
            Assert.Equal(diamonds + 15, ScoreCounter.instance.playerDiamonds);
            Assert.Equal("25/40", Text(row.GetChild(2).GetChild(0)));
            Assert.False(claim.GetComponent<MouseDownMethodCall>().enabled);
            claim.GetComponent<MouseDownMethodCall>().OnPointerClick(null);   // the grade not reached pays nothing
            Assert.Equal(diamonds + 15, ScoreCounter.instance.playerDiamonds);
            Assert.Equal(0, ScoreCounter.instance.countUnclaimedAchievements);
            Assert.Equal((diamonds + 15).ToString(), ProgressPanelsV2.instance.MainHeaderIndicator.GetChild(2).GetChild(2).GetComponent<LocalizationUIElement>().text);
            // its close leads back to the map
            Click(profile.transform.Find("Close"));
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, ProgressPanelsV2.instance.currentMenuScreen);
            PlayerLoop.Run(5);
            Assert.Null(Open<ProfilePanel>(Gval.MENUPANEL.ProfilePanel));
            Assert.Empty(PlayerLoop.Exceptions);

            object[] saved = Select("SELECT value, claimed FROM Achievements WHERE userID = ? AND achievementID = ?", 1L, 1)[0];
            Assert.Equal((25.0, 2L), (Convert.ToDouble(saved[0]), Convert.ToInt64(saved[1])));
            Assert.Equal((diamonds + 15).ToString(), Select("SELECT value FROM KeyValueUser WHERE userID = ? AND key = ?", 1L, "diamonds")[0][0]);
        }

        static bool PageShown(CartoonPage cartoon, int page) { return cartoon.pages[page].GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled; }

        [Fact]
        public void TheCartoonTurnsItsPagesByItsNextButtonThenTheFoxGuidesANewPlayerThroughTheMenuTutorial()
        {
            Game.Load();
            Assert.True(PlayerLoop.RunUntil(() => MainMenu.instance != null && MainMenu.instance.cartoonInstance != null, 3000));
            CartoonPage cartoon = MainMenu.instance.cartoonInstance;
            PlayerLoop.Run(2);
            Assert.True(PageShown(cartoon, 0));
            Assert.False(PageShown(cartoon, 1));

            // the next button ends the page (its off animation), whose end shows the next page
            Click(cartoon.nextButton);
            Assert.True(cartoon.GetComponent<Animator>().GetBool("page1_off"));
            Assert.True(PlayerLoop.RunUntil(() => PageShown(cartoon, 1), 100));
            Assert.False(PageShown(cartoon, 0));
            Click(cartoon.nextButton);
            Assert.True(PlayerLoop.RunUntil(Game.MenuShown, 3000));
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.False(foxGuide.instance.cartoonNotWatched);

            // MainMenu's start after the cartoon brings the fox's welcome, kept until the fox is pressed
            LocalizationUIElement foxText = foxGuide.instance.GetComponentInChildren<LocalizationUIElement>(true);
            Animator fox = foxGuide.instance.GetComponentInChildren<Animator>(true);
            PlayerLoop.Run(210);   // longer than a hint shows by itself
            Assert.True(fox.gameObject.activeInHierarchy);
            Assert.Equal(Loc.getString(Loc.ID.fox_welcome_to_crashing_season), foxText.text);

            // pressed, it hides; its hide animation's end brings the next hint, which goes by itself
            Click(fox);
            Assert.True(PlayerLoop.RunUntil(() => foxText.text == Loc.getString(Loc.ID.fox_guide_select_level_explain), 40));
            Assert.True(fox.gameObject.activeInHierarchy);
            Assert.True(PlayerLoop.RunUntil(() => !fox.gameObject.activeInHierarchy, 300));
            Assert.True(foxGuide.instance.foxGuideActive);

            // the last hint comes with the first level up; then the tutorial is done
            EndRun(true);
            Assert.True(fox.gameObject.activeInHierarchy);
            Assert.Equal(Loc.getString(Loc.ID.fox_guide_levelup), foxText.text);
            Assert.True(PlayerLoop.RunUntil(() => !fox.gameObject.activeInHierarchy, 300));
            Assert.False(foxGuide.instance.foxGuideActive);
            Assert.Contains(TutorialEventAsset.TUTORIALID.TUTORIAL_MENU, DatabaseEscape.instance.listCompletedTutorials);
            Assert.Empty(PlayerLoop.Exceptions);

            object[] done = Select("SELECT userID, tutorialType FROM CompletedTutorials")[0];
            Assert.Equal((1L, 1L), (Convert.ToInt64(done[0]), Convert.ToInt64(done[1])));

            // the next start finds it done: the guide stays quiet
            Assert.True(Game.Start());
            Assert.False(foxGuide.instance.foxGuideActive);
        }
    }
}
