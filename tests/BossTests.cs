using System;
using System.Collections.Generic;
using Start;
using CS.Boss;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    // Boss fights, each from the level's start to the boss's defeat.
    public class BossTests : GameTest
    {
        readonly ITestOutputHelper output;
        public BossTests(ITestOutputHelper o) { output = o; }

        void Dump()
        {
            HashSet<string> seen = new HashSet<string>();
            foreach (Exception e in PlayerLoop.Exceptions)
            {
                string[] lines = e.ToString().Split('\n');
                if (seen.Add(lines[0] + (lines.Length > 1 ? lines[1] : ""))) output.WriteLine(string.Join("\n", lines, 0, Math.Min(8, lines.Length)));
            }
        }

        // Plays the boss level of that scene from the map (opened, with its theme's character, as the
        // player would have it): the start-up cinematic holds the fight, then the fox guide's attack
        // starts it.
        static void PlayBossLevel(string scene)
        {
            ThemeInfo[] themes = ResLoad.instance.themeInfos;
            int t = Array.FindIndex(themes, th => Array.Exists(th.levels, l => l.sceneName == scene));
            int level = Array.FindIndex(themes[t].levels, l => l.sceneName == scene);
            GloFu.unlockLevelDataSave(t, level);
            GloFu.unlockCharacterDataSave(themes[t].characters[0].myType, ProgressPanelsV2.instance.transform);
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_select_level, t + "," + level);
            Assert.True(PlayerLoop.RunUntil(() => ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.CharacterSelect, 100));
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_start);
            Assert.True(PlayerLoop.RunUntil(() => Gval.levelController != null && !GloFu.isMenuScene && Gval.levelController.bossFightOnHold, 500));
            Assert.Equal(GlobalController.GAMEMODE.GAMEMODE_BOSS_FIGHT, GlobalController.currentGameMode);
            Assert.True(PlayerLoop.RunUntil(() => !Gval.levelController.bossFightOnHold, 300));
            Assert.InRange(ScoreCounter.instance.clockedTime, 0f, 0.021f);   // the clock waited for the fight
            Assert.True(Levels.RunUntilRunning());
            Assert.False(Gval.levelController.extraTransforms[2].GetComponent<bossIndicator>().finger.gameObject.activeSelf);
            Assert.True(Gval.mainCamScript.icons.bossIcons.gameObject.activeSelf);
        }

        static void Click(Transform button) { button.GetComponent<MouseDownMethodCall>().OnPointerClick(null); }

        // Lets a body fly as the physics would (its velocity, gravity) while the frames run, until the
        // condition holds.
        static bool Fly(Rigidbody body, Func<bool> until, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (until()) return true;
                if (body.useGravity) body.velocity += Physics.gravity * Time.fixedDeltaTime;
                body.position += body.velocity * Time.fixedDeltaTime;
                PlayerLoop.Run(1);
            }
            return until();
        }

        // Moves a body where the physics would have carried it.
        static void Carry(Component body, Vector3 to) { body.transform.position = to; PlayerLoop.Run(1); }

        // What the physics reports to the object hit: the other collider, how fast they met, one contact.
        static void Hit(Component target, Component other, Vector3 relativeVelocity, Collider part = null)
        {
            Collider otherCol = other.GetComponent<Collider>(), targetCol = part != null ? part : target.GetComponent<Collider>();
            target.SendMessage("OnCollisionEnter", new Collision(otherCol, relativeVelocity,
                new[] { new ContactPoint(other.transform.position, Vector3.up, targetCol, otherCol) }), SendMessageOptions.DontRequireReceiver);
        }

        [Fact]
        public void TheExcavatorGoesDownToTheBeaversCatapultAmmoAndAChargingBearAfterItsTurkeysAreKnockedOff()
        {
            StartToMenu();
            try
            {
            PlayBossLevel(Levels.ExcavatorScene);
            Excavator_Boss excavator = Gval.levelController.theBoss.GetComponent<Excavator_Boss>();
            ObjectGlobalInfo exInfo = excavator.GetComponent<ObjectGlobalInfo>();
            Assert.Equal(140f, exInfo.Health);

            // it goes for the player; a turkey hangs from one of its spawn spots and shoots
            Assert.True(PlayerLoop.RunUntil(() => excavator.myBehaviour == Excavator_Boss.EXCAVATORBOSSBEHAVIOURS.ATTACK, 100));
            turkeyShooter turkey = UnityEngine.Object.FindObjectOfType<turkeyShooter>();
            Assert.True(turkey.hanging);
            Assert.Equal(excavator.transform, turkey.GetComponent<HingeJoint>().connectedBody.transform.parent);
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ProjectileController>().Length > 0, 100));
            // the bear runs into it: knocked out
            Hit(turkey, Gval.player, Vector3.forward * 8f);
            PlayerLoop.Run(1);
            Assert.True(turkey == null);   // its ragdoll flies off
            Assert.Equal(1, ScoreCounter.instance.enemyKOs);

            // the beaver goes to the shore, jumps into the water, comes back with catapult ammo, goes
            // to a firing spot and turns to the excavator: the ammo flies at it
            Helper_beaver beaver = UnityEngine.Object.FindObjectOfType<Helper_beaver>();
            Assert.True(PlayerLoop.RunUntil(() => beaver.myCurrentBehaviour == Helper_beaver.BEAVERBEHAVIOURS.GETAMMO, 200));
            Carry(beaver, beaver.ammoLoadPoints[0].position);
            Assert.True(PlayerLoop.RunUntil(() => beaver.myJumpStatus == Helper_beaver.JUMPINGSTATUS.JUMPINGONWATER, 100));
            Assert.True(beaver.GetComponent<Animator>().GetBool("jw"));
            beaver.SendMessage("beaverJumpEvent");
            PlayerLoop.Run(1);
            Assert.True(beaver.myRigidbody.velocity.y > 0f);
            Carry(beaver, beaver.ammoLoadPoints[1].position);
            beaver.SendMessage("OnTriggerEnter", GameObject.Find("Pond").GetComponent<Collider>());
            Assert.Equal(Helper_beaver.JUMPINGSTATUS.INWATER, beaver.myJumpStatus);
            Assert.True(PlayerLoop.RunUntil(() => beaver.myJumpStatus == Helper_beaver.JUMPINGSTATUS.JUMPINGONLAND, 400));
            catapult ammo = beaver.catapultAmmo.GetComponent<catapult>();
            Carry(beaver, beaver.ammoLoadPoints[0].position);
            beaver.SendMessage("OnTriggerEnter", GameObject.Find("Terrain").GetComponent<Collider>());
            Assert.True(PlayerLoop.RunUntil(() => beaver.myCurrentBehaviour == Helper_beaver.BEAVERBEHAVIOURS.MOVINGTOATTACKPOSITION, 100));
            Carry(beaver, beaver.currentFiringPosition);
            Assert.True(PlayerLoop.RunUntil(() => beaver.myCurrentBehaviour == Helper_beaver.BEAVERBEHAVIOURS.READYTOFIRE, 300));
            Rigidbody flying = ammo.GetComponent<Rigidbody>();
            Assert.Null(ammo.transform.parent);
            Assert.True(Vector3.Dot(flying.velocity, excavator.transform.position - ammo.transform.position) > 0f);
            Carry(ammo, excavator.transform.position);
            Hit(excavator, ammo, flying.velocity);
            Assert.Equal(120f, exInfo.Health);
            PlayerLoop.Run(1);
            Assert.True(ammo == null);

            // the bear's charge is ready: its button makes it invulnerable, and it rams the excavator,
            // which goes down at 100
            Assert.True(PlayerLoop.RunUntil(() => GlobalController.currentCharacterBoost.cameraValueInc >= 1f, 1000));
            Click(Gval.mainCamScript.icons.boostFrame.Find("BoostButton"));
            Assert.True(Gval.playerController.invulnerable);
            Hit(excavator, Gval.player, Vector3.forward * 8f);
            Assert.True(excavator.killed);
            Assert.Equal(Excavator_Boss.EXCAVATORBOSSBEHAVIOURS.FALLBACK, excavator.myBehaviour);
            Assert.True(excavator.explosion.gameObject.activeSelf);
            Assert.True(GloFu.stopActions);
            Assert.True(ScoreCounter.instance.bossDefeated);
            Assert.True(ScoreCounter.instance.isAchievementCompleted(Gval.CHALLENGETYPE.DefeatForestBoss) || ScoreCounter.instance.achievements[(int)Gval.CHALLENGETYPE.DefeatForestBoss].score == 1f);
            // the turkeys left are knocked off, the boss's koins are thrown out, and the run ends
            PlayerLoop.Run(2);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<turkeyShooter>());
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 600));
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            output.WriteLine("t " + Time.time);
            }
            finally { Dump(); }
        }

        [Fact]
        public void MadamSweepsFromHerAltarChasesIsHitSpinsTiresAndGoesDown()
        {
            StartToMenu();
            try
            {
            PlayBossLevel(Levels.MadamScene);
            MadamMainControl madam = Gval.levelController.theBoss.GetComponent<MadamMainControl>();
            GatlingGun gatling = madam.gatlingGun.GetComponent<GatlingGun>();
            output.WriteLine("b " + madam.currentBehaviour + " t " + Time.time + " pos " + madam.transform.position);
            // she jumped for her altar during the cinematic; she lands on it and fires the gatling gun
            Assert.True(Fly(madam._rigidbody, () => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN, 500));
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ProjectileController>().Length > 5, 100));
            // out of ammo, she jumps down towards the player and chases them
            Assert.True(PlayerLoop.RunUntil(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM, 700));
            PlayerLoop.Run(20);
            Assert.True(Fly(madam._rigidbody, () => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.CHASE, 500));
            output.WriteLine("b " + madam.currentBehaviour + " t " + Time.time + " pos " + madam.transform.position);
            ObjectGlobalInfo info = madam.objGloInf;
            Assert.True(PlayerLoop.RunUntil(() => madam._aiMover.hasDirectTarget, 50));   // she goes for the player
            // the bison runs into her: she takes the hit (-10), gets up and jumps for her altar again
            Hit(madam, Gval.player, Vector3.forward * 8f);
            Assert.Equal(MadamMainControl.MADAMBEHAVIOURTYPE.TAKE_DMG, madam.currentBehaviour);
            Assert.Equal(10f, info.Health);
            Assert.True(PlayerLoop.RunUntil(() => madam.GetComponent<Animator>().GetBool("getup"), 100));
            madam.SendMessage("standingAgain");   // the get-up animation's event
            Assert.Equal(MadamMainControl.MADAMBEHAVIOURTYPE.JUMPONPLATFORM, madam.currentBehaviour);
            PlayerLoop.Run(20);
            Assert.True(Fly(madam._rigidbody, () => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN, 500));
            Assert.True(PlayerLoop.RunUntil(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM, 700));
            PlayerLoop.Run(20);
            // down at half her health she spins at the player: running into her hurts the bison
            Assert.True(Fly(madam._rigidbody, () => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.SPIN, 500));
            output.WriteLine("b " + madam.currentBehaviour + " t " + Time.time + " pos " + madam.transform.position);
            float hp = Gval.playerController.myGlobInfo.Health;
            Hit(madam, Gval.player, Vector3.forward * 8f);
            Assert.Equal(10f, info.Health);
            Assert.True(Gval.playerController.myGlobInfo.Health < hp);
            // until she tires: then the hit puts her down
            Assert.True(PlayerLoop.RunUntil(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.FATIGUE, 700));
            output.WriteLine("b " + madam.currentBehaviour + " t " + Time.time + " pos " + madam.transform.position);
            Hit(madam, Gval.player, Vector3.forward * 8f);
            Assert.Equal(0f, info.Health);
            Assert.NotEqual(madam.transform, Gval.levelController.theBoss);   // her ragdoll
            Assert.True(ScoreCounter.instance.bossDefeated);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 600));
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            }
            finally { Dump(); }
        }
    
        [Fact]
        public void TheLumberjackIsSetDownByHisCarriersSawsAtThePlayerAndGoesDownWhenHeRests()
        {
            StartToMenu();
            try
            {
            PlayBossLevel(Levels.LumberjackScene);
            Lumberjack lumberjack = Gval.levelController.theBoss.GetComponent<Lumberjack>();
            Lumber_George_carrier[] carriers = UnityEngine.Object.FindObjectsOfType<Lumber_George_carrier>();
            Assert.Equal(2, carriers.Length);
            Transform hat = lumberjack.ragdollItems[0];
            Assert.False(lumberjack.chainsaw.gameObject.activeSelf);   // carried in, not fighting yet
            // the bear knocks both carriers out: he is set down and starts, at half his health
            Hit(carriers[0], Gval.player, Vector3.forward * 8f);
            PlayerLoop.Run(1);
            Assert.False(lumberjack.chainsaw.gameObject.activeSelf);
            Hit(carriers[1], Gval.player, Vector3.forward * 8f);
            PlayerLoop.Run(1);
            Assert.True(lumberjack.chainsaw.gameObject.activeSelf);
            Assert.Null(lumberjack.transform.parent);
            Assert.Equal(20f, lumberjack.objGloInf.Health);
            Assert.True(PlayerLoop.RunUntil(() => lumberjack.myBehaviour == Lumberjack.LUMBERJACKBOSSBEHAVIOURS.ATTACK, 100));
            // his chainsaw hurts the bear, which cannot hurt him while he is fresh
            float hp = Gval.playerController.myGlobInfo.Health;
            Hit(lumberjack, Gval.player, Vector3.forward * 8f, lumberjack.chainsaw.GetComponent<Collider>());
            Assert.True(Gval.playerController.myGlobInfo.Health < hp);
            Hit(lumberjack, Gval.player, Vector3.forward * 8f);
            Assert.Equal(20f, lumberjack.objGloInf.Health);
            // close in front of him he charges, then he has to rest: a hit now puts him down
            Gval.player.position = lumberjack.transform.position + lumberjack.transform.forward * 8f;
            Assert.True(PlayerLoop.RunUntil(() => lumberjack.myBehaviour == Lumberjack.LUMBERJACKBOSSBEHAVIOURS.REST, 1000));
            output.WriteLine("t " + Time.time);
            Hit(lumberjack, Gval.player, Vector3.forward * 8f);
            Assert.Equal(0f, lumberjack.objGloInf.Health);
            Assert.NotEqual(lumberjack.transform, Gval.levelController.theBoss);   // his ragdoll
            Assert.Null(hat.parent);   // his hat flies off
            Assert.True(ScoreCounter.instance.bossDefeated);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 600));
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            }
            finally { Dump(); }
        }
    }
}
