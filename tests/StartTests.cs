using System;
using System.Collections.Generic;
using System.IO;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The start as examples/Start runs it: Init → scene "init" → database → (the intro cartoon) → main menu.
    public class StartTests : GameTest
    {
        [Fact]
        public void FirstStartCreatesTheAccountAndShowsTheCartoonTheSecondFindsBoth()
        {
            List<Init.LoadProgress> steps = new List<Init.LoadProgress>();
            bool Until(Func<bool> done) { return PlayerLoop.RunUntil(() => { if (Init.instance != null) steps.Add(Init.instance.currentProgress); return done(); }, 3000); }
            Game.Load();
            // the intro cartoon: each page stays until the player taps the screen; the last tap ends it
            Assert.True(Until(() => MainMenu.instance != null && MainMenu.instance.cartoonInstance != null));
            CartoonPage cartoon = MainMenu.instance.cartoonInstance;
            foreach (Transform page in cartoon.pages)
            {
                PlayerLoop.Run(200);
                Assert.True(page.GetComponentInChildren<MeshRenderer>().enabled);
                Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began });
                PlayerLoop.Run(1);
                Input.SetTouches();
            }
            Assert.True(Until(Game.MenuShown));
            Assert.True(cartoon == null);
            Assert.Contains(Init.LoadProgress.DatabaseLoaded, steps);
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.Equal(1L, Settings.instance.currentUserID);
            Game.Quit();
            Assert.Empty(PlayerLoop.Exceptions);

            SQLite db = new SQLite();
            Assert.True(db.open(Directory.GetFiles(dataPath, "*.sqlite")[0]));
            List<object> binds = new List<object> { "cartoonWatched" };
            List<object[]> rows = new List<object[]>();
            Assert.True(db.executeSelect("SELECT a.userID, k.value FROM Accounts a JOIN KeyValueUser k ON k.userID = a.userID WHERE k.key = ?", ref binds, ref rows));
            db.close();
            Assert.Single(rows);
            Assert.Equal(1L, Convert.ToInt64(rows[0][0]));
            Assert.Equal("1", rows[0][1]);

            // the second start loads the same account and, the cartoon watched, goes straight to the map
            Assert.True(Game.Start());
            Assert.False(Game.CartoonShown);
            Assert.Equal(1L, Settings.instance.currentUserID);
        }
    }
}
