using System;
using System.Collections.Generic;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    // In a level: boosts and helpers, enemies and hazards, defence mode and the battle replay.
    public class LevelPlayTests : GameTest
    {
        readonly ITestOutputHelper output;
        public LevelPlayTests(ITestOutputHelper o) { output = o; }

        void Dump()
        {
            HashSet<string> seen = new HashSet<string>();
            foreach (Exception e in PlayerLoop.Exceptions)
            {
                string[] lines = e.ToString().Split('\n');
                string key = lines[0] + (lines.Length > 1 ? lines[1] : "");
                if (seen.Add(key)) output.WriteLine(string.Join("\n", lines, 0, Math.Min(8, lines.Length)));
            }
        }

        static void Click(Transform button) { button.GetComponent<MouseDownMethodCall>().OnPointerClick(null); }

        // The physics engine's report of two bodies running into each other, to each of them: b
        // moves at velocity into a, and they touch between them.
        static void Collide(Component a, Component b, Vector3 velocity)
        {
            Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
            Vector3 point = (a.transform.position + b.transform.position) / 2f;
            a.SendMessage("OnCollisionEnter", new Collision(cb, velocity, new[] { new ContactPoint(point, Vector3.up, ca, cb) }));
            b.SendMessage("OnCollisionEnter", new Collision(ca, -velocity, new[] { new ContactPoint(point, Vector3.up, cb, ca) }));
        }

        static T Spawned<T>() where T : Component
        {
            foreach (ObjectGlobalInfo e in ResLoad.instance.activeEnemies)
                if (e.GetComponent<T>() != null && e.GetComponent<Enemy_Totem_Clone>() == null) return e.GetComponent<T>();
            return null;
        }

        static float Health { get { return Gval.playerController.myGlobInfo.Health; } }

        [Fact]
        public void HuntersShootArrowsTheWatchtowerLobsShellsBothHurtTheCharacterAndARamKnocksAHunterOut()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            // a finger held on the left half: the character runs in circles near its start, by the watchtower's lookout
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(200f, 300f), phase = TouchPhase.Began });
            PlayerLoop.Run(1);
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(200f, 300f), phase = TouchPhase.Stationary });
            // the level's enemy config spawns a pooled hunter at a spot away from the character
            Enemy hunter = null;
            Assert.True(PlayerLoop.RunUntil(() => (hunter = Spawned<Enemy>()) != null && hunter.objGloInf.globalType == Gval.GLOBALTYPE.Hunter, 300));
            Assert.True(Vector3.Distance(hunter.transform.position, Gval.player.position) >= 10f);

            // within its reach it (or a hunter spawned after it, that is nearer) draws an arrow (a shot that an ally would block waits
            // for the next); the "shoot" clip throws it at the character: the first shot of the level
            ProjectileController arrow = null;
            Assert.True(PlayerLoop.RunUntil(() => (arrow = Array.Find(UnityEngine.Object.FindObjectsOfType<ProjectileController>(), p => p.shotBy != null && p.shotBy.GetComponent<Enemy>() != null && !float.IsNaN(p.timeSinceFired))) != null, 600));
            hunter = arrow.shotBy.GetComponent<Enemy>();
            Assert.Equal(Gval.GLOBALTYPE.Hunter, hunter.objGloInf.globalType);
            Assert.Null(arrow.transform.parent);
            Assert.Equal(1, ScoreCounter.instance.analytic.num_projectilesShot);
            // it flies into the character (or, where its aim's dispersion made it miss, one of the hunter's next arrows):
            // the character is hurt, the arrow goes back to the pool
            Assert.True(PlayerLoop.RunUntil(() => (arrow = Array.Find(UnityEngine.Object.FindObjectsOfType<ProjectileController>(), p => p.shotBy == hunter.transform && !float.IsNaN(p.timeSinceFired)
                && Vector3.Distance(p.transform.position, Gval.playerController.shootTarget.bounds.center) < 1.5f)) != null, 500));
            float health = Health;
            arrow.SendMessage("OnTriggerEnter", Gval.player.Find("KillCheck").GetComponent<Collider>());
            Assert.Equal((float)(int)(15f * Gval.mainContScript.dmgReceiveReduce), health - Health);   // 15 × the damage reduction, which grows with the run's time
            Assert.False(arrow.GetComponent<ObjectGlobalInfo>().active);

            // the character runs into the hunter: knocked out into its ragdoll, koins fly, the hit counts (a clone's burst may have counted one)
            ObjectGlobalInfo info = hunter.objGloInf;
            int combo = ScoreCounter.instance.currentCombo;
            hunter.transform.position = Gval.player.position + Gval.player.forward;
            Collide(hunter, Gval.playerController, Gval.player.forward * 8f);
            Assert.False(info.active);
            Assert.DoesNotContain(info, ResLoad.instance.activeEnemies);
            Assert.Contains(ResLoad.instance.ragdollsDict[Gval.GLOBALTYPE.Hunter], r => r.GetComponent<ObjectGlobalInfo>().active);
            Assert.Equal((1, combo + 1), (ScoreCounter.instance.analytic.num_knockoutNormal, ScoreCounter.instance.currentCombo));
            PlayerLoop.Run(1);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Koin>());

            // the watchtower's aim finds the character and lobs a shell at it, marking where it lands;
            // it bursts on the ground 2 away: the blast hurts the character
            ProjectileController shell = null;
            Assert.True(PlayerLoop.RunUntil(() => (shell = Array.Find(UnityEngine.Object.FindObjectsOfType<ProjectileController>(), p => p.travelType != ProjectileController.TravelType.Linear && !float.IsNaN(p.timeSinceFired))) != null, 300));
            Assert.Equal(GameObject.Find("LaserStart").transform.position, shell.GetComponent<ProjectileController>().firePos);
            Assert.NotNull(shell.groundMarker);
            shell.GetComponent<Rigidbody>().velocity = Vector3.zero;   // no gravity brings it down: held, it does not fly off out of range
            PlayerLoop.Run(20);
            shell.transform.position = Gval.player.position + Vector3.right * 2f;
            health = Health;
            shell.SendMessage("OnTriggerEnter", GameObject.FindWithTag("Terrain").GetComponent<Collider>());
            PlayerLoop.Run(1);
            Assert.InRange(health - Health, 4f, 6f);   // 20 × 2/4 of the blast, reduced
            Assert.True(shell == null);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void ASnowmobileComesFromItsRouteAndWithTheRollingRockHurtsTheCharacterAndTheIceMakesItSlip()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            // the spawner sent a snowmobile along the route; it makes for the nearest camp point first
            Vehicle snowmobile = UnityEngine.Object.FindObjectOfType<Vehicle>();
            AIMover mover = snowmobile.GetComponent<AIMover>();
            Assert.Equal(Gval.levelController.routes[0].points[0].position, snowmobile.transform.position);
            Assert.Contains(snowmobile.objGloInf, ResLoad.instance.activeEnemies);
            Assert.True(PlayerLoop.RunUntil(() => mover.hasDirectTarget, 150));
            // there (its AIMover would drive it) it sees the character and chases it
            snowmobile.transform.position = Gval.levelController.campPointsInOrder[3].position;
            Assert.True(PlayerLoop.RunUntil(() => snowmobile.myAction == Gval.CURRENTACTION.GOTDIRECTTARGET, 100));

            // it runs into the character: hurt and sent spinning, the snowmobile drives on
            float health = Health;
            Collide(snowmobile, Gval.playerController, Vector3.right * 12f);
            Assert.InRange(health - Health, 10f, 12f);
            Assert.True(Gval.playerController.moveFlagCheck(Gval.MovementMode.UncontrolledSpin));
            Assert.True(snowmobile.objGloInf.active && snowmobile.gameObject.activeSelf);
            // a hunter in its way is knocked out by it
            Enemy hunter = null;
            Assert.True(PlayerLoop.RunUntil(() => (hunter = Spawned<Enemy>()) != null, 300));
            Collide(hunter, snowmobile, Vector3.right * 12f);
            Assert.False(hunter.objGloInf.active);
            // so does the rolling rock, which rolls on
            rollingRock rock = UnityEngine.Object.FindObjectOfType<rollingRock>();
            health = Health;
            Collide(rock, Gval.playerController, Vector3.back * 5f);
            Assert.InRange(health - Health, 7f, 9f);
            Assert.True(rock.objGloInf.active);

            // the icy patch: the character slips while it is on it
            Collider ice = GameObject.Find("IcePatch").GetComponent<Collider>();
            Gval.player.SendMessage("OnTriggerEnter", ice);
            Assert.True(Gval.playerController.moveFlagCheck(Gval.MovementMode.Slipping));
            Gval.player.SendMessage("OnTriggerExit", ice);
            Assert.False(Gval.playerController.moveFlagCheck(Gval.MovementMode.Slipping));
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void TotemsSpeedUpHuntersInTheirAreaSpawnSlimesAndClonesAndBreakWhenRunInto()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            // a hunter in the speed totem's area runs 1.5 times as fast while the effect lasts
            EffectCaster speedTotem = GameObject.Find("TotemSpeedBuff").GetComponent<EffectCaster>();
            Assert.Contains(speedTotem, Gval.mainContScript.activeEffectCasters);
            Enemy hunter = null;
            Assert.True(PlayerLoop.RunUntil(() => (hunter = Spawned<Enemy>()) != null, 300));
            hunter.transform.position = speedTotem.transform.position + Vector3.right * 4f;
            Assert.True(PlayerLoop.RunUntil(() => hunter.GetComponent<EffectHandler>() != null, 150));
            Assert.Equal(9f, hunter.aiMover.speed);
            // out of the area the effect wears off
            hunter.transform.position += Vector3.right * 30f;
            Assert.True(PlayerLoop.RunUntil(() => hunter.aiMover.speed == 6f, 100));

            // the slime totem puts out groups of slimes; one that jumps at the character hurts it and bursts
            // (one that has not jumped yet: the stand-in has no gravity or ground, so a slime that jumped flies on)
            Slime_entity slime = null;
            Assert.True(PlayerLoop.RunUntil(() => (slime = Array.Find(UnityEngine.Object.FindObjectsOfType<Slime_entity>(),
                s => s._state == SlimeController.State.Patrolling && s.GetComponent<Rigidbody>().velocity == Vector3.zero)) != null, 600));
            Gval.player.position = slime.transform.position - Gval.player.forward * 8f;   // running at it
            Assert.True(PlayerLoop.RunUntil(() => slime._state == SlimeController.State.Attacking, 100));
            float health = Health;
            Collide(slime, Gval.playerController, Vector3.forward * 10f);
            PlayerLoop.Run(1);
            Assert.True(slime == null);
            Assert.InRange(health - Health, 10f, 13f);
            // running into the totem twice breaks it: it flies apart and its goal counts
            EffectCaster slimeTotem = GameObject.Find("TotemSlime").GetComponent<EffectCaster>();
            for (int i = 0; i < 2; i++) slimeTotem.SendMessage("OnTriggerEnter", Gval.player.GetComponent<Collider>());
            PlayerLoop.Run(1);
            Assert.True(slimeTotem == null);
            Assert.DoesNotContain(slimeTotem, Gval.mainContScript.activeEffectCasters);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<ExplodeObject>());

            // the spawn totem's clones swell and charge (their hunter's own steering off); one that runs into the character bursts and hurts it
            // (the first that charges: another's burst or the character may knock one out before it does)
            Enemy_Totem_Clone clone = null;
            Assert.True(PlayerLoop.RunUntil(() => (clone = Array.Find(UnityEngine.Object.FindObjectsOfType<Enemy_Totem_Clone>(), c => !c.GetComponent<Enemy>().enabled)) != null, 600));
            clone.transform.position = Gval.player.position + Gval.player.forward * 2f;
            health = Health;
            Collider bear = Gval.player.GetComponent<Collider>();
            clone.SendMessage("OnCollisionEnter", new Collision(bear, Gval.player.forward * 8f, new[] { new ContactPoint(Gval.player.position, Vector3.up, clone.GetComponent<Collider>(), bear) }));
            PlayerLoop.Run(1);
            Assert.True(clone == null);
            Assert.True(Health < health);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        // A finger on the half of the screen the character should turn to (none to run straight on), as the last
        // frame's finger goes: one that moves to the other half is lifted first.
        static int Steer(int side, int want)
        {
            Vector2 at(int s) { return new Vector2(s < 0 ? 200f : Screen.width - 200f, 300f); }
            if (side != want && side != 0)
            {
                Input.SetTouches(new Touch { fingerId = 0, position = at(side), phase = TouchPhase.Ended });
                PlayerLoop.Run(1);
            }
            if (want == 0) Input.SetTouches();
            else Input.SetTouches(new Touch { fingerId = 0, position = at(want), phase = side == want ? TouchPhase.Stationary : TouchPhase.Began });
            return want;
        }

        [Fact]
        public void TheWalkersKeepToTheirSpeedsAndTheCharacterSteeredAtTheHuntersRunsThreeDownPassingItsGoalsToTheLevelUp()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            // the arena's walls (the stand-in has no collision response): a charging clone runs into one 60 from the start
            Vector3 start = Gval.levelController.transform.position;
            Collider wall = new GameObject("ArenaWall", typeof(BoxCollider)).GetComponent<Collider>();
            Dictionary<Rigidbody, float> limits = new Dictionary<Rigidbody, float>();
            int side = 0, knockedOut = 0; bool hitGoalPassed = false; string ended = "";
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                if (GloFu.isMenuScene) return true;
                hitGoalPassed |= ScoreCounter.instance.completedGoalsDuringGameplay.Contains(Gval.CHALLENGETYPE.HitEnemies);
                ended = " at " + ScoreCounter.instance.clockedTime + " s, health " + Gval.playerController.myGlobInfo.Health;
                ObjectGlobalInfo hunter = null;
                foreach (ObjectGlobalInfo e in ResLoad.instance.activeEnemies.ToArray())
                {
                    AIMover mover = e.GetComponent<AIMover>();
                    Rigidbody body = e.GetComponent<Rigidbody>();
                    if (mover == null || body.isKinematic) continue;
                    // a walker goes no faster than its move speed (a speed totem's 1.5 times, a clone's charge), twice that
                    // more in a caveman's charge; after a faster push it slows down as its mover's force against a drag of 1 would
                    EnemyBoost boost = e.GetComponent<EnemyBoost>();
                    float push = mover.getMoveSpeed() * (boost != null && (boost.activeBoost == Gval.ATTACKTYPE.CHARGE || boost.activeBoost == Gval.ATTACKTYPE.BERSERK) ? 3f : 1f);
                    if (!limits.TryGetValue(body, out float limit)) limit = push;
                    limits[body] = limit = Mathf.Max(push, (limit + push * Time.fixedDeltaTime) * (1f - Time.fixedDeltaTime));
                    Assert.True(body.velocity.magnitude <= limit * 1.05f + 0.2f, e.name + " at " + body.velocity.magnitude + " pushed at " + push);
                    if (Vector3.Distance(e.transform.position, start) > 60f)
                    {
                        Assert.True(e.GetComponent<Enemy_Totem_Clone>() != null && !e.GetComponent<Enemy>().enabled, e.name + " off the level at " + e.transform.position);
                        e.SendMessage("OnCollisionEnter", new Collision(wall, body.velocity, new[] { new ContactPoint(e.transform.position, -body.velocity.normalized, e.GetComponent<Collider>(), wall) }));
                    }
                    if (e.globalType == Gval.GLOBALTYPE.Hunter && (hunter == null || Vector3.Distance(e.transform.position, Gval.player.position) < Vector3.Distance(hunter.transform.position, Gval.player.position)))
                        hunter = e;
                }
                if (hunter == null || Gval.playerController.killed) { side = Steer(side, 0); return false; }
                // the character runs into the nearest hunter where their bodies meet, which knocks it out
                Vector3 to = hunter.transform.position - Gval.player.position;
                to.y = 0f;
                if (to.magnitude < 1.5f)
                {
                    Collide(hunter, Gval.playerController, Gval.playerController.myRigidbody.velocity);
                    if (!hunter.active) knockedOut++;
                }
                float angle = Vector3.SignedAngle(Gval.player.forward, to, Vector3.up);
                side = Steer(side, angle < -10f ? -1 : angle > 10f ? 1 : 0);
                return false;
            }, 6000));
            Input.SetTouches();
            // the clock's 10 s, then the hit goal passed by the game's knockouts, the character's contacts among them
            // (others count too: a clone's burst, a projectile): the run ends by itself, passed, with the level up
            // (after the challenge panel, accepted once its rows are paid, where the run completed one of the bear's)
            Assert.True(hitGoalPassed && knockedOut > 0, knockedOut + " knocked out by the character, the hit goal passed: " + hitGoalPassed + ", the run left" + ended);
            ChallengeDonePanel done = null;
            Assert.True(PlayerLoop.RunUntil(() => MenuPanels.instance.getInstance(Gval.MENUPANEL.LevelUpPanel) != null
                || (done = (ChallengeDonePanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.ChallengeCompleted)) != null, 500));
            if (done != null)
            {
                Assert.True(PlayerLoop.RunUntil(() => done.challengeLayouter.childCount > 0 && ProgressPanelsV2.instance.latestCompletedChallenges.Count == 0, 300));
                Tap(done.transform.Find("Accept"));
                Assert.True(PlayerLoop.RunUntil(() => MenuPanels.instance.getInstance(Gval.MENUPANEL.LevelUpPanel) != null, 500));
            }
            Assert.Equal(2, ScoreCounter.instance.playerLevel.level);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        static void Tap(Component c)
        {
            ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            PlayerLoop.Run(5);
        }

        [Fact]
        public void TheBoostButtonChargesThroughEnemiesAndTheHelperButtonSpendsAHelperUseAndAGiftOneFree()
        {
            StartToMenu();
            // the koin magnet was unlocked in the helpers' panel (5 uses) and is chosen in the loadout
            BoostInfoAsset.Boost magnet = ResLoad.instance.returnHelperAsset(Gval.GLOBALTYPE.Boost_general_koinMagnet);
            ResLoad.instance.unlock_helper(magnet);
            Assert.True(Levels.Select(0, 0));
            Levels.ChooseHelper(magnet.myGlobalType);
            Levels.ClickStart();
            Assert.True(Levels.RunUntilRunning());
            MainCameraIcons hud = Gval.mainCamScript.icons;
            BoostInfoAsset.Boost charge = GlobalController.currentCharacterBoost;
            Assert.Equal("3", hud.boostFrameGeneral.GetChild(0).GetComponent<LocalizationUIElement>().text);   // 3 uses a run

            // the boost button does nothing until the meter has filled, in 10 s less the knockouts' speed-up
            Click(hud.boostFrame.Find("BoostButton"));
            Assert.Equal(Gval.GLOBALTYPE.None, Gval.playerController.activeBoost);
            Assert.True(PlayerLoop.RunUntil(() => charge.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.READY, 600));
            // then the bear charges: time slows, the slam knocks out the hunter near it, and while
            // it is invulnerable it knocks out the snowmobile and the rock's driver it runs into
            Enemy hunter = null;
            Assert.True(PlayerLoop.RunUntil(() => (hunter = Spawned<Enemy>()) != null, 300));
            hunter.transform.position = Gval.player.position + Gval.player.forward * 2.5f;
            Click(hud.boostFrame.Find("BoostButton"));
            Assert.Equal((Gval.GLOBALTYPE.Boost_charge, true), (Gval.playerController.activeBoost, Gval.playerController.invulnerable));
            Assert.Equal(1f / 6f, Time.timeScale, 3);
            Assert.False(hunter.objGloInf.active);
            Vehicle snowmobile = UnityEngine.Object.FindObjectOfType<Vehicle>();
            snowmobile.transform.position = Gval.player.position + Gval.player.forward * 2f;
            float health = Health;
            Collide(snowmobile, Gval.playerController, Gval.player.forward * 20f);
            rollingRock rock = UnityEngine.Object.FindObjectOfType<rollingRock>();
            Collide(rock, Gval.playerController, Gval.player.forward * 20f);
            Assert.Equal(health, Health);
            Assert.False(snowmobile.gameObject.activeSelf);
            Assert.True(snowmobile.ragdollItems[0].childCount == 0);   // its parts fly off
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<rollingRock>().Length);   // a new rock comes from the spawn point
            Assert.Equal(2, ScoreCounter.instance.boostEnemiesKOd);   // the snowmobile and the rock
            // the dash and its ghosts, then the boost is over and the meter starts again
            Assert.True(PlayerLoop.RunUntil(() => charge.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.NOT_READY, 100));
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<ghostEffect>());
            Assert.Equal((1f, false, Gval.GLOBALTYPE.None), (Time.timeScale, Gval.playerController.invulnerable, Gval.playerController.activeBoost));
            Assert.True(charge.cameraValueInc < 0.1f);

            // the helper's meter fills in 15 s: its button puts the koin magnet on the bear for 5 s and spends a use
            Assert.True(PlayerLoop.RunUntil(() => magnet.timedBoostState == BoostInfoAsset.TIMED_BOOST_STATE.READY, 400));
            Click(hud.boostFrameGeneral.Find("BoostButton"));
            Assert.Equal(Gval.GLOBALTYPE.Boost_general_koinMagnet, Gval.playerController.activeGeneralBoost);
            Assert.Equal("Helper_koinMagnet(Clone)", Gval.playerController.ridePoint.GetChild(0).name);
            Assert.Equal((4, "2"), (magnet.usesLeft, hud.boostFrameGeneral.GetChild(0).GetComponent<LocalizationUIElement>().text));
            // it pulls in the koins the snowmobile lost (the stand-in has no ground to stop them: they are set down on the bear's way)
            foreach (Koin koin in UnityEngine.Object.FindObjectsOfType<Koin>())
            {
                koin.GetComponent<Rigidbody>().velocity = Vector3.zero;
                koin.transform.position = Gval.player.position + Gval.player.forward * 3f;
            }
            Assert.True(PlayerLoop.RunUntil(() => ScoreCounter.instance.coinsCollected > 0, 100));
            Assert.True(PlayerLoop.RunUntil(() => Gval.playerController.activeGeneralBoost == Gval.GLOBALTYPE.None, 300));
            PlayerLoop.Run(1);
            Assert.Equal(0, Gval.playerController.ridePoint.childCount);

            // a gift dropped in the level gives the magnet once more, at once and for free
            GiftIngame gift = UnityEngine.Object.Instantiate(Resources.Load<GiftIngame>("Prefabs/GeneralPrefabs/GiftIngame"), Gval.player.position, Quaternion.identity);
            gift.myGiftType = Gval.GLOBALTYPE.Boost_general_koinMagnet;
            PlayerLoop.Run(1);
            gift.SendMessage("OnTriggerEnter", Gval.player.GetComponent<Collider>());
            Assert.Equal(Gval.GLOBALTYPE.Boost_general_koinMagnet, Gval.playerController.activeGeneralBoost);
            PlayerLoop.Run(1);
            Assert.True(gift == null);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);
            Assert.Equal(4L, Rows("SELECT uses FROM BoostUsesLeft WHERE boostID = ?", (int)magnet.myGlobalType)[0][0]);
        }

        [Fact]
        public void ADefenceStageBuildsTheCatapultPieceByPieceAndItsRockHitsTheHuntersBase()
        {
            StartToMenu();
            // the forest's first level is at its defence stage: its goal set 2 (kept with the player's
            // progress) is to defend the catapult, and the level's setting 2 is the defence mode
            ThemeInfo.Challenge defend = new ThemeInfo.Challenge { challengeType = Gval.CHALLENGETYPE.Defend_object, completionMax = 10, themeRestriction = ThemeInfo.THEME.FOREST, levelRestriction = 1 };
            DatabaseEscape.instance.executeAsync(DatabaseEscape.instance.updateChallengeSet(Settings.instance.currentUserID, new ResLoad.MapLevelChallengeSet(1, 1, 2, new[] { defend }), true));
            float baseHits = ScoreCounter.instance.getAchievement(Gval.CHALLENGETYPE.DestroyHunterBase).score;
            Assert.True(Levels.Play(0, 0));
            Assert.Equal(GlobalController.GAMEMODE.GAMEMODE_DEFENCE, GlobalController.currentGameMode);
            Assert.Equal(Gval.CHALLENGETYPE.Defend_object, ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType);

            // the catapult stands at the level's defence point and is built a piece a second; each counts for the goal
            EffectCaster catapult = Array.Find(UnityEngine.Object.FindObjectsOfType<EffectCaster>(), e => e.effects[0].type == Effect.EffectType.Defence_object);
            Assert.Equal(Gval.levelController.defenceObjectPoint.position, catapult.transform.position);
            Assert.Contains(catapult, Gval.mainContScript.activeEffectCasters);
            float built = ScoreCounter.instance.currentlyOngoingRuntimeChallenge.score;
            Assert.Equal(built, Array.FindAll(catapult.destroyableObjects, p => p.gameObject.activeSelf).Length);
            Assert.True(built < 10);
            Assert.True(PlayerLoop.RunUntil(() => ScoreCounter.instance.completedGoalsDuringGameplay.Contains(Gval.CHALLENGETYPE.Defend_object), 600));
            Assert.All(catapult.destroyableObjects, p => Assert.True(p.gameObject.activeSelf));

            // built, it throws its rock at the hunters' base: a building of it falls, and the level is won
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<Hunters_base>() != null, 300));
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 800));
            Assert.Equal(baseHits + 1, ScoreCounter.instance.getAchievement(Gval.CHALLENGETYPE.DestroyHunterBase).score);
            Assert.Equal(ProgressPanelsV2.MenuScreen.GameOver, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void ABattleReplaysTheOpponentsRecordedRunBesideThePlayersAndCatchesUpAtTheEnd()
        {
            StartToMenu();
            Settings.instance.features.MultiPlayerEnabled = true;   // a build with the multiplayer battles
            // an opponent was found (the server's answer): its run on the forest's first level, a
            // score snapshot every 5 s and the events of its run
            ScoreCounter.instance.onlineBattleData.getData = new Network.PacketGetBattle.Data
            {
                battleID = 7, themeID = 1, levelID = 1, charID = (int)Gval.GLOBALTYPE.Character_Moose, score = 120f, kos = 3, time = 12f, playerName = "Rival", numSnapshots = 3,
                arrSnaps = new[] { new Network.PacketGetBattle.Snapshot(0f, 0f, 0f), new Network.PacketGetBattle.Snapshot(40f, 5f, 1f), new Network.PacketGetBattle.Snapshot(100f, 10f, 3f) },
                numEvents = 2,
                arrSnapsEvents = new[]
                {
                    new Network.PacketGetBattle.SnapShotBattleEvent(Gval.BATTLEEVENTTYPE.BattleEvent_Combo, Gval.GLOBALTYPE.None, 3f, 2f),
                    new Network.PacketGetBattle.SnapShotBattleEvent(Gval.BATTLEEVENTTYPE.BattleEvent_Death, Gval.GLOBALTYPE.None, 6f, 1f),
                },
            };
            ProgressPanelsV2.instance.selectedThemeIndex = 0;
            ProgressPanelsV2.instance.selectedLevelIndex = 0;
            GlobalController.selectedCharacter = ResLoad.instance.themeInfos[0].characters[0];
            foxGuide.instance.foxGuideEventReceived(Loc.ID.event_start_multiplayerbattle);   // the battle panel, once the opponent is shown
            Assert.True(Levels.RunUntilRunning());
            Assert.Equal(GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE, GlobalController.currentGameMode);
            BattleController bar = Gval.mainCamScript.icons.battleBar.GetComponent<BattleController>();
            Assert.Equal("Rival", bar.opponentPlayer.playerName.GetComponent<LocalizationUIElement>().text);

            // the opponent's score follows its snapshots by the run's clock, and its events pop up on its side
            Assert.True(PlayerLoop.RunUntil(() => bar.opponentPlayer.eventText.gameObject.activeSelf, 300));
            Assert.Equal("2x", bar.opponentPlayer.eventText.text);
            Assert.True(PlayerLoop.RunUntil(() => ScoreCounter.instance.clockedTime > 8f, 300));
            Assert.InRange(int.Parse(bar.opponentPlayer.scoreText.text), 50, 90);
            Assert.Same(bar.opponentPlayer.deathSprite, bar.opponentPlayer.eventIcon.sprite);   // it fell at 6 s
            Assert.NotNull(bar.opponentPlayer.deathSprite);
            Assert.True(ScoreCounter.instance.onlineBattleData.currSnapIndex > 1);   // the player's own run is recorded too

            // the character falls: the opponent's score catches up to its end in 3 s, the battle is lost,
            // and the bar is kept for the end panel
            Gval.player.position = new Vector3(400f, 0f, 400f);
            Assert.True(PlayerLoop.RunUntil(() => bar.showEndScoreSpeedUp, 200));
            Assert.True(PlayerLoop.RunUntil(() => bar.gameSpeedUpDone, 200));
            Assert.Equal("120", bar.opponentPlayer.scoreText.text);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 300));
            Assert.False(ScoreCounter.instance.onlineBattleData.gameWon);
            Assert.Equal(ProgressPanelsV2.MenuScreen.MultiPlayerEndPanel, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.True(bar != null);
            // the end panel: the winner (the opponent's moose) and the loser's ragdoll on their stands, which
            // its clip brings in; the bar moves onto it; its close goes back to the battles' panel
            MultiPlayerEndPanel end = null;
            Assert.True(PlayerLoop.RunUntil(() => (end = (MultiPlayerEndPanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.MultiPlayerEndPanel)) != null, 50));
            Assert.Equal("Character_Moose(Clone)", end.enemyStand.GetChild(3).name);
            Vector3 stand = end.playerStand.position;
            Assert.True(PlayerLoop.RunUntil(() => end.enemyStand.GetChild(3).GetComponent<Animator>().enabled, 100));
            PlayerLoop.Run(5);
            Assert.NotEqual(stand, end.playerStand.position);
            Assert.Same(bar.transform, end.battleBar);
            Click(end.buttonClose.GetChild(0));
            PlayerLoop.Run(1);
            // the models leave the stands, their spots stay
            Assert.Equal(3, end.enemyStand.childCount);
            Assert.Equal("Spot", end.enemyStand.GetChild(0).name);
            Assert.True(PlayerLoop.RunUntil(() => MenuPanels.instance.getInstance(Gval.MENUPANEL.MultiPlayerPanel) != null, 100));
            Assert.Empty(PlayerLoop.Exceptions);
        }
    

        [Fact]
        public void WildWestsHuntersServeItsGoalOfHitsAndTheSlowMoHelperSlowsTheRunAndItsMusicUntilItEnds()
        {
            StartToMenu();
            Assert.True(Levels.Play(1, 0));   // WildWest_1: 10 s, then three hunters hit
            ScoreCounter score = ScoreCounter.instance;
            Assert.True(PlayerLoop.RunUntil(() => score.currentlyOngoingRuntimeChallenge.challengeType == Gval.CHALLENGETYPE.HitEnemies, 1000));
            // the level's hunters come: the character runs into three of them, the goal is done
            for (int i = 0; i < 3 && !score.completedGoalsDuringGameplay.Contains(Gval.CHALLENGETYPE.HitEnemies); i++)
            {
                Enemy hunter = null;
                Assert.True(PlayerLoop.RunUntil(() => (hunter = Spawned<Enemy>()) != null, 300));
                hunter.transform.position = Gval.player.position + Gval.player.forward;
                Collide(hunter, Gval.playerController, Gval.player.forward * 8f);
            }
            Assert.Contains(Gval.CHALLENGETYPE.HitEnemies, score.completedGoalsDuringGameplay);

            // the slow-mo helper, a gift dropped in the level: the run at a third of its speed, the music
            // quieter and slower, until it ends
            GiftIngame gift = UnityEngine.Object.Instantiate(Resources.Load<GiftIngame>("Prefabs/GeneralPrefabs/GiftIngame"), Gval.player.position, Quaternion.identity);
            gift.myGiftType = Gval.GLOBALTYPE.Boost_general_slomo;
            PlayerLoop.Run(1);
            gift.SendMessage("OnTriggerEnter", Gval.player.GetComponent<Collider>());
            PlayerLoop.Run(1);
            Assert.Equal(1f / 3f, Time.timeScale, 3);
            Assert.True(AudioLoading.instance.musicMixer.GetFloat("musicPitch", out float pitch) && pitch == 0.8f);
            Assert.True(PlayerLoop.RunUntil(() => Gval.playerController.activeGeneralBoost == Gval.GLOBALTYPE.None, 1500));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(AudioLoading.instance.musicMixer.GetFloat("musicPitch", out pitch) && pitch == 1f);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void AGiftFallsBeforeAPlayerWithNoHelperAndItsHelperIsTheirsForThatRunOnly()
        {
            StartToMenu();
            ResLoad.instance.generalConfigsAsset.boostDropValues[0].percentageIncreasePerPlay = 1f;   // a new player's drop chance, made sure
            Assert.True(Levels.Play(0, 0));   // no helper chosen
            // as the run starts a gift with one of the helpers falls in front of the character
            GiftIngame gift = UnityEngine.Object.FindObjectOfType<GiftIngame>();
            Assert.Contains(gift.myGiftType, Array.ConvertAll(ResLoad.instance.generalBoostInfo.boosts, b => b.myGlobalType));
            Assert.True(Vector3.Dot(gift.transform.position - Gval.player.position, Gval.player.forward) > 0f);
            // the character runs into it: its helper at once
            gift.SendMessage("OnTriggerEnter", Gval.player.GetComponent<Collider>());
            Assert.Equal(gift.myGiftType, Gval.playerController.activeGeneralBoost);
            // the run ends: the helper was only the run's
            Gval.player.position = new Vector3(400f, 0f, 400f);
            Assert.True(PlayerLoop.RunUntil(() => Gval.mainCamScript.icons.giveupButton.gameObject.activeInHierarchy, 300));
            Click(Gval.mainCamScript.icons.giveupButton);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 600));
            Assert.Null(GlobalController.currentGeneralBoost);
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }
}
