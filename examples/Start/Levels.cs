// The level scenes as the host builds them. Every level that a ThemeInfo asset lists is a scene of
// the build settings, named by its sceneName; when the game loads one, the host builds what the scene
// holds with the game's own classes: the ground, GGval with its audio objects, the in-game camera
// ("Main Camera Pers" with HospitalMainCamera, under the cameraShake rig) and the LevelController
// tagged "LC" with its theme and sounds. LevelController.Awake then brings in the selected
// character and the MainController prefab (Prefabs.Levels.cs). The scene is built inactive and
// activated at the end, so that every Awake finds the whole scene, as in Unity. Parts of the host add
// the objects of their jobs through the hooks below, each in its own file (Levels.<part>.cs).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using static Start.Build;

namespace Start
{
    /// <summary>What a level scene holds, for the parts of the host that add the objects of a job.</summary>
    public sealed class LevelContext
    {
        public string scene;
        public ThemeInfo theme;
        public ThemeInfo.LevelID level;
        public int themeIndex, levelIndex;          // 0-based, as ResLoad.themeInfos and ThemeInfo.levels
        public GameObject root;                     // the scene's objects, activated when all are built
        public LevelController levelController;     // tagged "LC", at the player's start
        public Transform ground;                    // layer Terrain, tagged "Terrain", top at y = 0
        public cameraShake cameraRig;               // moves the camera (HospitalMainCamera's position)
        public HospitalMainCamera mainCamera;       // on "Main Camera Pers", tagged "MainCamera"
        public SceneAudioFiles sounds;              // the clips ResLoad loads for the level
    }

    public static partial class Levels
    {
        public const int TerrainLayer = 8;
        // GloFu.isMenuScene counts this build index as a menu scene: no level may have it
        const int MenuSceneIndex = 20;

        // The objects of the level jobs, each part in its own file (Levels.<part>.cs); called in this
        // order while the scene is built, before it is activated.
        static partial void BuildGameplay(LevelContext c);
        static partial void BuildHazards(LevelContext c);
        static partial void BuildBoss(LevelContext c);

        /// <summary>
        /// Adds the scene of every level of the ThemeInfo assets to the build settings, in theme order,
        /// and links the character prefabs to their data (Prefabs.Levels.cs).
        /// </summary>
        public static void Register()
        {
            foreach (CharacterInfoAsset character in Asset<CharacterAssets>("Data/CharacterAssets").characters)
                if (character.myPrefab != null) character.myPrefab.GetComponent<ObjectGlobalInfo>().myCharacterInfo = character;
            List<ThemeInfo> themes = new List<ThemeInfo>(Resources.LoadAll<ThemeInfo>("Data"));
            themes.Sort((a, b) => a.theme.CompareTo(b.theme));
            foreach (ThemeInfo theme in themes)
                foreach (ThemeInfo.LevelID level in theme.levels)
                {
                    if (SceneManager.BuildSettingsScenes.Count == MenuSceneIndex)
                        SceneManager.BuildSettingsScenes.Add("menu" + MenuSceneIndex);
                    SceneManager.BuildSettingsScenes.Add(level.sceneName);
                }
        }

        /// <summary>Builds what a level scene holds (nothing for a scene that no level names).</summary>
        public static void BuildLevel(string scene)
        {
            LevelContext c = Find(scene);
            if (c == null) return;
            c.root = new GameObject(scene);
            c.root.SetActive(false);
            Transform r = c.root.transform;

            GameObject ground = Obj("Terrain", r, typeof(BoxCollider));
            ground.layer = TerrainLayer;
            ground.tag = "Terrain";
            ground.transform.position = new Vector3(0f, -1f, 0f);
            ground.GetComponent<BoxCollider>().size = new Vector3(500f, 2f, 500f);
            c.ground = ground.transform;

            // GloFu starts the level's actions; GGval finds the yell text and the audio sources the effects play on
            Obj("GloFu", r, typeof(GloFu));
            Obj("se_yeargh", r);
            GameObject audio = Obj("AudioObjects", r, typeof(GGval));
            for (int i = 0; i < 4; i++) Obj("AudioObject" + i, audio.transform, typeof(AudioSource)).tag = "AudioObject";

            // the in-game camera looks down on the level from the rig, which follows the player
            c.cameraRig = Add<cameraShake>("CameraRig", r);
            c.cameraRig.transform.position = new Vector3(-5f, 20f, -10f);
            GameObject cam = Obj("Main Camera Pers", c.cameraRig.transform, typeof(Camera), typeof(AudioListener));
            cam.tag = "MainCamera";
            c.mainCamera = cam.AddComponent<HospitalMainCamera>();
            c.mainCamera.startPanPosition = Obj("StartPanPosition", r).transform;
            c.mainCamera.startPanPosition.rotation = Quaternion.Euler(60f, 0f, 0f);
            c.mainCamera.sun = Obj("Sun", r, typeof(Light)).transform;

            GameObject lc = Obj("LevelController", r, typeof(SceneAudioFiles));
            lc.tag = "LC";
            c.sounds = lc.GetComponent<SceneAudioFiles>();
            c.sounds.sceneAudioClips = SceneSounds(c.theme);
            c.levelController = lc.AddComponent<LevelController>();
            c.levelController.LevelID = c.level.levelID;
            c.levelController.myThemInfo = c.theme;
            c.levelController.sceneAudioFileAsset = c.sounds;
            c.levelController.layerMask = 1 << TerrainLayer;
            c.levelController.characterStartPositions = new Transform[0];
            c.levelController.extraTransforms = new Transform[0];

            BuildGoalProps(c);
            BuildGameplay(c);
            BuildHazards(c);
            BuildBoss(c);
            c.root.SetActive(true);
            c.cameraRig.transform.SetParent(null, true);   // a root of the scene, as in Unity: the camera's root is the rig
        }

