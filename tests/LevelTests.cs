using System;
using System.Collections.Generic;
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // Playing a level: from the map's level select into the level, the run, and back to the menu.
    public class LevelTests : GameTest
    {
        static void Click(Transform button) { button.GetComponent<MouseDownMethodCall>().OnPointerClick(null); }

        [Fact]
        public void ALevelPlayedFromTheMapRunsItsClockAndGoalsAndBanksTheRunBackInTheMenu()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            Assert.Equal("Forest_1", SceneManager.GetActiveScene().name);
            Assert.False(MainMenu.instance.hide.activeSelf);
            Assert.Equal(Gval.GLOBALTYPE.Character_Bear, Gval.playerController.myGlobInfo.globalType);
            Assert.True(Gval.playerController.enabled);

            // the level's first goal: survive 10 s of the clock; then it hands over to the next
            Assert.Equal(Gval.CHALLENGETYPE.Timed, ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType);
            Assert.True(PlayerLoop.RunUntil(() => ScoreCounter.instance.completedGoalsDuringGameplay.Count > 0, 1000));
            Assert.InRange(ScoreCounter.instance.clockedTime, 10f, 10.2f);
            Assert.Equal(Gval.CHALLENGETYPE.HitEnemies, ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType);

            // the character runs off the edge of the level (the physics would carry it there) and
            // falls; the continue offer is declined
            Gval.player.position = new Vector3(400f, 0f, 400f);
            Assert.True(PlayerLoop.RunUntil(() => Gval.mainCamScript.icons.giveupButton.gameObject.activeInHierarchy, 100));
            Assert.True(Gval.playerController.killed);
            Click(Gval.mainCamScript.icons.giveupButton);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 300));
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            long coins = ScoreCounter.instance.playerCoins;
            // 10 s × 0.5 a second, × 1.02 for player level 1, and whatever the level's hazards knocked out meanwhile
            Assert.InRange(coins, 5L, 5L + (long)ScoreCounter.instance.scoreKO + ScoreCounter.instance.coinsCollected);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);

            // banked: the koins, the level's record, the completed goal and its score (its star)
            Assert.Equal(coins.ToString(), Rows("SELECT value FROM KeyValueUser WHERE key = ?", "koins")[0][0]);
            object[] record = Rows("SELECT themeID, levelID, characterID, score, time FROM LocalScores")[0];
            Assert.Equal(new object[] { 1L, 1L, 80L }, new[] { record[0], record[1], record[2] });
            Assert.InRange(Convert.ToDouble(record[3]), coins, coins + 1);
            Assert.InRange(Convert.ToDouble(record[4]), 10, 10.4);
            Assert.Equal(1L, Convert.ToInt64(Rows("SELECT completionCount FROM GoalCompletionCount WHERE challengeID = ?", (int)Gval.CHALLENGETYPE.Timed)[0][0]));
            Assert.Equal(10.0, Convert.ToDouble(Rows("SELECT value FROM LevelAchievements WHERE achievementID = 1")[0][0]));
        }

        static void Touch(float x, TouchPhase phase) { Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, 300f), phase = phase }); }

        // The character's turn since an earlier heading, in degrees (negative: to the left).
        static float TurnSince(Vector3 forward) { return Vector3.SignedAngle(forward, Gval.player.forward, Vector3.up); }

        [Fact]
        public void TouchesOnEitherHalfOfTheScreenSteerTheCharacterAndThePredictorFollowsItsPath()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            MainCharacterController bear = Gval.playerController;
            Assert.Equal((0, 0.5f), (bear.turnDir, bear.anim.GetFloat("turning")));

            // untouched, it runs straight on by itself and is soon at about its speed (8 a second)
            Vector3 start = Gval.player.position, heading = Gval.player.forward;
            PlayerLoop.Run(150);
            Vector3 lastSecond = Gval.player.position;
            PlayerLoop.Run(50);
            Vector3 run = Gval.player.position - start;
            Assert.InRange((Gval.player.position - lastSecond).magnitude, 7f, 8.2f);
            Assert.True(Vector3.Angle(heading, run) < 1f && Mathf.Abs(TurnSince(heading)) < 0.5f, run + " " + Gval.player.forward);
            // the camera sampled the run: straight on at its speed, the predictor puts it that far ahead in a second
            PlayerPosPredictor predictor = Gval.mainCamScript.posPredictor;
            Vector3 velocity = bear.myRigidbody.velocity;
            Vector3 ahead = predictor.calcPosAvg(Gval.player.position, velocity, 1f, predictor.calcAvg(1f)) - Gval.player.position;
            Assert.True(Vector3.Distance(velocity, ahead) < 1f, ahead + " " + velocity);

            // a finger held on the left half turns it left; lifted, it runs straight on
            heading = Gval.player.forward;
            Touch(200f, TouchPhase.Began);
            PlayerLoop.Run(1);
            Touch(200f, TouchPhase.Stationary);
            PlayerLoop.Run(50);
            Assert.Equal(-1, bear.turnDir);
            Assert.InRange(bear.anim.GetFloat("turning"), 0f, 0.2f);
            Assert.True(bear.rotationTime > 0.5f);
            float left = TurnSince(heading);
            Assert.True(left < -10f, left.ToString());
            // on the left curve the predictor's path bends left of straight ahead
            velocity = bear.myRigidbody.velocity;
            ahead = predictor.calcPosAvg(Gval.player.position, velocity, 1f, predictor.calcAvg(1f)) - Gval.player.position;
            Assert.True(Vector3.Cross(velocity, ahead).y < -1f, ahead + " " + velocity);
            Input.SetTouches();
            PlayerLoop.Run(50);
            Assert.Equal(0, bear.turnDir);
            Assert.InRange(bear.anim.GetFloat("turning"), 0.45f, 0.5f);
            Assert.Equal(0f, bear.rotationTime);
            // a finger held on the right half turns it right
            heading = Gval.player.forward;
            Touch(1000f, TouchPhase.Began);
            PlayerLoop.Run(1);
            Touch(1000f, TouchPhase.Stationary);
            PlayerLoop.Run(50);
            Assert.Equal(1, bear.turnDir);
            Assert.InRange(bear.anim.GetFloat("turning"), 0.8f, 1f);
            float right = TurnSince(heading);
            Assert.True(right > 10f, right.ToString());
            Input.SetTouches();
            Assert.Equal((1, 1), (ScoreCounter.instance.analytic.num_pressLeft, ScoreCounter.instance.analytic.num_pressRight));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        static GameObject Prop(string name) { return GameObject.Find(SceneManager.GetActiveScene().name + "/" + name); }
        static Collision Hit(Component other) { return new Collision(other.GetComponent<Collider>(), Vector3.forward * 8f, null); }

        [Fact]
        public void TheLevelsPropsAdvanceItsGoalsInTurn()
        {
            StartToMenu();
            Assert.True(Levels.Play(3, 0));   // Oriental_1: two structures down, a hamburger, the log wall hit twice, then 10 s
            ScoreCounter score = ScoreCounter.instance;
            Assert.Equal(5, score.currentRuntimeChallenges.Count);
            Assert.Equal(Gval.CHALLENGETYPE.KnockDownStructure, score.currentlyOngoingRuntimeChallenge.challengeType);

            // only a boosted (invulnerable) character breaks the hut: a plain crash leaves it whole
            Prop("Hut").SendMessage("OnCollisionEnter", Hit(Gval.player));
            Assert.NotNull(Prop("Hut/Collider"));
            // the character's hit box runs through the tent: it collapses, one structure down
            Prop("Tent").SendMessage("OnTriggerEnter", Gval.player.Find("KillCheck").GetComponent<Collider>());
            Assert.Equal(1f, score.currentlyOngoingRuntimeChallenge.score);
            // the fence the character ran into tips over (as the physics would turn it): the second
            Prop("Fence").SendMessage("OnCollisionEnter", Hit(Gval.player));
            Prop("Fence").transform.rotation = Quaternion.Euler(-80f, 0f, 0f);
            Assert.True(PlayerLoop.RunUntil(() => score.currentlyOngoingRuntimeChallenge.challengeType == Gval.CHALLENGETYPE.CollectHamburgers, 100));
            Prop("Hamburger").SendMessage("OnCollisionEnter", Hit(Gval.player));
            Assert.Equal(Gval.CHALLENGETYPE.DestroyLogWall, score.currentlyOngoingRuntimeChallenge.challengeType);
            // two rocks thrown against the log wall: it counts down, the rocks are gone
            GameObject wall = Prop("LogWall");
            Assert.Equal("2", wall.GetComponentInChildren<TextMesh>().text);
            foreach (string rock in new[] { "Rock0", "Rock1" }) wall.SendMessage("OnCollisionEnter", Hit(Prop(rock).transform));
            Assert.Equal("0", wall.GetComponentInChildren<TextMesh>().text);
            PlayerLoop.Run(1);
            Assert.Null(Prop("Rock0"));
            Assert.Equal(Gval.CHALLENGETYPE.Timed, score.currentlyOngoingRuntimeChallenge.challengeType);
            Assert.Equal(new[] { Gval.CHALLENGETYPE.KnockDownStructure, Gval.CHALLENGETYPE.CollectHamburgers, Gval.CHALLENGETYPE.DestroyLogWall }, score.completedGoalsDuringGameplay);

            // a shot sets off the barrel beside the start: the character, 4.2 away, is hurt and thrown
            float health = Gval.playerController.myGlobInfo.Health;
            GameObject shot = new GameObject("Shot", typeof(BoxCollider));
            shot.layer = Levels.ProjectileLayer;
            GameObject barrel = Prop("Barrel");
            barrel.SendMessage("OnTriggerEnter", shot.GetComponent<Collider>());
            float hurt = Gval.playerController.myGlobInfo.Health;
            // a second shot in the same step sets it off no more
            barrel.SendMessage("OnTriggerEnter", shot.GetComponent<Collider>());
            Assert.Equal(hurt, Gval.playerController.myGlobInfo.Health);
            PlayerLoop.Run(1);
            Assert.Null(Prop("Barrel"));
            Assert.True(hurt < health);
            Assert.True(Gval.playerController.moveFlagCheck(Gval.MovementMode.UncontrolledSpin));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        static T Panel<T>(Gval.MENUPANEL panel) where T : MenuPanelBase
        {
            Assert.True(PlayerLoop.RunUntil(() => MenuPanels.instance.getInstance(panel) != null, 10));
            return (T)MenuPanels.instance.getInstance(panel);
        }

        [Fact]
        public void ARunPausesResumesContinuesAfterDeathForDiamondsAndIsLeftToTheMap()
        {
            StartToMenu();
            Assert.True(Levels.Play(1, 0));   // WildWest_1 with the bison
            MainCameraIcons hud = Gval.mainCamScript.icons;
            ScoreCounter score = ScoreCounter.instance;

            // paused: time and the clock stop, the menu shows the pause panel with the goal
            Click(hud.pauseButton);
            PausePanel pause = Panel<PausePanel>(Gval.MENUPANEL.PausePanel);
            Assert.True(Gval.mainContScript.paused);
            Assert.Equal((0f, true), (Time.timeScale, MainMenu.instance.hide.activeSelf));
            Assert.Equal(ProgressPanelsV2.MenuScreen.Paused, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.Equal(score.currentlyOngoingRuntimeChallenge.getDescription_goal(), pause.goalTypeText.text);
            float clock = score.clockedTime;
            PlayerLoop.Run(25);
            Assert.Equal(clock, score.clockedTime);
            // resumed: the run goes on
            Click(pause.transform.Find("Resume"));
            PlayerLoop.Run(25);
            Assert.False(Gval.mainContScript.paused);
            Assert.Equal((1f, false), (Time.timeScale, MainMenu.instance.hide.activeSelf));
            Assert.Equal(ProgressPanelsV2.MenuScreen.Game, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.True(score.clockedTime > clock);

            // the character falls off the level: the continue costs 10 diamonds; without them it stays down
            Gval.player.position = new Vector3(400f, 0f, 400f);
            Assert.True(PlayerLoop.RunUntil(() => hud.continueButton.gameObject.activeInHierarchy, 100));
            Assert.Equal("10", hud.continueButton.GetChild(4).GetComponent<LocalizationUIElement>().text);
            Click(hud.continueButton);
            PlayerLoop.Run(5);
            Assert.True(Gval.playerController.killed);
            score.playerDiamonds = 10;   // diamonds won earlier
            Click(hud.continueButton);
            PlayerLoop.Run(20);
            Assert.False(Gval.playerController.killed);
            Assert.False(hud.continueButton.gameObject.activeSelf);
            Assert.Equal((0, 2), (score.playerDiamonds, Gval.mainContScript.continueAfterDeathCount_value));
            Assert.True(Vector3.Distance(Gval.levelController.transform.position, Gval.player.position) < 1f);   // back at the start, running
            clock = score.clockedTime;
            PlayerLoop.Run(150);
            Assert.True(score.clockedTime > clock + 2.9f);

            // left from the pause panel, after a yes: the run's koins are banked, the map shows
            Click(hud.pauseButton);
            Click(Panel<PausePanel>(Gval.MENUPANEL.PausePanel).transform.Find("Leave"));
            PlayerLoop.Run(1);   // the popup shows
            Click(ProgressPanelsV2.instance.popupPanel.GetComponent<PopupPanel>().yesButton.transform);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene && ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.LevelSelect, 200));
            long coins = score.playerCoins;
            Assert.True(coins > 0);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            Assert.Equal(coins.ToString(), Rows("SELECT value FROM KeyValueUser WHERE key = ?", "koins")[0][0]);
        }

        [Fact]
        public void TheHudShowsTheGoalHealthAndBoostAndTheCameraFollowsAndShakes()
        {
            StartToMenu();
            Assert.True(Levels.Play(3, 0));   // Oriental_1: first goal, two structures down
            HospitalMainCamera cam = Gval.mainCamScript;
            MainCameraIcons hud = cam.icons;
            Assert.Same(cam.transform, hud.transform.parent);
            Assert.Null(hud.bossIcons);   // no boss here
            Vector3 pause = cam.myCamera.WorldToViewportPoint(hud.pauseButton.position);
            Assert.True(Mathf.Abs(pause.x - 0.95f) < 0.01f && Mathf.Abs(pause.y - 0.9f) < 0.01f, pause.ToString());

            // the goal's progress and description; the tip over each prop that serves it
            ThemeInfo.Challenge goal = ScoreCounter.instance.currentlyOngoingRuntimeChallenge;
            Transform texts = hud.goalProgressIcons.GetChild(0).GetChild(0).GetChild(2);
            Assert.Equal("0 / 2", texts.GetChild(0).GetComponent<LocalizationUIElement>().text);
            Assert.Equal(goal.getDescription_goal(), texts.GetChild(1).GetComponent<LocalizationUIElement>().text);
            Assert.NotNull(Prop("Fence").GetComponent<ObjectGlobalInfo>().goalIndicatorInstance);
            Assert.NotNull(Prop("Hut").GetComponent<ObjectGlobalInfo>().goalIndicatorInstance);
            Assert.Null(Prop("Hamburger").GetComponent<ObjectGlobalInfo>().goalIndicatorInstance);
            Prop("Tent").SendMessage("OnTriggerEnter", Gval.player.Find("KillCheck").GetComponent<Collider>());
            Assert.Equal("1 / 2", texts.GetChild(0).GetComponent<LocalizationUIElement>().text);

            // the boost button shows the character's boost and fills while it loads (in 10 s)
            Assert.Same(GlobalController.currentCharacterBoost.getBoostIcon(), hud.boostIcon.sprite);
            float fill = hud.boostIconMat.GetFloat("_fillAmount");
            PlayerLoop.Run(50);
            Assert.InRange(hud.boostIconMat.GetFloat("_fillAmount") - fill, 0.55f, 0.7f);

            // the barrel blows up beside the character: the health meter drops, the camera shakes and settles
            GameObject shot = new GameObject("Shot", typeof(BoxCollider));
            shot.layer = Levels.ProjectileLayer;
            Prop("Barrel").SendMessage("OnTriggerEnter", shot.GetComponent<Collider>());
            ObjectGlobalInfo panda = Gval.playerController.myGlobInfo;
            Assert.Equal(panda.Health / panda.myCharacterInfo.characterLevelValues[0].Health * 2f * Mathf.PI, hud.face.material.GetFloat("_fillAmount"), 3);
            Assert.True(panda.Health < panda.myCharacterInfo.characterLevelValues[0].Health);
            Assert.Same(cam.transform.parent.GetComponent<cameraShake>(), GlobalController.activeCameraShaker);
            Assert.True(PlayerLoop.RunUntil(() => cam.transform.localPosition.magnitude > 0.1f, 10));
            Assert.True(PlayerLoop.RunUntil(() => cam.transform.localPosition.magnitude < 0.01f, 250));

            // the camera follows the character: as it runs on, the rig moves on with it
            Vector3 rig = cam.transform.parent.position, player = Gval.player.position;
            PlayerLoop.Run(100);
            Vector3 ran = Gval.player.position - player, moved = cam.transform.parent.position - rig;
            Assert.True(ran.magnitude > 5f && Vector3.Distance(new Vector3(ran.x, 0f, ran.z), new Vector3(moved.x, 0f, moved.z)) < 2.5f, ran + " " + moved);
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }
}
