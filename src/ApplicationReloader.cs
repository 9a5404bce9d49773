/*
 * Restarts the game in place (after a cloud save was restored): instantiated from
 * Resources/Prefabs/Menu/ApplicationReloader, it closes the database, tears down the persistent
 * menu hierarchy and the singletons, loads the boot scene again and stays alive (instance set, so
 * Init skips its logo wait) until Init has run the startup load once more.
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

        if (DatabaseEscape.instance != null)
            DatabaseEscape.instance.OnApplicationQuit();
        if (ResLoad.instance != null)
            ResLoad.instance.clearInstance();
        if (ScoreCounter.instance != null)
            ScoreCounter.instance.clearInstance();
        if (MainMenu.instance != null)
        {
            Destroy(MainMenu.instance.gameObject);
            MainMenu.instance = null;
        }
        if (GlobalController.instance != null)
        {
            Destroy(GlobalController.instance.gameObject);
            GlobalController.instance = null;
        }
        yield return null;

        SceneManager.LoadScene(0);

        while (Init.instance == null)
            yield return null;
        while (Init.instance != null)
            yield return null;

        instance = null;
        Destroy(gameObject);
    }
}
