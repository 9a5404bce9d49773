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

        [Fact]
        public void Scratch()
        {
            StartToMenu();
            try
            {
                Assert.True(Levels.Play(0, 0));
                MainCameraIcons hud = Gval.mainCamScript.icons;
                PlayerLoop.Run(50);
                Gval.player.position = new Vector3(400f, 0f, 400f);
                Assert.True(PlayerLoop.RunUntil(() => hud.continueButton.gameObject.activeInHierarchy, 100));
                ScoreCounter.instance.playerDiamonds = 10;
                Click(hud.continueButton);
                PlayerLoop.Run(200);
                output.WriteLine("killed " + Gval.playerController.killed + " ex " + PlayerLoop.Exceptions.Count);
                Gval.player.position = new Vector3(400f, 0f, 400f);
                Assert.True(PlayerLoop.RunUntil(() => hud.giveupButton.gameObject.activeInHierarchy, 100));
                Click(hud.giveupButton);
                output.WriteLine("gave up ex " + PlayerLoop.Exceptions.Count);
                Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene || PlayerLoop.Exceptions.Count > 0, 300));
                output.WriteLine("menu " + GloFu.isMenuScene + " ex " + PlayerLoop.Exceptions.Count + " scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                foreach (Enemy e in UnityEngine.Object.FindObjectsOfType<Enemy>()) output.WriteLine("enemy " + e.name + " root " + e.transform.root.name + " active " + e.gameObject.activeInHierarchy + " scene " + e.gameObject.scene.name);
                PlayerLoop.Run(50);
            }
            finally { Dump(); }
        }
    }
}
