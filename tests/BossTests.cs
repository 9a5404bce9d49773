using System;
using System.Collections.Generic;
using System.IO;
using Start;
using CS.Boss;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Boss fights, each from the level's start to the boss's defeat.
    public class BossTests : GameTest
    {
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

        // Lets a body fly while the frames run, until the condition holds: the physics step moves it by
        // its velocity, the test adds the gravity that the stand-in leaves out.
        static bool Fly(Rigidbody body, Func<bool> until, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (until()) return true;
                if (body.useGravity) body.velocity += Physics.gravity * Time.fixedDeltaTime;
                PlayerLoop.Run(1);
            }
            return until();
        }

        // The arena's walls turn the player back (the stand-in has no collision response): run 60 from the
        // level's start, it is set back there while the frames run until the condition holds.
        static Func<bool> Fenced(Func<bool> until)
        {
            return () =>
            {
                if (Vector3.Distance(Gval.player.position, Gval.levelController.transform.position) > 60f) Gval.player.position = Gval.levelController.transform.position;
                return until();
            };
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
            PlayerLoop.Run(2);   // the push comes in an Update and acts at the next physics step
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
            Gval.player.position = excavator.transform.position + excavator.transform.forward * 3f;   // where it meets it
            Hit(excavator, Gval.player, Vector3.forward * 8f);
            Assert.True(excavator.killed);
            Assert.Equal(Excavator_Boss.EXCAVATORBOSSBEHAVIOURS.FALLBACK, excavator.myBehaviour);
            Assert.True(excavator.explosion.gameObject.activeSelf);
            Assert.True(GloFu.stopActions);
            Assert.True(ScoreCounter.instance.bossDefeated);
            Assert.Equal(1f, ScoreCounter.instance.achievements[(int)Gval.CHALLENGETYPE.DefeatForestBoss].score);
            // the turkeys left are knocked off, the boss's koins are thrown out, and the run ends
            PlayerLoop.Run(2);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<turkeyShooter>());
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 600));
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            // the results' goal view tells the boss is defeated
            GameOverPanel results = null;
            Assert.True(PlayerLoop.RunUntil(() => (results = (GameOverPanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.GameOverPanel)) != null && results.infoView.progressLayout.gameObject.activeSelf, 100));
            Assert.Equal(Loc.getString(Loc.ID.ui_text_boss_defeated), results.infoView.progressLayout.GetChild(1).GetComponent<LocalizationUIElement>().text);
            long koins = ScoreCounter.instance.playerCoins;
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);

            // kept: the boss achievement, the level's goal (took part in the boss kill) and the koins of
            // the run with the boss bonus
            Assert.Equal(1.0, Convert.ToDouble(Rows("SELECT value FROM Achievements WHERE achievementID = ?", (int)Gval.CHALLENGETYPE.DefeatForestBoss)[0][0]));
            Assert.Equal(1.0, Convert.ToDouble(Rows("SELECT value FROM LevelAchievements WHERE achievementID = 12")[0][0]));
            Assert.InRange(koins, 200L, 320L);
            Assert.Equal(koins.ToString(), Rows("SELECT value FROM KeyValueUser WHERE key = ?", "koins")[0][0]);
        }

        [Fact]
        public void MadamSweepsFromHerAltarChasesIsHitSpinsTiresAndGoesDown()
        {
            StartToMenu();
            PlayBossLevel(Levels.MadamScene);
            MadamMainControl madam = Gval.levelController.theBoss.GetComponent<MadamMainControl>();
            GatlingGun gatling = madam.gatlingGun.GetComponent<GatlingGun>();
            // she jumped for her altar during the cinematic; she lands on it and fires the gatling gun
            Assert.True(Fly(madam._rigidbody, Fenced(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN), 500));
            Assert.Equal(GatlingGun.FIRINGMODE.SPINNINGHELL, gatling.myFiringMode);   // above half her health
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ProjectileController>().Length > 5, 100));
            // out of ammo, she jumps down towards the player and chases them
            Assert.True(PlayerLoop.RunUntil(Fenced(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM), 700));
            PlayerLoop.Run(20);
            Assert.True(Fly(madam._rigidbody, Fenced(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.CHASE), 500));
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
            Assert.True(Fly(madam._rigidbody, Fenced(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.FIRE_GATLING_GUN), 500));
            Assert.True(PlayerLoop.RunUntil(Fenced(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.JUMPOFFPLATFORM), 1500));
            PlayerLoop.Run(20);
            // down at half her health she spins at the player: running into her hurts the bison
            Assert.True(Fly(madam._rigidbody, Fenced(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.SPIN), 500));
            float hp = Gval.playerController.myGlobInfo.Health;
            Hit(madam, Gval.player, Vector3.forward * 8f);
            Assert.Equal(10f, info.Health);
            Assert.True(Gval.playerController.myGlobInfo.Health < hp);
            // until she tires: then the hit puts her down
            Assert.True(PlayerLoop.RunUntil(Fenced(() => madam.currentBehaviour == MadamMainControl.MADAMBEHAVIOURTYPE.FATIGUE), 700));
            Hit(madam, Gval.player, Vector3.forward * 8f);
            Assert.Equal(0f, info.Health);
            Assert.NotEqual(madam.transform, Gval.levelController.theBoss);   // her ragdoll
            Assert.True(ScoreCounter.instance.bossDefeated);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 600));
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void TheLumberjackIsSetDownByHisCarriersSawsAtThePlayerAndGoesDownWhenHeRests()
        {
            StartToMenu();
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
            // the saw cuts the bear down: the fight's control keeps its ragdoll and the run stops at
            // the continue offer, as in the other boss fights; paid for, the bear fights on
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                Hit(lumberjack, Gval.player, Vector3.forward * 8f, lumberjack.chainsaw.GetComponent<Collider>());
                return Gval.playerController.killed;
            }, 30));
            Assert.True(PlayerLoop.RunUntil(() => Gval.levelController.extraTransforms[1].GetComponent<excavatorMainControl>().ragdollReady, 10));
            MainCameraIcons hud = Gval.mainCamScript.icons;
            Assert.True(PlayerLoop.RunUntil(() => hud.continueButton.gameObject.activeInHierarchy && hud.giveupButton.gameObject.activeInHierarchy, 100));
            ScoreCounter.instance.playerDiamonds = 10;
            Click(hud.continueButton);
            Assert.True(PlayerLoop.RunUntil(() => !Gval.playerController.killed, 100));
            // kept close in front of him (as the player steers to stay), he charges, then he has to rest: a hit now puts him down
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                Gval.player.position = lumberjack.transform.position + lumberjack.transform.forward * 8f;
                return lumberjack.myBehaviour == Lumberjack.LUMBERJACKBOSSBEHAVIOURS.REST;
            }, 1000));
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

        // A rock the catapult threw onto the ice, kicked by the player into the submarine.
        static void Kick(SubmarineBoss sub)
        {
            ArcticBossExplodeFromCollision rock = null;
            Assert.True(PlayerLoop.RunUntil(() => (rock = UnityEngine.Object.FindObjectOfType<ArcticBossExplodeFromCollision>()) != null, 200));
            Carry(rock, sub.transform.position);
            Hit(sub, rock, Vector3.forward * 10f);
            PlayerLoop.Run(1);
            Assert.True(rock == null);   // it blows up on the hull
        }

        [Fact]
        public void TheSubmarineFightsItsThreeStagesAndSinksLeavingTheGentleman()
        {
            StartToMenu();
            PlayBossLevel(Levels.SubmarineScene);
            LevelController lc = Gval.levelController;
            SubmarineBoss sub = lc.theBoss.GetComponent<SubmarineBoss>();
            ObjectGlobalInfo info = sub.GetComponent<ObjectGlobalInfo>();
            GateArcticBoss gate = lc.extraTransforms[0].GetComponent<GateArcticBoss>();
            StageHandler_ArcticBoss_StageTwo two = lc.GetComponent<StageHandler_ArcticBoss_StageTwo>();
            // stage one: the gate is open, the minigun fires from the hatch, the catapult throws rocks
            Assert.Equal(GateBase.GATEPOSITION.OPEN, gate.gatePosition);
            Assert.True(PlayerLoop.RunUntil(() => sub.minigunInPos && UnityEngine.Object.FindObjectsOfType<ProjectileController>().Length > 3, 200));
            Kick(sub);
            Assert.Equal(250f, info.Health);
            Kick(sub);
            // at 200 stage two: the first ice gate blows, the gate closes, the minigun goes down
            Assert.Equal(200f, info.Health);
            Assert.Null(lc.GetComponent<StageHandler_ArcticBoss_StageOne>());
            Assert.True(GameObject.Find("IceGate1").GetComponent<ExplodingGate>().setToExplode);
            Assert.Equal(GateBase.GATEPOSITION.CLOSED, gate.gatePosition);
            // it sails its route while its big gun fires a volley; until it is there, rocks do nothing
            Assert.True(PlayerLoop.RunUntil(() => sub.isFiring && !sub.minigunInPos, 300));
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BigGunCannonBall>().Length == 8, 300));
            Kick(sub);
            Assert.Equal(200f, info.Health);
            Assert.True(PlayerLoop.RunUntil(() => two.bossReachedStageDestination, 800));
            Assert.True(PlayerLoop.RunUntil(() => sub.isFiringBroadSide, 100));
            // the player crosses onto the far floes: they break away
            GameObject.Find("FloatsTrigger").SendMessage("OnTriggerEnter", Gval.player.GetComponent<Collider>());
            Assert.True(GameObject.Find("IceFloatsA").GetComponent<Rigidbody>().useGravity);
            Kick(sub);
            Assert.Equal(150f, info.Health);
            Kick(sub);
            // at 100 stage three: the second gate blows, a last volley, and it sinks: the gentleman is the boss
            Assert.Null(lc.GetComponent<StageHandler_ArcticBoss_StageTwo>());
            Assert.True(GameObject.Find("IceGate2").GetComponent<ExplodingGate>().setToExplode);
            // beaten, its bar stays where it was: a rock on the sinking hull no longer moves it
            Assert.True(sub.killed);
            Material bar = Gval.mainCamScript.icons.hpBarBoss.material;
            float fill = bar.GetFloat("_fillAmount");
            Kick(sub);
            Assert.Equal(fill, bar.GetFloat("_fillAmount"));
            Assert.True(PlayerLoop.RunUntil(() => sub == null, 500));
            Assert.Equal("Gentleman", lc.theBoss.name);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void TheGentlemanComesOnAfterTheWavesThatFollowAContinueAndIsRunDown()
        {
            StartToMenu();
            PlayBossLevel(Levels.SubmarineScene);
            LevelController lc = Gval.levelController;
            MainCameraIcons hud = Gval.mainCamScript.icons;
            SubmarineBoss sub = lc.theBoss.GetComponent<SubmarineBoss>();
            GentlemanBoss gentleman = GameObject.Find("Gentleman").GetComponent<GentlemanBoss>();
            // the rocks have taken the sub through its first two stages (each hit goes through
            // UpdateHealth): at 100 the last stage starts and the sub goes down, leaving the gentleman
            sub.UpdateHealth(-100f);
            PlayerLoop.Run(1);
            sub.UpdateHealth(-100f);
            Assert.True(PlayerLoop.RunUntil(() => lc.theBoss == gentleman.transform, 500));
            Assert.False(gentleman.enabled);

            // the walrus slides into the sea; the player pays to continue, and the waves come
            Gval.player.position = new Vector3(400f, 0f, 400f);
            Assert.True(PlayerLoop.RunUntil(() => hud.continueButton.gameObject.activeInHierarchy, 100));
            ScoreCounter.instance.playerDiamonds = 10;
            Click(hud.continueButton);
            Assert.True(PlayerLoop.RunUntil(() => lc.GetComponent<RandomWavesSpawner>().enabled, 100));
            Assert.False(Gval.playerController.killed);
            Assert.True(GameObject.Find("IceFloatsC").GetComponent<Rigidbody>().useGravity);
            // the walrus knocks out the hunters as they come; after 15 the gentleman falls onto the ice
            int kos = ScoreCounter.instance.enemyKOs;
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                foreach (Enemy hunter in UnityEngine.Object.FindObjectsOfType<Enemy>())
                    if (hunter.GetComponent<ObjectGlobalInfo>().active) Hit(hunter, Gval.player, Vector3.forward * 8f);
                return gentleman.bossRunning;
            }, 1500));
            Assert.Equal(kos + 15, ScoreCounter.instance.enemyKOs);
            Assert.False(lc.GetComponent<RandomWavesSpawner>().enabled);
            Assert.True(gentleman.myAIMover.enabled);
            Assert.Equal(0f, gentleman.transform.position.y);
            // he lands ("fall" ends) and runs about his area; the walrus rams him twice
            Assert.True(PlayerLoop.RunUntil(() => !gentleman.GetComponent<Rigidbody>().isKinematic, 200));
            Assert.True(PlayerLoop.RunUntil(() => gentleman.myAIMover.moveForward, 100));   // his way found
            Hit(gentleman, Gval.player, Vector3.forward * 8f);
            Assert.Equal(100f, gentleman.objGloInf.Health);
            Hit(gentleman, Gval.player, Vector3.forward * 8f);
            Assert.True(gentleman.killed);
            Assert.NotEqual(gentleman.transform, lc.theBoss);   // his ragdoll
            Assert.True(ScoreCounter.instance.bossDefeated);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 600));
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }
}
