/*
 * Drives a full game through the menu and two runs to check the challenge flow from start to
 * finish. A run that meets one challenge opens the completion panel over the game over screen,
 * adds 50 koins once and writes one CompletedChallenges row. After Game.Quit and a new start, that
 * row and the koins are still there, so the same run completes nothing new. GameTest supplies
 * StartToMenu, PlayAndFall and Rows, and PlayerLoop steps frames and collects exceptions.
 */
using System;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    // A character's challenges: scored in a run, shown and paid after it, kept.
    public class ChallengeTests : GameTest
    {
        /// <summary>
        /// Returns the live panel of the given kind; the test reads null as that panel not being
        /// open.
        /// </summary>
        static MenuPanelBase Panel(Gval.MENUPANEL panel) { return MenuPanels.instance.getInstance(panel); }

        [Fact]
        public void AChallengeCompletedInARunIsShownAfterTheGameOverPaidOnceAndKeptAfterARestart()
        {
            StartToMenu();
            PlayAndFall(16f);   // the bear's challenge 1 on Forest 1: 15 s of the clock; its challenge 2, 5 hits, stays open
            Assert.True(PlayerLoop.RunUntil(() => Panel(Gval.MENUPANEL.GameOverPanel) != null, 300));
            // A few more frames let the completion panel open; both panels are then checked as
            // open together.
            PlayerLoop.Run(5);
            ChallengeDonePanel done = (ChallengeDonePanel)Panel(Gval.MENUPANEL.ChallengeCompleted);
            Assert.NotNull(done);
            Assert.NotNull(Panel(Gval.MENUPANEL.GameOverPanel));
            long koins = ScoreCounter.instance.playerCoins;
            // One child per challenge of the level, named by its ID; each child's first child is
            // active only for a challenge that was met.
            Assert.True(PlayerLoop.RunUntil(() => done.challengeLayouter.childCount == 2, 300));
            Assert.True(PlayerLoop.RunUntil(() => ScoreCounter.instance.playerCoins == koins + 50, 300));
            Assert.True(done.challengeLayouter.Find("1").GetChild(0).gameObject.activeSelf);
            Assert.False(done.challengeLayouter.Find("2").GetChild(0).gameObject.activeSelf);
            ExecuteEvents.Execute(done.transform.Find("Accept").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // Accept destroys the panel, and Unity's overloaded equality makes the destroyed
            // reference compare equal to null.
            Assert.True(PlayerLoop.RunUntil(() => done == null, 500));
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            Assert.Equal(new object[] { 1L, 1L, 80L, 1L }, Rows("SELECT themeID, levelID, characterID, challengeID FROM CompletedChallenges")[0]);

            // after a restart the koins and the completion are kept: the same run completes nothing new
            StartToMenu();
            Assert.Equal(koins + 50, ScoreCounter.instance.playerCoins);
            PlayAndFall(16f);
            Assert.True(PlayerLoop.RunUntil(() => Panel(Gval.MENUPANEL.GameOverPanel) != null, 300));
            PlayerLoop.Run(5);
            Assert.Null(Panel(Gval.MENUPANEL.ChallengeCompleted));
            Assert.Empty(ProgressPanelsV2.instance.latestCompletedChallenges);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            // Still one row: completing the same challenge again adds no duplicate.
            Assert.Single(Rows("SELECT challengeID FROM CompletedChallenges"));
        }
    }
}
