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

        [Fact]
        public void Scratch()
        {
            StartToMenu();
            try
            {
                Assert.True(Levels.Play(0, 0));
                Assert.True(PlayerLoop.RunUntil(() => ResLoad.instance.activeEnemies.Count > 0, 300));
                ObjectGlobalInfo hunter = ResLoad.instance.activeEnemies[0];
                output.WriteLine("hunter at " + hunter.transform.position + " player " + Gval.player.position);
                PlayerLoop.Run(150);
                foreach (ProjectileController p in UnityEngine.Object.FindObjectsOfType<ProjectileController>())
                    output.WriteLine("arrow " + p.transform.position + " fired " + p.timeSinceFired + " by " + p.shotBy + " v " + p.GetComponent<Rigidbody>().velocity);
            }
            finally { Dump(); }
        }
    }
}
