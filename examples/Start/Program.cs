// The start: runs the game from its first scene (Init) to the main menu, as Unity would, printing each
// Init.LoadProgress step it reaches and the account it loaded; then quits as Unity does, so that the
// database thread ends.
using System;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool menu = Game.Start(step => Console.WriteLine("Init: " + step));
            if (menu)
            {
                if (Game.CartoonShown) Console.WriteLine("Intro cartoon shown");
                Console.WriteLine("Main menu shown: " + ProgressPanelsV2.instance.currentMenuScreen);
                Online.WaitForLogin();
                DatabaseEscape.Account account = Settings.instance.currentAccount;
                Console.WriteLine("Account: " + account.userID + " " + account.name);
            }
            else Console.WriteLine("The main menu was not reached.");
            Game.Quit();
            return menu && PlayerLoop.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