        // The theme and level whose sceneName this is, as the menu's ResLoad holds them.
        static LevelContext Find(string scene)
        {
            if (ResLoad.instance == null) return null;
            ThemeInfo[] themes = ResLoad.instance.themeInfos;
            for (int t = 0; t < themes.Length; t++)
                for (int l = 0; l < themes[t].levels.Length; l++)
                    if (themes[t].levels[l].sceneName == scene)
                        return new LevelContext { scene = scene, theme = themes[t], level = themes[t].levels[l], themeIndex = t, levelIndex = l };
            return null;
        }

        // The clips ResLoad preloads for the level: the theme characters' voices, the theme's ambience
        // and the sounds of the run.
        static ResLoad.SOUNDEFFCLIPS[] SceneSounds(ThemeInfo theme)
        {
            List<ResLoad.SOUNDEFFCLIPS> clips = new List<ResLoad.SOUNDEFFCLIPS>();
            foreach (CharacterInfoAsset character in theme.characters)
                if (!clips.Contains(character.startSound)) clips.Add(character.startSound);
            clips.Add(theme.theme == ThemeInfo.THEME.FOREST ? ResLoad.SOUNDEFFCLIPS.map_ambient_forest
                : theme.theme == ThemeInfo.THEME.WILDWEST ? ResLoad.SOUNDEFFCLIPS.map_ambient_wildwest : ResLoad.SOUNDEFFCLIPS.map_ambient_arctic);
            clips.AddRange(new[]
            {
                ResLoad.SOUNDEFFCLIPS.game_char_death, ResLoad.SOUNDEFFCLIPS.game_char_gethit_01, ResLoad.SOUNDEFFCLIPS.game_char_gethit_02,
                ResLoad.SOUNDEFFCLIPS.game_effect_challengecompleted, ResLoad.SOUNDEFFCLIPS.game_effect_boostactivation,
                ResLoad.SOUNDEFFCLIPS.game_effect_koinget, ResLoad.SOUNDEFFCLIPS.game_effect_jump, ResLoad.SOUNDEFFCLIPS.game_hpget,
                ResLoad.SOUNDEFFCLIPS.game_hit_bump01, ResLoad.SOUNDEFFCLIPS.game_smackdown,
            });
            return clips.ToArray();
        }

        /// <summary>
        /// Plays a level as the player does from the map: a finger taps the level's node where the map's
        /// camera shows it (the character select screen opens), a click on its start button sends
        /// button_start, the level loads and its countdown and the camera's start pan run; when the
        /// character's animator would leave its start idle for the run state, the host plays that state,
        /// and the frames run until the clock runs (MainController.doneStartWait). False if the level
        /// does not get there.
        /// </summary>
        public static bool Play(int themeIndex, int levelIndex)
        {
            if (!Select(themeIndex, levelIndex)) return false;
            ClickStart();
            return RunUntilRunning();
        }

        /// <summary>Taps the level's node on the map; false if its character select screen does not open.</summary>
        public static bool Select(int themeIndex, int levelIndex)
        {
            Tap(MenuScene.LevelButtonPosition(themeIndex, levelIndex));
            return PlayerLoop.RunUntil(() => ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.CharacterSelect, 100);
        }

        /// <summary>In the loadout, taps the helpers' button, then the helper in their list.</summary>
        public static void ChooseHelper(Gval.GLOBALTYPE helper)
        {
            SelectObjectsPanel loadout = ProgressPanelsV2.instance.SelectObjectsPanel;
            Click(loadout.helperSelect);
            Click(System.Array.Find(loadout.items.GetComponentsInChildren<SelectionItemTemplate>(), item => item.globalType == helper));
        }

        /// <summary>A click on a UI element, as the EventSystem sends it, and the frames that follow.</summary>
        public static void Click(Component c)
        {
            ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            PlayerLoop.Run(5);
        }

        /// <summary>A finger's tap on a point of the world, as the active camera shows it.</summary>
        public static void Tap(Vector3 world)
        {
            Vector2 p = GlobalController.activeCamera.GetComponent<Camera>().WorldToScreenPoint(world);
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                Input.SetTouches(new Touch { fingerId = 0, position = p, phase = phase });
                PlayerLoop.Run(1);
            }
            Input.SetTouches();
            PlayerLoop.Run(1);
        }

        /// <summary>Clicks the character select screen's start button (it sends button_start).</summary>
        public static void ClickStart()
        {
            ExecuteEvents.Execute(ProgressPanelsV2.instance.infoView.continueButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Runs the frames of a level that is loading or counting down until the clock runs.</summary>
        public static bool RunUntilRunning()
        {
            if (!PlayerLoop.RunUntil(() => Gval.mainContScript != null && !GloFu.isMenuScene && Gval.mainCamScript.startUpDone
                && !Gval.playerController.anim.GetBool("idle"), 1000)) return false;
            Gval.playerController.anim.Play("run");
            return PlayerLoop.RunUntil(() => Gval.mainContScript.doneStartWait, 100);
        }
    }
}
