// The host's part of the scenes: it builds what the game's scenes hold, with the game's own classes,
// as Unity would load them from the scene files (which are not written). The first scene holds Init
// and its loading screen; scene "init" holds the persistent menu hierarchy.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    public static class Scenes
    {
        public const string Boot = "Boot", Menu = "init";

        /// <summary>Lists the scenes and prefabs, and builds the first scene (on an engine stand-in that Game.Load has reset).</summary>
        public static Init LoadFirstScene()
        {
            // the project's layers (Unity keeps them in the project settings)
            string[] layers = { "Terrain", "Enemy", "Projectile", "Water", "Player", "Ragdoll", "Consumable", "damobj", "Part", "VehicleBody" };
            int[] numbers = { 8, 9, 10, 4, 12, 13, 14, 15, 16, 17 };
            for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(numbers[i], layers[i]);
            SceneManager.BuildSettingsScenes.Clear();
            SceneManager.BuildSettingsScenes.Add(Boot);
            SceneManager.BuildSettingsScenes.Add(Menu);
            Prefabs.Register();
            Levels.Register();
            SceneManager.sceneLoaded += OnSceneLoaded;
            return BuildBoot();
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == Menu) { if (MainMenu.instance == null) BuildMenu(); }
            else if (scene.name == Boot) BuildBoot(); // loaded again by ApplicationReloader
            else Levels.BuildLevel(scene.name);
        }

        // The first scene: Init on an object with a camera, and its loading screen canvas.
        static Init BuildBoot()
        {
            RectTransform canvas = Build.Ui("LoadingCanvas", null, typeof(Canvas));
            canvas.gameObject.SetActive(false);
            Slider slider = Build.Ui("Slider", canvas, typeof(Slider)).GetComponent<Slider>();
            Build.Ui("Background", slider.transform, typeof(Image));
            RectTransform fillArea = Build.Ui("Fill Area", slider.transform);
            Build.Ui("Fill", fillArea, typeof(Image));
            Build.Ui("Handle Slide Area", slider.transform);
            slider.gameObject.SetActive(false);

            GameObject go = Build.Obj("Init", null, typeof(Camera), typeof(AudioListener));
            go.SetActive(false);
            go.tag = "MainCamera";
            Init init = go.AddComponent<Init>();
            init.slider = slider;
            init.backGroundImage = Build.Ui("Background", canvas, typeof(RawImage));
            init.backGroundImage.gameObject.SetActive(false);
            init.logo = Build.Ui("Logo", canvas, typeof(RawImage));
            init.text = Build.Ui("Text", canvas, typeof(Text));
            canvas.gameObject.SetActive(true);
            go.SetActive(true);
            return init;
        }

        // Scene "init": the menu hierarchy under MainMenu, which keeps it from then on.
        static void BuildMenu()
        {
            GameObject root = new GameObject("MainMenu");
            root.SetActive(false);
            MenuScene.Build(root);
            root.SetActive(true);
        }
    }
}
