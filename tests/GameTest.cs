using System;
using System.IO;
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
