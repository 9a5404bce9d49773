using System.Collections.Generic;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    // A level's goal sets: a set passed by play gives the level its next one, from the goal-set templates.
    public class GoalSetTests : GameTest
    {
        static T Open<T>(Gval.MENUPANEL panel) where T : MenuPanelBase { return (T)MenuPanels.instance.getInstance(panel); }

        static string Text(Transform t) { return t.GetComponent<LocalizationUIElement>().text; }

        static void Click(Component c) { ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler); }

        static ResLoad.MapLevelChallengeSet Forest1 { get { return ChallengeUpdater.instance.returnChallengeSet(0, 0); } }

        static Gval.CHALLENGETYPE[] Goals(ResLoad.MapLevelChallengeSet set) { return System.Array.ConvertAll(set.challengeSet, g => g.challengeType); }

        // the character runs into hunters of the level until its HitEnemies goal is done (the physics'
        // contact, sent to both, the hunter put in front of the character)
        static void HitHunters()
        {
            ScoreCounter score = ScoreCounter.instance;
            for (int i = 0; i < 10 && !score.completedGoalsDuringGameplay.Contains(Gval.CHALLENGETYPE.HitEnemies); i++)
            {
                ObjectGlobalInfo hunter = null;
                Assert.True(PlayerLoop.RunUntil(() => (hunter = ResLoad.instance.activeEnemies.Find(e => e.GetComponent<Enemy>() != null)) != null, 300));
                hunter.transform.position = Gval.player.position + Gval.player.forward;
                Collider h = hunter.GetComponent<Collider>(), p = Gval.player.GetComponent<Collider>();
                Vector3 point = Gval.player.position + Gval.player.forward / 2f, v = Gval.player.forward * 8f;
                hunter.SendMessage("OnCollisionEnter", new Collision(p, v, new[] { new ContactPoint(point, Vector3.up, h, p) }));
                Gval.player.SendMessage("OnCollisionEnter", new Collision(h, -v, new[] { new ContactPoint(point, Vector3.up, p, h) }));
            }
            Assert.Contains(Gval.CHALLENGETYPE.HitEnemies, score.completedGoalsDuringGameplay);
        }

        // the run has ended by itself: the level up over the results, which tells of the level's next goals
        static LevelUpPanel LevelUp()
        {
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 1500));
            Assert.True(PlayerLoop.RunUntil(() => Open<LevelUpPanel>(Gval.MENUPANEL.LevelUpPanel) != null, 100));
            return Open<LevelUpPanel>(Gval.MENUPANEL.LevelUpPanel);
        }

        // the level up closed, its gift opened and emptied: the map
        static void BackToTheMap(LevelUpPanel levelUp)
        {
            Assert.True(PlayerLoop.RunUntil(() => levelUp.giftRect.gameObject.activeSelf, 200));
            Click(levelUp.transform.Find("Close").GetComponent<MouseDownMethodCall>());
            OpenGiftPanel gift = null;
            Assert.True(PlayerLoop.RunUntil(() => (gift = Open<OpenGiftPanel>(Gval.MENUPANEL.OpenGiftPanel)) != null && gift.receivedHolder.gameObject.activeSelf, 500));
            Click(gift.giftImage);
            Click(gift.giftImage);
            Assert.True(PlayerLoop.RunUntil(() => ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.LevelSelect, 300));
        }

        [Fact]
        public void ForestOnesFirstSetPassedByPlayGivesItsDefenceStageAndThatItsThirdSetKeptAfterARestart()
        {
            StartToMenu();
            Assert.Equal(1, Forest1.challengeId);

            // set 1, the level's own goals in the normal mode: 10 s, then three hunters hit; the run ends by itself
            Assert.True(Levels.Play(0, 0));
            Assert.Equal(GlobalController.GAMEMODE.GAMEMODE_NORMAL, GlobalController.currentGameMode);
            Assert.True(PlayerLoop.RunUntil(() => ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType == Gval.CHALLENGETYPE.HitEnemies, 1000));
            HitHunters();
            LevelUpPanel levelUp = LevelUp();
            Assert.Equal("2", levelUp.playerLevelText.text);
            Assert.Equal(Loc.getString(Loc.ID.ui_text_new), Text(levelUp.newText));
            Assert.Contains(levelUp.availableLayouter.GetComponentsInChildren<LocalizationUIElement>(true), t => t.text == Loc.getString(Loc.ID.ui_text_newgoals));
            // set 2, the defence stage (the level's setting 2): the level's own defence template
            Assert.Equal(2, Forest1.challengeId);
            Assert.Equal(new[] { Gval.CHALLENGETYPE.Defend_object }, Goals(Forest1));

            // back on the map, Forest 1 shows its star
            BackToTheMap(levelUp);
            ChallengeStarsOnMapHolder stars = mapPathController.instance.starIndications[0].GetChild(0).GetComponent<ChallengeStarsOnMapHolder>();
            Assert.True(PlayerLoop.RunUntil(() => stars.stars.Length > 0 && stars.stars[0].gameObject.activeSelf, 100));
            Assert.False(stars.stars[1].gameObject.activeSelf);

            // the next run plays the defence stage: the catapult is built, its rock hits the hunters' base, the run is won
            float baseHits = ScoreCounter.instance.getAchievement(Gval.CHALLENGETYPE.DestroyHunterBase).score;
            Assert.True(Levels.Play(0, 0));
            Assert.Equal(GlobalController.GAMEMODE.GAMEMODE_DEFENCE, GlobalController.currentGameMode);
            Assert.Equal(Gval.CHALLENGETYPE.Defend_object, ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType);
            levelUp = LevelUp();
            Assert.Equal(baseHits + 1, ScoreCounter.instance.getAchievement(Gval.CHALLENGETYPE.DestroyHunterBase).score);
            Assert.Equal("3", levelUp.playerLevelText.text);
            // set 3: the general third-set template
            Assert.Equal(3, Forest1.challengeId);
            Assert.Equal(new[] { Gval.CHALLENGETYPE.HitEnemies, Gval.CHALLENGETYPE.Timed }, Goals(Forest1));
            Assert.Empty(PlayerLoop.Exceptions);

            // kept after a restart
            Game.Quit();
            Assert.True(Game.Start());
            Assert.Equal(3, Forest1.challengeId);
            Assert.Equal(new[] { Gval.CHALLENGETYPE.HitEnemies, Gval.CHALLENGETYPE.Timed }, Goals(Forest1));
            Assert.Equal(new[] { 6f, 30f }, System.Array.ConvertAll(Forest1.challengeSet, g => g.completionMax));
        }
        [Fact]
        public void ALevelPastItsSixthSetHasTheInfiniteGoalsAndShowsAllGoalsDone()
        {
            StartToMenu();
            // Forest 1 at its sixth set, a challenge stage (the level's setting 6: a single run)
            ThemeInfo.Challenge hit = new ThemeInfo.Challenge { challengeType = Gval.CHALLENGETYPE.HitEnemies, completionMax = 1, stringId = Loc.ID.goal_hitEnemies };
            DatabaseEscape.instance.executeAsync(DatabaseEscape.instance.updateChallengeSet(Settings.instance.currentUserID, new ResLoad.MapLevelChallengeSet(1, 1, 6, new[] { hit }), true));
            Assert.True(Levels.Play(0, 0));
            Assert.Equal(GlobalController.GAMEMODE.GAMEMODE_CHALLENGE_SINGLERUN, GlobalController.currentGameMode);
            HitHunters();

            // passed, it gets its seventh set, the general infinite template: the level up tells that all its goals are done
            LevelUpPanel levelUp = LevelUp();
            Assert.Equal(Loc.getString(Loc.ID.ui_text_all) + " " + Loc.getString(Loc.ID.ui_challenges) + " " + Loc.getString(Loc.ID.ui_text_completed), Text(levelUp.newText));
            Assert.Equal(7, Forest1.challengeId);
            Assert.Equal(new[] { Gval.CHALLENGETYPE.Timed, Gval.CHALLENGETYPE.HitEnemies }, Goals(Forest1));

            // on the map its node shows six stars, and its goal view that all are done, with no skip
            BackToTheMap(levelUp);
            ChallengeStarsOnMapHolder stars = mapPathController.instance.starIndications[0].GetChild(0).GetComponent<ChallengeStarsOnMapHolder>();
            Assert.True(PlayerLoop.RunUntil(() => stars.goldenCompletionObj != null, 200));
            Assert.True(Levels.Select(0, 0));
            InfoView goals = ProgressPanelsV2.instance.infoView;
            Assert.False(goals.skipButton.gameObject.activeSelf);
            Assert.False(goals.challengeInfoButton.gameObject.activeSelf);
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }
}
