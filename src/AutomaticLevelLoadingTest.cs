/*
 * Automatic routine test (FeatureOnOff.AutomaticRoutineTesting): once the database is loaded it
 * plays every level in turn from the main menu, stays in it for a while (unless the run ends first),
 * ends the run as the game does and goes on with the next level, so that crashes and leaks across level loads show up.
 */
using UnityEngine;
using System.Collections;

public class AutomaticLevelLoadingTest : MonoBehaviour
{
    private const float secondsInMenu = 3f;
    private const float secondsInLevel = 30f;

    private int themeIndex;
    private int levelIndex;

    IEnumerator Start()
    {
        while (DatabaseEscape.instance == null || !DatabaseEscape.instance.databaseIsLoaded)
            yield return null;

        while (true)
        {
            while (!GloFu.isMenuScene || MainMenu.instance.isLoadingLevel)
                yield return null;
            yield return new WaitForSeconds(secondsInMenu);

            ThemeInfo[] themes = ResLoad.instance.themeInfos;
            ProgressPanelsV2.instance.selectedThemeIndex = themeIndex;
            ProgressPanelsV2.instance.selectedLevelIndex = levelIndex;
            GlobalController.currentThemeIndexValue = themeIndex;
            GlobalController.currentLevelIndexValue = levelIndex;
            GlobalController.currentGameMode = GlobalController.GAMEMODE.GAMEMODE_NORMAL;
            MainMenu.instance.LoadLevel(themes[themeIndex].levels[levelIndex].sceneName);

            levelIndex++;
            if (levelIndex >= themes[themeIndex].levels.Length)
            {
                levelIndex = 0;
                themeIndex = (themeIndex + 1) % themes.Length;
            }

            while (GloFu.isMenuScene || MainMenu.instance.isLoadingLevel)
                yield return null;
            float played = 0;
            while (played < secondsInLevel && !GloFu.isMenuScene)
            {
                played += Time.deltaTime;
                yield return null;
            }
            if (!GloFu.isMenuScene)
                GlobalController.instance.gameEnded(false);
        }
    }
}
