using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Start;
using UnityEngine;

namespace Tests
{
    /// <summary>A test that runs the game: the start as examples/Start runs it, in a folder of its own.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        protected GameTest() { Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath); }

        /// <summary>Starts the game and runs it to the main menu.</summary>
        protected void StartToMenu()
        {
            if (!Game.Start()) throw new InvalidOperationException("the main menu was not reached");
        }

        /// <summary>Runs frames until what the game waits for from another thread (the database's, the server's) is there:
        /// those threads keep real time, which frames outrun when they catch up after a slow stretch of a busy machine,
        /// so the bound is the seconds both in frames and in real time.</summary>
        protected static bool RunUntil(Func<bool> done, int seconds = 15)
        {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            int frames = 0;
            return PlayerLoop.RunUntil(() => done() || ++frames > seconds * 50 && clock.Elapsed.TotalSeconds > seconds, int.MaxValue) && done();
        }

        /// <summary>Plays the forest's first level from the map until the clock passes the seconds, then the character
        /// falls off the level and the continue offer is declined: GlobalController.gameEnded banks the run.</summary>
        protected static void PlayAndFall(float seconds)
        {
            Assert.True(Levels.Play(0, 0));
            Assert.True(PlayerLoop.RunUntil(() => ScoreCounter.instance.clockedTime >= seconds, (int)(seconds * 50) + 500));
            Gval.player.position = new Vector3(400f, 0f, 400f);
            Assert.True(PlayerLoop.RunUntil(() => Gval.mainCamScript.icons.giveupButton.gameObject.activeInHierarchy, 100));
            Gval.mainCamScript.icons.giveupButton.GetComponent<MouseDownMethodCall>().OnPointerClick(null);
            Assert.True(PlayerLoop.RunUntil(() => GloFu.isMenuScene, 300));
        }

        /// <summary>The rows of the game's database, read as another program would once the game has quit.</summary>
        protected List<object[]> Rows(string sql, params object[] values)
        {
            SQLite db = new SQLite();
            Assert.True(db.open(Directory.GetFiles(dataPath, "*.sqlite")[0]));
            List<object> binds = new List<object>(values);
            List<object[]> rows = new List<object[]>();
            bool ok = db.executeSelect(sql, ref binds, ref rows);
            string error = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(SQLite.sqlite3_errmsg(db._conn));
            db.close();
            Assert.True(ok, sql + ": " + error);
            return rows;
        }

        public virtual void Dispose()
        {
            Game.Quit();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            try { Directory.Delete(dataPath, true); } catch (IOException) { }
        }
    }
}

namespace Tests
{
    static class FirstStatics
    {
        // the game's static fields are taken as they are before any test runs the game's code
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Take() { Game.TakeFirstStatics(); }
    }
}
