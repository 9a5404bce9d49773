/*
 * Plays two game runs from the main menu. In the first, the bison level's fear boost is fired once
 * its meter is ready, and its effect on the hunters is checked. In the second, the loadout's
 * recharge button is pressed with and without a chosen helper and with and without enough koins.
 * Both end with no exception logged by the frame loop, and the second also reads the saved uses
 * back from the database after quitting.
 */
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The jobs that a prefab's clip event or a scene's button click starts.
    public class HostEventsTests : GameTest
    {
        /// <summary>
        /// Calls the handler directly with null event data rather than going through the event
        /// system.
        /// </summary>
        static void Click(Transform button) { button.GetComponent<MouseDownMethodCall>().OnPointerClick(null); }

        [Fact]
        public void TheBisonsFearRoarsOnceItsMeterIsFullAndTheHuntersNearByFlee()
        {
            StartToMenu();
            Assert.True(Levels.Play(1, 0));   // WildWest_1 with the bison
            BoostInfoAsset.Boost fear = GlobalController.currentCharacterBoost;
            Assert.Equal(Gval.GLOBALTYPE.Boost_fear, fear.myGlobalType);
            Enemy hunter = null;
            // The boost button does nothing until the meter is READY, so the test waits for that
            // first.
            Assert.True(PlayerLoop.RunUntil(() => fear.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.READY, 700));
            Assert.True(PlayerLoop.RunUntil(() => (hunter = UnityEngine.Object.FindObjectOfType<Enemy>()) != null, 300));

            // the boost button: its clip's roar marks the ground under the bison and sends the hunters fleeing
            Click(Gval.mainCamScript.icons.boostFrame.Find("BoostButton"));
            Assert.Equal(Gval.GLOBALTYPE.Boost_fear, Gval.playerController.activeBoost);
            Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("FearEffect(Clone)") != null, 50));
            Assert.True(ScoreCounter.instance.boostEnemiesAffected > 0);
            Assert.Equal(Gval.GLOBALTYPE.Boost_fear, ((ObjectGlobalInfo.IBoostEffectEnemy)hunter).getActiveBoostEffect());
            // The boost's end shows as its state going back to NOT_READY.
            Assert.True(PlayerLoop.RunUntil(() => fear.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY, 300));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void TheLoadoutsRechargeButtonBuysFiveUsesOfTheHelperForItsKoinsOnlyWhenTheyAreThere()
        {
            StartToMenu();
            ScoreCounter.instance.playerCoins = 15;
            BoostInfoAsset.Boost magnet = ResLoad.instance.returnHelperAsset(Gval.GLOBALTYPE.Boost_general_koinMagnet);
            ResLoad.instance.unlock_helper(magnet);
            Assert.True(Levels.Select(0, 0));
            Transform recharge = ProgressPanelsV2.instance.SelectObjectsPanel.transform.Find("RechargeButton");
            Levels.Click(recharge);   // no helper chosen: nothing to recharge
            Assert.Equal((15L, 5), (ScoreCounter.instance.playerCoins, magnet.usesLeft));
            Levels.ChooseHelper(magnet.myGlobalType);
            Levels.Click(recharge);
            // 15 − 10 koins leave 5, and 5 + 5 uses make 10.
            Assert.Equal((5L, 10), (ScoreCounter.instance.playerCoins, magnet.usesLeft));
            Assert.Equal("10", ProgressPanelsV2.instance.SelectObjectsPanel.helperSelect.Find("Count").GetChild(0).GetComponent<LocalizationUIElement>().text);
            Levels.Click(recharge);   // 5 koins are not its price of 10
            Assert.Equal((5L, 10), (ScoreCounter.instance.playerCoins, magnet.usesLeft));
            // Quitting first lets Rows open the database file as another program would.
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            // Equal compares boxed objects here, so the row's value must be a long to match, hence
            // 10L.
            Assert.Equal(10L, Rows("SELECT uses FROM BoostUsesLeft WHERE boostID = ?", (int)magnet.myGlobalType)[0][0]);
        }
    }
}
