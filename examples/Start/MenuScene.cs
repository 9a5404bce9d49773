// Scene "init" as the host builds it: the persistent menu hierarchy under MainMenu, with the game's
// own components and the references between them that a scene file would hold. Objects are made
// inactive and activated at the end, so that every Awake sees its references set, as in Unity; the
// order of the children is the order of the Awake calls (GlobalController comes last).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>What the menu scene holds, for the parts of the host that add the objects of a job.</summary>
    public sealed class MenuContext
    {
        /// <summary>
        /// The root object the menu was built on; its transform is the parent of every object Build
        /// adds.
        /// </summary>
        public GameObject root;
        public MainMenu mainMenu;
        public RectTransform canvas;
        /// <summary>
        /// Found on the canvas after BuildProgressPanels has run, so the job parts get the same
        /// ProgressPanelsV2 whose fields that method filled.
        /// </summary>
        public ProgressPanelsV2 panels;
        /// <summary>
        /// One panel per ProgressPanelsV2.MenuScreen value, indexed by (int)screen;
        /// MenuScene.Unlock reads the CharacterLocked entry to place its unlock button.
        /// </summary>
        public AnimatedMenuElement[] screenPanels;
        public TableMap tableMap;
        /// <summary>
        /// The same controller that Build stores in mainMenu.mapPathController.
        /// </summary>
        public mapPathController mapPaths;
        public Settings settings;
    }

    public static partial class MenuScene
    {
        /// <summary>
        /// The order of the calls matters: ResLoad must exist before BuildMapPaths reads its theme
        /// infos, and BuildProgressPanels must run before the context is made, because it fills
        /// screenPanelsBuilt and the ProgressPanelsV2 that the context looks up.
        /// </summary>
        public static void Build(GameObject root)
        {
            Transform r = root.transform;
            MainMenu mainMenu = root.AddComponent<MainMenu>();

            Settings settings = Add<Settings>("Settings", r);
            // Online.Build may later set the network flags on this same FeatureOnOff object, so
            // the settings and the online part share it.
            settings.features = Asset<FeatureOnOff>("Data/FeatureOnOff");
            Obj("DatabaseEscape", r, typeof(DatabaseEscape));
            // before the notification listeners, which subscribe to it when they are enabled
            Obj("NotificationEventDispatcher", r, typeof(NotificationEventDispatcher));
            BuildResLoad(r);
            BuildAudio(r);

            // cameras and listener
            Camera menuCam = Add<Camera>("MenuCamera", r);
            Camera backgroundCam = Add<Camera>("BackgroundCamera", r);
            Camera characterCam = Add<Camera>("CharacterDisplayCamera", r);
            // The hole quad is a child of the character camera, which is switched off right after,
            // so the quad is inactive too until that camera is enabled.
            Obj("CharacterHole", characterCam.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
            characterCam.gameObject.SetActive(false);
            mainMenu.cameraMainMenu = menuCam.transform;
            mainMenu.backgroundCam = backgroundCam;
            mainMenu.characterDisplayCamera = characterCam.transform;
            mainMenu.audioListener = Obj("AudioListener", r, typeof(AudioListener)).transform;
            // A separate material from the quad's own one above, held by MainMenu.
            mainMenu.matCharacterHole = new Material(Shader.Find("Standard"));
            mainMenu.characterholder = Obj("CharacterHolder", r, typeof(NotificationEventListener)).transform;
            // An empty array, so this listener starts with no notification events to react to.
            mainMenu.characterholder.GetComponent<NotificationEventListener>().MyNotificationEvents = new Loc.ID[0];
            mainMenu.helperholder = Obj("HelperHolder", r).transform;
            TableMap tableMap = BuildTableMap(r);

            // the UI: Hide holds the event system and the menu canvas
            GameObject hide = Obj("Hide", r);
            mainMenu.hide = hide;
            // The event system, its input module and MouseRandomizer share one object under Hide.
            Obj("EventSystem", hide.transform, typeof(EventSystem), typeof(StandaloneInputModule), typeof(MouseRandomizer));
            RectTransform canvas = Ui("MenuCanvas", hide.transform, typeof(Canvas));
            mainMenu.menuCanvas = canvas;
            mainMenu.imageDarken = Ui("Darken", canvas, typeof(RawImage)).GetComponent<RawImage>();
            // Empty placeholders under the canvas for the settings' quality and language choices.
            settings.qualitySelect = Ui("QualitySelect", canvas);
            settings.languageSelect = Ui("LanguageSelect", canvas);
            // The root is passed along because some objects of the progress panels (the character
            // holder and the two backgrounds) go under the root rather than the canvas.
            BuildProgressPanels(r, canvas, tableMap, settings);
            Add<MenuPanels>("MenuPanels", canvas);

            BuildFoxGuide(r);
            // The Network object gets the packet handler and the client before Online.Build, which
            // looks both up with GetComponent and may turn the network features on in settings.
            Online.Build(Obj("Network", r, typeof(PacketHandlerEscape), typeof(Network.NetworkClient)), settings);
            Obj("InputHandler", r, typeof(InputHandler));
            mainMenu.mapPathController = BuildMapPaths(r);

            // screenPanelsBuilt holds the panel array from the BuildProgressPanels call above; a
            // second Build would overwrite it.
            MenuContext c = new MenuContext
            {
                root = root, mainMenu = mainMenu, canvas = canvas, panels = ProgressPanelsV2Of(canvas),
                screenPanels = screenPanelsBuilt, tableMap = tableMap, mapPaths = mainMenu.mapPathController, settings = settings,
            };
            // The four job parts run in this order on the one shared context; a partial method
            // without an implementing declaration is removed by the compiler together with its
            // calls.
            BuildMap(c);
            BuildSelection(c);
            BuildShopAndScreens(c);
            BuildAfterRun(c);

            GameObject global = Obj("GlobalController", r);
            // The tag is set before the components are added, so it is already in place when they
            // are added.
            global.tag = "GlobCont";
            global.AddComponent<ScoreCounter>();
            GlobalController gc = global.AddComponent<GlobalController>();
            // The SDK listener object is a separate child of the root, and the controller only
            // keeps a reference to it.
            gc.myGamezSDK = Obj("MyGamezSDK", r, typeof(MySDKListener));
        }

        // The objects of the menu jobs, each part in its own file (MenuScene.<part>.cs).
        static partial void BuildMap(MenuContext c);
        static partial void BuildSelection(MenuContext c);
        static partial void BuildShopAndScreens(MenuContext c);
        static partial void BuildAfterRun(MenuContext c);

        /// <summary>
        /// Written only by BuildProgressPanels and read when the context is made in Build.
        /// </summary>
        static AnimatedMenuElement[] screenPanelsBuilt;
        /// <summary>
        /// includeInactive is true so the component is found even while its object or a parent is
        /// inactive.
        /// </summary>
        static ProgressPanelsV2 ProgressPanelsV2Of(RectTransform canvas) { return canvas.GetComponentInChildren<ProgressPanelsV2>(true); }

        static void BuildResLoad(Transform r)
        {
            ResLoad res = Add<ResLoad>("ResLoad", r);
            // Four themes in a fixed order (Forest, WildWest, Arctic, Oriental); BuildMapPaths and
            // BuildTableMap count on exactly four.
            res.themeInfos = new[]
            {
                Asset<ThemeInfo>("Data/ThemeInfo_Forest"), Asset<ThemeInfo>("Data/ThemeInfo_WildWest"),
                Asset<ThemeInfo>("Data/ThemeInfo_Arctic"), Asset<ThemeInfo>("Data/ThemeInfo_Oriental"),
            };
            res.CharacterAssets = Asset<CharacterAssets>("Data/CharacterAssets");
            res.generalBoostInfo = Asset<BoostInfoAsset>("Data/GeneralBoostInfo");
            res.achievementsAsset = Asset<Achievements>("Data/Achievements");
            res.accessoryManager = Asset<AccessoryManager>("Data/AccessoryManager");
            res.generalConfigsAsset = Asset<GeneralConfigsAsset>("Data/GeneralConfigsAsset");
            res.globalTypeInfoAsset = Asset<GlobalTypeInfoAsset>("Data/GlobalTypeInfoAsset");
            res.effAssets = Asset<effectsAssets>("Data/effectsAssets");
            res.nativeStringsAsset = Asset<PlatformNativeStringsAsset>("Data/PlatformNativeStringsAsset");
            res.challengesInfoAsset = Asset<ChallengesInfoAsset>("Data/ChallengesInfoAsset");
            res.levelControllerMenuPrefab = Asset<Transform>("Prefabs/Menu/LevelControllerMenu");
            res.stars = Add<ParticleSystem>("Stars", r);
            // the effects played by name (ResLoad.EspecialEffects): each a burst of particles through its partsysPlayer
            string[] effects = System.Enum.GetNames(typeof(ResLoad.EspecialEffects));
            // One slot per enum name, filled in the order GetNames returns the names, each object
            // named after its name.
            res.specialEffects = new Transform[effects.Length];
            for (int i = 0; i < effects.Length; i++)
            {
                ParticleSystem effect = Add<ParticleSystem>(effects[i], r);
                effect.gameObject.AddComponent<partsysPlayer>().particleSystems = new[] { new partsysPlayer.parSysSettings(10, effect) };
                res.specialEffects[i] = effect.transform;
            }
            res.PrefabKoin = Asset<Transform>("Prefabs/GeneralPrefabs/Koin");
            // effect and text animators: Start clones their parents
            res.EffectAnimators = new[] { Obj("EffectAnimator", Obj("EffectAnimators", r).transform, typeof(Animator), typeof(CS.General.EffectAnimator)) };
            // The text animator carries a mesh renderer, a text mesh and a localization element
            // besides its animator; only the renderer gets a material here.
            res.TextAnimators = new[] { Obj("TextAnimator", Obj("TextAnimators", r).transform, typeof(Animator), typeof(MeshRenderer), typeof(TextMesh), typeof(LocalizationUIElement), typeof(CS.General.EffectAnimator)) };
            res.TextAnimators[0].GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        }

        static void BuildAudio(Transform r)
        {
            GameObject audio = Obj("AudioLoading", r);
            audio.SetActive(false);
            // The three AudioSource children exist before AudioLoading is added, while the object
            // is still inactive, so its Awake at the SetActive(true) below sees them and the mixer
            // and music set in between.
            for (int i = 0; i < 3; i++) Obj("Audio" + i, audio.transform, typeof(AudioSource));
            AudioLoading loading = audio.AddComponent<AudioLoading>();
            // the music mixer asset with the volumes and the pitch that it exposes, and the menu's music
            loading.musicMixer = new UnityEngine.Audio.AudioMixer("musicVol", "effectVol", "musicPitch");
            loading.menuMusic = Asset<AudioClip>("Sounds/Music/Menu");
            audio.SetActive(true);
        }

        static TableMap BuildTableMap(Transform r)
        {
            GameObject go = Obj("TableMap", r);
            // Inactive while it is being built, so the TableMap's Awake runs only at the end, with
            // its camera, bounds and theme arrays set.
            go.SetActive(false);
            TableMap map = go.AddComponent<TableMap>();
            map.myCam = Add<Camera>("MapCamera", go.transform);
            map.myCam.gameObject.AddComponent<RenderTimeCollector>();   // the frame rate for the automatic quality choice (MainMenu.measurePerf)
            // The map camera is placed above and behind the origin at (0, 30, -20).
            map.myCam.transform.position = new Vector3(0f, 30f, -20f);
            map.cameraBoundsParent = Obj("CameraBounds", go.transform).transform;
            // Eight bounds in a grid: x is -50 for even i and 50 for odd i, and z is -45, -15, 15
            // or 45 for i >> 1 from 0 to 3; for example i = 5 gives (50, 0, 15).
            for (int i = 0; i < 8; i++)
                Obj("Bound" + i, map.cameraBoundsParent).transform.position = new Vector3((i & 1) * 100f - 50f, 0f, (i >> 1) * 30f - 45f);
            map.autowanderBoundsParent = Obj("AutowanderBounds", go.transform).transform;
            Obj("Bounds0", map.autowanderBoundsParent, typeof(rangedPosition));
            // One level area and one route controller per theme, indexed 0 to 3 like the ThemeInfo
            // array of ResLoad.
            map.themeLevelAreas = new Transform[4];
            map.themeRouteControllers = new WorldMapRouteController[4];
            for (int i = 0; i < 4; i++)
            {
                map.themeLevelAreas[i] = Obj("ThemeArea" + i, go.transform).transform;
                map.themeRouteControllers[i] = Add<WorldMapRouteController>("Routes" + i, go.transform);
            }
            go.SetActive(true);
            return map;
        }

        static void BuildProgressPanels(Transform r, RectTransform canvas, TableMap tableMap, Settings settings)
        {
            GameObject go = Obj("ProgressPanelsV2", canvas);
            go.SetActive(false);
            ProgressPanelsV2 pp = go.AddComponent<ProgressPanelsV2>();
            pp.tableMap = tableMap;
            pp.settingsPanel = settings;
            // the main header: [1] koins, [2] diamonds, [3] energy (each with its text at 2), [5] level, [6] header text
            pp.MainHeaderIndicator = Ui("MainHeader", canvas);
            // Header0 to Header5 take the indexes 0 to 5 of MainHeaderIndicator; within each, the
            // two children that Children makes come first, then Text at index 2 and Indicator at
            // 3.
            for (int i = 0; i < 6; i++)
            {
                RectTransform h = Ui("Header" + i, pp.MainHeaderIndicator, typeof(AnimatedMenuElement));
                Children(h, 2);
                Text("Text", h);
                Ui("Indicator", h);
            }
            // The level text goes under child 0 of Header5, the level entry of the header.
            Text("LevelText", pp.MainHeaderIndicator.GetChild(5).GetChild(0));
            // Added after the six headers, so the header text sits at index 6 of
            // MainHeaderIndicator.
            Text("HeaderText", pp.MainHeaderIndicator);
            // the header's buttons back to the map and to the screen before
            Clickable("ButtonMap", pp.MainHeaderIndicator, Loc.ID.button_map);
            Clickable("ButtonBack", pp.MainHeaderIndicator, Loc.ID.button_back);
            pp.betaText = Text("BetaText", canvas);
            pp.challengeStarCountHeader = Text("StarCount", Ui("StarHeader", canvas));
            pp.levelUnlockCostText = Text("LevelUnlockCost", canvas);
            pp.characterUnlockCostText = Text("CharacterUnlockCost", canvas);
            pp.FeedView = Ui("FeedView", canvas, typeof(FeedView));
            pp.FeedView.GetComponent<FeedView>().FeedLayout = Ui("FeedLayout", pp.FeedView);
            pp.floatingTextHolder = Ui("FloatingTexts", canvas);
            // The character holder of the panels is made under the root, not under the canvas.
            pp.characterHolder = Obj("CharacterHolderPP", r).transform;
            pp.characterDisplay = Ui("CharacterDisplay", canvas, typeof(AnimatedMenuElement));
            pp.grayscaleMaterial = Asset<Material>("Materials/Grayscale");
            pp.facebookPanel = Ui("FacebookPanel", canvas);
            pp.twitterPanel = Ui("TwitterPanel", canvas);
            pp.ButtonMap_Multiplayer = Ui("ButtonMap_Multiplayer", canvas);
            pp.ButtonMap_UpgradeCharacter = Ui("ButtonMap_UpgradeCharacter", canvas);
            pp.ButtonMap_secondaryboostbutton = Ui("ButtonMap_secondaryboostbutton", canvas);
            pp.ButtonMap_AccessorysButton = Ui("ButtonMap_AccessorysButton", canvas);
            pp.backgroundImages = new[]
            {
                Obj("Background0", r, typeof(MeshRenderer), typeof(AnimatedMenuElement)).GetComponent<AnimatedMenuElement>(),
                Obj("Background1", r, typeof(MeshRenderer), typeof(AnimatedMenuElement)).GetComponent<AnimatedMenuElement>(),
            };
            // Each background gets its own new material, not one shared instance.
            foreach (AnimatedMenuElement b in pp.backgroundImages) b.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            // one AnimatedMenu a menu screen, each showing one panel; allHideableElements hides them all
            int screens = (int)ProgressPanelsV2.MenuScreen.COUNT;
            pp.menuScreens = new AnimatedMenu[screens];
            AnimatedMenuElement[] panels = new AnimatedMenuElement[screens];
            for (int i = 0; i < screens; i++)
            {
                RectTransform screen = Ui("Screen_" + (ProgressPanelsV2.MenuScreen)i, canvas, typeof(AnimatedMenu));
                pp.menuScreens[i] = screen.GetComponent<AnimatedMenu>();
                panels[i] = Ui("Panel", screen, typeof(AnimatedMenuElement)).GetComponent<AnimatedMenuElement>();
                // Every screen's panel starts inactive, to be shown by its own AnimatedMenu.
                panels[i].gameObject.SetActive(false);
            }
            pp.allHideableElements = Ui("AllHideable", canvas, typeof(AnimatedMenu)).GetComponent<AnimatedMenu>();
            // The same array is kept in screenPanelsBuilt, so the hide-all menu and the menu
            // context share one panel array.
            pp.allHideableElements.elements = panels;
            screenPanelsBuilt = panels;
            // the character select screen's panel holds the selection and the info view
            Transform select = panels[(int)ProgressPanelsV2.MenuScreen.CharacterSelect].transform;
            pp.characterSelect = Ui("CharacterSelect", select);
            pp.infoView = Ui("InfoView", select, typeof(InfoView)).GetComponent<InfoView>();
            pp.SelectObjectsPanel = Ui("SelectObjectsPanel", select, typeof(SelectObjectsPanel)).GetComponent<SelectObjectsPanel>();
            go.SetActive(true);
        }

        static void BuildFoxGuide(Transform r)
        {
            GameObject go = Obj("FoxGuide", r);
            // Inactive until the canvas, the fox and its text exist, so foxGuide is added and
            // activated with its children in place.
            go.SetActive(false);
            RectTransform canvas = Ui("FoxCanvas", go.transform, typeof(Canvas));
            Obj("Fox", canvas, typeof(Animator));
            Text("FoxText", canvas);
            go.AddComponent<foxGuide>();
            go.SetActive(true);
        }

        // one path a theme, from the map's start to the theme's level button, drawn dot by dot; the
        // scene holds a copy of each theme's path prefab, which the controller makes anew on a reset
        static mapPathController BuildMapPaths(Transform r)
        {
            GameObject go = Obj("MapPaths", r);
            go.SetActive(false);
            mapPathController paths = go.AddComponent<mapPathController>();
            Transform[] prefabs = new Transform[4];
            // Needs ResLoad already built under the root; includeInactive lets the lookup find it
            // whatever its active state.
            ThemeInfo[] themes = r.GetComponentInChildren<ResLoad>(true).themeInfos;
            // The four prefabs are made inside the PlayerLoop.Assets() scope, which is disposed as
            // soon as the loop ends; the scene copies below are instantiated outside it.
            using (PlayerLoop.Assets())
                for (int t = 0; t < 4; t++) prefabs[t] = MapPath(t, themes[t].levels.Length);
            paths.ForestMapPathPrefab = prefabs[0];
            paths.wildWestMapPathPrefab = prefabs[1];
            paths.ArcticMapPathPrefab = prefabs[2];
            paths.OrientalMapPathPrefab = prefabs[3];
            paths.ThemeMapPath = new Transform[4];
            paths.starIndications = new Transform[4];
            for (int t = 0; t < 4; t++)
            {
                // The copy in the scene is a child of MapPaths, while the prefab itself stays
                // apart from the menu hierarchy.
                paths.ThemeMapPath[t] = Object.Instantiate(prefabs[t], go.transform);
                // The star holders of a theme go under the root, not under MapPaths.
                paths.starIndications[t] = Obj("Stars" + t, r).transform;
                // the stars of each of the theme's levels on the map
                for (int l = 0; l < themes[t].levels.Length; l++) StarHolder(paths.starIndications[t]);
            }
            go.SetActive(true);
            return paths;
        }

        // three dots a level: each level's node is the dot at its button (LevelButtonPosition)
        static Transform MapPath(int t, int levels)
        {
            // No parent, so the prefab object sits outside the menu hierarchy.
            GameObject p = Obj("MapPath" + t, null, typeof(combineMeshesDynamically));
            mapPath path = p.AddComponent<mapPath>();
            // Themes are counted from 1 in ThemeInfo.THEME: t = 0 gives THEME value 1, t = 3 gives
            // value 4.
            path.myTheme = (ThemeInfo.THEME)(t + 1);
            path.pathNodes = new System.Collections.Generic.List<Transform>();
            for (int n = 0; n < 3 * levels; n++)
            {
                GameObject dot = Obj("Dot" + n, p.transform, typeof(MeshFilter), typeof(MeshRenderer));
                // Each theme's path is a straight line along z, offset by 20 in x per theme: dot 4
                // of theme 1 sits at (20, 0, 8).
                dot.transform.localPosition = new Vector3(t * 20f, 0f, n * 2f);
                path.pathNodes.Add(dot.transform);
                // Every third dot, starting at n = 2, is a level node: n = 2 is level 1, n = 5 is
                // level 2, since n / 3 + 1 rounds down; the dot's transform and its world position
                // are stored with it.
                if (n % 3 == 2) path.pathLevelNodePoints.Add(new mapPath.LevelNodeInfo(n, n / 3 + 1, dot.transform, dot.transform.position, dot.transform.position));
            }
            return p.transform;
        }
    }
}
