using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The jobs that a prefab's clip event or a scene's button click starts.
    public class HostEventsTests : GameTest
    {
        static void Click(Transform button) { button.GetComponent<MouseDownMethodCall>().OnPointerClick(null); }

        [Fact]
        public void TheBisonsFearRoarsOnceItsMeterIsFullAndTheHuntersNearByFlee()
        {
            StartToMenu();
            Assert.True(Levels.Play(1, 0));   // WildWest_1 with the bison
            BoostInfoAsset.Boost fear = GlobalController.currentCharacterBoost;
            Assert.Equal(Gval.GLOBALTYPE.Boost_fear, fear.myGlobalType);
            Enemy hunter = null;
            Assert.True(PlayerLoop.RunUntil(() => fear.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.READY, 700));
            Assert.True(PlayerLoop.RunUntil(() => (hunter = Object.FindObjectOfType<Enemy>()) != null, 300));

            // the boost button: its clip's roar marks the ground under the bison and sends the hunters fleeing
            Click(Gval.mainCamScript.icons.boostFrame.Find("BoostButton"));
            Assert.Equal(Gval.GLOBALTYPE.Boost_fear, Gval.playerController.activeBoost);
            Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("FearEffect(Clone)") != null, 50));
            Assert.True(ScoreCounter.instance.boostEnemiesAffected > 0);
            Assert.Equal(Gval.GLOBALTYPE.Boost_fear, ((ObjectGlobalInfo.IBoostEffectEnemy)hunter).getActiveBoostEffect());
            Assert.True(PlayerLoop.RunUntil(() => fear.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY, 300));
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }
}
