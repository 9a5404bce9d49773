/*
 * Restarts the game in place (after a cloud save was restored): instantiated from
 * Resources/Prefabs/Menu/ApplicationReloader, it tears down the persistent menu hierarchy, then
 * closes the database and clears the singletons, loads the boot scene again and stays alive
 * (instance set, so Init skips its logo wait) until Init has run the startup load once more.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class ApplicationReloader : MonoBehaviour
{
    public static ApplicationReloader instance;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator Start()
    {
        yield return null;

        // the database is closed and the singletons are cleared once the menu is torn down: its objects'
        // OnDisable/OnDestroy, run at the end of this frame, still read them (the map's star holders apply a
        // reveal under way and check which levels are unlocked)
        DatabaseEscape database = DatabaseEscape.instance;
        ResLoad resLoad = ResLoad.instance;
        ScoreCounter scoreCounter = ScoreCounter.instance;
        if (MainMenu.instance != null)
            Destroy(MainMenu.instance.gameObject);
        if (GlobalController.instance != null)
            Destroy(GlobalController.instance.gameObject);
        yield return null;

        // destroyed by now, which Unity's == counts as null: the references themselves are checked
        if ((object)database != null)
            database.OnApplicationQuit();
        if ((object)resLoad != null)
            resLoad.clearInstance();
        if ((object)scoreCounter != null)
            scoreCounter.clearInstance();
        MainMenu.instance = null;
        GlobalController.instance = null;
        SceneManager.LoadScene(0);

        while (Init.instance == null)
            yield return null;
        while (Init.instance != null)
            yield return null;

        instance = null;
        Destroy(gameObject);
    }
}
