// What the host and the tests ask of the running game.
namespace Start
{
    public static class Game
    {
        /// <summary>The start is over: Init is gone, the database is loaded and a menu screen is shown.</summary>
        public static bool MenuShown()
        {
            return Init.instance == null && DatabaseEscape.instance != null && DatabaseEscape.instance.databaseIsLoaded
                && ProgressPanelsV2.instance != null && MainMenu.instance.hide.activeSelf;
        }
    }
}
