// The start: runs the game from its first scene (Init) to the main menu, as Unity would, printing each
// Init.LoadProgress step it reaches and the account it loaded; then quits as Unity does
// (OnApplicationQuit), so that the database thread ends.
using System;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Init init = Scenes.LoadFirstScene();
            Init.LoadProgress last = (Init.LoadProgress)(-1);
            bool menu = PlayerLoop.RunUntil(() =>
            {
                if (Init.instance != null && Init.instance.currentProgress != last)
                {
                    last = Init.instance.currentProgress;
                    Console.WriteLine("Init: " + last);
                }
                return Game.MenuShown();
            }, 20000);
            if (menu)
            {
                Console.WriteLine("Main menu shown: " + ProgressPanelsV2.instance.currentMenuScreen);
                DatabaseEscape.Account account = Settings.instance.currentAccount;
                Console.WriteLine("Account: " + account.userID + " " + account.name);
            }
            Application.Quit();
            PlayerLoop.Run(2);
            foreach (Exception e in PlayerLoop.Exceptions) Console.Error.WriteLine(e);
            return menu && PlayerLoop.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
