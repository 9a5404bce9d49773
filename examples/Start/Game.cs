// What the host and the tests do with the running game: start it from its first scene as Unity would,
// run its frames until the main menu is shown, and quit it as Unity does.
using System;
using UnityEngine;

namespace Start
{
    public static class Game
    {
        /// <summary>Whether the last start showed the intro cartoon (a first run does).</summary>
        public static bool CartoonShown { get; private set; }

        /// <summary>Loads the first scene and runs frames until the main menu is shown (false if it is not within a minute).</summary>
        public static bool Start(Action<Init.LoadProgress> onProgress = null)
        {
            Scenes.LoadFirstScene();
            Init.LoadProgress last = (Init.LoadProgress)(-1);
            CartoonShown = false;
            return PlayerLoop.RunUntil(() =>
            {
                if (MainMenu.instance != null && MainMenu.instance.cartoonInstance != null) CartoonShown = true;
                if (Init.instance != null && Init.instance.currentProgress != last)
                {
                    last = Init.instance.currentProgress;
                    onProgress?.Invoke(last);
                }
                return MenuShown();
            }, 3000);
        }

        /// <summary>The start is over: Init is gone, the database is loaded and a menu screen other than the cartoon is shown.</summary>
        public static bool MenuShown()
        {
            return Init.instance == null && DatabaseEscape.instance != null && DatabaseEscape.instance.databaseIsLoaded
                && ProgressPanelsV2.instance != null && MainMenu.instance.hide.activeSelf && MainMenu.instance.cartoonInstance == null
                && ProgressPanelsV2.instance.currentMenuScreen != ProgressPanelsV2.MenuScreen.Cartoon;
        }

        /// <summary>Quits as Unity does: OnApplicationQuit is sent (the database thread ends) and every object is destroyed.</summary>
        public static void Quit()
        {
            Application.Quit();
            PlayerLoop.Run(1);
        }
    }
}
