using System;
using System.Collections.Generic;
using Start;
using UnityEngine;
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
        public void HuntersSpawnAtTheLevelsSpotsAndShootArrowsThatHurtAndARamKnocksThemOut()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            // the level's enemy config spawns a pooled hunter at a spot away from the character
            Enemy hunter = null;
            Assert.True(PlayerLoop.RunUntil(() => (hunter = Spawned<Enemy>()) != null && hunter.objGloInf.globalType == Gval.GLOBALTYPE.Hunter, 300));
            Assert.True(Vector3.Distance(hunter.transform.position, Gval.player.position) >= 10f);

            // within its reach it draws an arrow; the "shoot" clip throws it at the character
            ProjectileController arrow = null;
            Assert.True(PlayerLoop.RunUntil(() => (arrow = Array.Find(UnityEngine.Object.FindObjectsOfType<ProjectileController>(), p => p.shotBy == hunter.transform && !float.IsNaN(p.timeSinceFired))) != null, 200));
            Assert.Null(arrow.transform.parent);
            Assert.True(Vector3.Dot(arrow.GetComponent<Rigidbody>().velocity, Gval.player.position - arrow.transform.position) > 0f);
            // it flies into the character (the physics carry it there): the character is hurt, the arrow goes back to the pool
            arrow.transform.position = Gval.playerController.shootTarget.bounds.center;
            PlayerLoop.Run(20);
            float health = Health;
            arrow.SendMessage("OnTriggerEnter", Gval.player.GetComponentInChildren<BoxCollider>().transform.parent.Find("KillCheck").GetComponent<Collider>());
            Assert.InRange(health - Health, 7f, 9f);   // 15 × the damage reduction of the first seconds
            Assert.False(arrow.GetComponent<ObjectGlobalInfo>().active);
            Assert.Equal(1, ScoreCounter.instance.analytic.num_projectilesShot);

            // the character runs into the hunter: knocked out into its ragdoll, koins fly, the hit counts
            ObjectGlobalInfo info = hunter.objGloInf;
            hunter.transform.position = Gval.player.position + Gval.player.forward;
            Collide(hunter, Gval.playerController, Gval.player.forward * 8f);
            Assert.False(info.active);
            Assert.DoesNotContain(info, ResLoad.instance.activeEnemies);
            Assert.Contains(ResLoad.instance.ragdollsDict[Gval.GLOBALTYPE.Hunter], r => r.GetComponent<ObjectGlobalInfo>().active);
            Assert.Equal((1, 1), (ScoreCounter.instance.analytic.num_knockoutNormal, ScoreCounter.instance.currentCombo));
            PlayerLoop.Run(1);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Koin>());
            Assert.False(hunter.gameObject.activeSelf);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void Scratch()
        {
            StartToMenu();
            try
            {
                Assert.True(Levels.Play(0, 0));
                Vehicle snowmobile = UnityEngine.Object.FindObjectOfType<Vehicle>();
                PlayerLoop.Run(60);
                output.WriteLine("snow " + snowmobile.transform.position + " target " + snowmobile.GetComponent<AIMover>().hasDirectTarget);
                snowmobile.transform.position = Gval.levelController.campPointsInOrder[3].position;
                PlayerLoop.Run(60);
                output.WriteLine("snow chasing " + snowmobile.GetComponent<AIMover>().hasDirectTarget + " " + snowmobile.myAction);
                float h = Health;
                Collide(snowmobile, Gval.playerController, Vector3.left * 10f);
                output.WriteLine("hit " + (h - Health) + " spin " + Gval.playerController.moveFlagCheck(Gval.MovementMode.UncontrolledSpin));
                Enemy hunter = null;
                Assert.True(PlayerLoop.RunUntil(() => (hunter = Spawned<Enemy>()) != null, 300));
                Collide(hunter, snowmobile, Vector3.left * 10f);
                output.WriteLine("hunter active " + hunter.objGloInf.active);
                rollingRock rock = UnityEngine.Object.FindObjectOfType<rollingRock>();
                h = Health;
                Collide(rock, Gval.playerController, Vector3.left * 5f);
                output.WriteLine("rock hit " + (h - Health));
                GameObject ice = GameObject.Find("IcePatch");
                Gval.player.SendMessage("OnTriggerEnter", ice.GetComponent<Collider>());
                output.WriteLine("slip " + Gval.playerController.moveFlagCheck(Gval.MovementMode.Slipping) + " drag " + Gval.playerController.myRigidbody.drag);
                Gval.player.SendMessage("OnTriggerExit", ice.GetComponent<Collider>());
                output.WriteLine("slip " + Gval.playerController.moveFlagCheck(Gval.MovementMode.Slipping) + " drag " + Gval.playerController.myRigidbody.drag);
                PlayerLoop.Run(200);
                foreach (ObjectGlobalInfo e in ResLoad.instance.activeEnemies) output.WriteLine("  " + e.globalType + " " + e.transform.position + " clone " + (e.GetComponent<Enemy_Totem_Clone>() != null));
            }
            finally { Dump(); }
        }
    }
}
