// Scene "init", the parts of the world map, the settings screen and the notification objects: the
// level buttons of each theme's area with their stars, the road blocks between the themes, the
// chest spots, the hunters' base with its vault explosion, the settings screen's buttons, the
// notification listeners of the header and the feed, and the prefabs these load.
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    public static partial class MenuScene
    {
        /// <summary>The layer of the map's buttons, which InputHandler's menu rays hit (Unity's "UI").</summary>
        public const int MapButtonLayer = 5;

        static partial void BuildMap(MenuContext c)
        {
            Resources.RegisterPrefab("Prefabs/Menu/FloatingText", () => Ui("FloatingText", null, typeof(Text), typeof(LocalizationUIElement), typeof(FloatingText)).gameObject);
            Resources.RegisterPrefab("Prefabs/Menu/NotificationIcon", () => Ui("NotificationIcon", null, typeof(Image)).gameObject);
            Resources.RegisterPrefab("Prefabs/Menu/Templates/NotificationObject", NotificationObjectPrefab);
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Hunters_base", HuntersBasePrefab);

            ResLoad res = c.root.GetComponentInChildren<ResLoad>(true);
            InputHandler input = c.root.GetComponentInChildren<InputHandler>(true);
            input.boostIconLayerMask = input.boostIconLayerMask | (1 << MapButtonLayer);
            BuildMapTable(c, res);
            BuildHuntersBase(c);
            BuildSettingsScreen(c);
            BuildNotifications(c);
            // the map's multiplayer button opens the ghost battles' panel (Prefabs.cs)
            Clickable(c.panels.ButtonMap_Multiplayer.gameObject, Loc.ID.ui_text_multiplayer).gameObject.AddComponent<Image>();
        }

        // Theme t's level l (0-based) on the map: at the end of the theme's path, one row a level.
        public static Vector3 LevelButtonPosition(int t, int l) { return new Vector3(t * 20f, 0f, 4f + l * 6f); }

        static void BuildMapTable(MenuContext c, ResLoad res)
        {
            TableMap map = c.tableMap;
            // the camera looks down on the table from above the four themes; the bounds keep it over the table
            map.myCam.transform.position = new Vector3(30f, 30f, -20f);
            map.myCam.transform.rotation = Quaternion.Euler(60f, 0f, 0f);
            Vector3[] bounds =
            {
                new Vector3(-100f, 0f, -100f), new Vector3(160f, 0f, -100f), new Vector3(30f, 0f, -100f), new Vector3(30f, 0f, 200f),
                new Vector3(30f, 5f, 0f), new Vector3(30f, 80f, 0f), new Vector3(-100f, 0f, 200f), new Vector3(160f, 0f, 200f),
            };
            for (int i = 0; i < 8; i++) map.cameraBoundsParent.GetChild(i).position = bounds[i];

            for (int t = 0; t < 4; t++)
            {
                ThemeInfo theme = res.themeInfos[t];
                int levels = theme.levels.Length;
                map.themeRouteControllers[t].levels = new Transform[levels];
                Transform stars = c.mapPaths.starIndications[t];
                for (int l = 0; l < levels; l++)
                {
                    // the level's button: InputHandler reads "theme,level" from its ObjectGlobalInfo
                    GameObject button = MapButton("level" + (l + 1), map.themeLevelAreas[t], LevelButtonPosition(t, l), "MapLevelModel");
                    button.AddComponent<ObjectGlobalInfo>().stringData = t + "," + l;
                    map.themeRouteControllers[t].levels[l] = button.transform;
                    // the level's stars (MenuScene holds the holders)
                    stars.GetChild(l).position = LevelButtonPosition(t, l);
                }
                // the road block before the theme's first level (none before the first theme)
                if (t > 0) BuildRoadBlock(res, map, t);
            }
            res.currentRoadBlocksInPlace = map.GetComponentsInChildren<RoadBlock>(true);

            using (PlayerLoop.Assets())
            {
                // a locked level's badge: child 1 tells the goals needed; a click on the level bumps it
                GameObject badge = Obj("LevelOpenStarCount", null);
                Obj("Icon", badge.transform, typeof(MeshRenderer));
                GameObject count = Obj("Count", badge.transform, typeof(MeshRenderer), typeof(TextMesh), typeof(LocalizationUIElement));
                count.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
                Listener(badge, Loc.ID.ui_restricted_clicked);
                Indicator(badge, NotificationIndicator.NOTIFICATION_INDICATION_TYPE.UI_BUMP_UP_DOWN_SCALE_CODE);
                c.mapPaths.levelOpenStarCount_prefab = badge.transform;
                c.mapPaths.Worldmap_button_golden_prefab = Obj("WorldmapButtonGolden", null, typeof(MeshRenderer), typeof(MoveObjectToPosition)).transform;
                // the chest: a click opens it (foxGuide → TableMap.chestClicked)
                GameObject chest = MapButton("Chest", null, Vector3.zero, "uib");
                chest.AddComponent<MouseDownMethodCall>().arg2 = Loc.ID.button_worldMap_chest;
                map.ChestPrefab = chest.transform;
            }
            map.chestSpawnAreas = Obj("ChestSpawnAreas", map.transform).transform;
            for (int i = 0; i < 3; i++) Obj("Spot" + i, map.chestSpawnAreas).transform.position = new Vector3(10f + i * 20f, 0f, 12f);
        }

        // The hunters' base, which the catapult's rocks take apart in the levels (EffectCaster), its
        // buildings one a hit, and on the map the same base: shown with the map screen (an element of its
        // AnimatedMenu), so that on each return to the map it shows what is left and, once a run has
        // destroyed it, sends event_vault_explosion; foxGuide plays the vault explosion at its vault.
        static GameObject HuntersBasePrefab()
        {
            GameObject go = new GameObject("Hunters_base");
            Hunters_base b = go.AddComponent<Hunters_base>();
            b.targets = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                b.targets[i] = Obj("Building" + i, go.transform, typeof(MeshRenderer)).transform;
                b.targets[i].localPosition = new Vector3(i * 3f - 4.5f, 0f, 3f);
            }
            b.groundQuad = Obj("GroundQuad", go.transform, typeof(MeshRenderer));
            Obj("Vault", go.transform, typeof(MeshRenderer));
            return go;
        }

        static void BuildHuntersBase(MenuContext c)
        {
            TableMap map = c.tableMap;
            map.huntersBase = ((GameObject)Object.Instantiate(Asset<GameObject>("Prefabs/GeneralPrefabs/Hunters_base"), map.transform)).transform;
            map.huntersBase.name = "HuntersBase";
            map.huntersBase.position = new Vector3(30f, 0f, 30f);
            map.huntersVaultPosition = map.huntersBase.Find("Vault");
            AnimatedMenuElement shown = map.huntersBase.gameObject.AddComponent<AnimatedMenuElement>();
            shown.showPos = shown.hidePos = map.huntersBase.localPosition;
            int levelSelect = (int)ProgressPanelsV2.MenuScreen.LevelSelect;
            c.panels.menuScreens[levelSelect].elements = new[] { c.screenPanels[levelSelect], shown };
            c.panels.allHideableElements.elements = new System.Collections.Generic.List<AnimatedMenuElement>(c.screenPanels) { shown }.ToArray();

            using (PlayerLoop.Assets())
            {
                // the explosion, then the vault's koins and diamonds flying out in effectCount bursts each
                VaultExplosion v = Add<VaultExplosion>("VaultExplosion", null);
                v.explosionEffect = Effect("VaultExplosionEffect", 0.5f);
                v.koinEffect = Effect("VaultKoinEffect", 0.2f);
                v.diamondEffect = Effect("VaultDiamondEffect", 0.2f);
                v.effectCount = 4;
                v.effectSpawnRate = 2f;
                c.root.GetComponentInChildren<foxGuide>(true).vaultExplosionPrefab = v.transform;
            }
        }

        static Transform Effect(string name, float duration)
        {
            ParticleSystem p = Add<ParticleSystem>(name, null);
            p.duration = duration;
            return p.transform;
        }

        static GameObject MapButton(string name, Transform parent, Vector3 position, string tag)
        {
            GameObject go = Obj(name, parent, typeof(BoxCollider), typeof(MeshRenderer));
            go.transform.position = position;
            go.tag = tag;
            go.layer = MapButtonLayer;
            return go;
        }

        static Transform StarHolder(Transform parent)
        {
            GameObject holder = Obj("StarHolder", parent, typeof(ChallengeStarsOnMapHolder));
            for (int i = 0; i < 6; i++) Obj("Star" + i, holder.transform).SetActive(false);
            return holder.transform;
        }

        // Stands on the road into theme t until its first level is open: then it is gone and the theme's
        // character free. A tap shows what clears it; clearing it breaks its two pieces apart.
        static void BuildRoadBlock(ResLoad res, TableMap map, int t)
        {
            GameObject go = MapButton("RoadBlock" + t, map.transform, LevelButtonPosition(t, 0) + new Vector3(-10f, 0f, 0f), "MapLevelModel");
            go.AddComponent<ObjectGlobalInfo>().stringData = t.ToString();
            RoadBlock block = go.AddComponent<RoadBlock>();
            block.opensTheme = (ThemeInfo.THEME)(t + 1);
            block.levelIdToOpen = 1;
            block.opensCharacter = res.themeInfos[t].characters[0].myType;
            block.challengeCompletedToClear = (Gval.CHALLENGETYPE)System.Enum.Parse(typeof(Gval.CHALLENGETYPE), new[] { "DefeatForestBoss", "DefeatDesertBoss", "DefeatArcticBoss" }[t - 1]);
            block.clearedTheme = (ThemeInfo.THEME)t;
            block.clearedThemeLevel = res.themeInfos[t - 1].levels.Length;
            block.roadBlockPeaces = new[] { Obj("Piece0", go.transform, typeof(MeshRenderer)).transform, Obj("Piece1", go.transform, typeof(MeshRenderer)).transform };
        }

        // The settings screen: the button on the map that opens it, and on it the buttons of quality,
        // language, music, effects and camera shake (each with its label) and back.
        static void BuildSettingsScreen(MenuContext c)
        {
            Transform screen = c.screenPanels[(int)ProgressPanelsV2.MenuScreen.ShowSettings].transform;
            Button("ButtonSettings", c.screenPanels[(int)ProgressPanelsV2.MenuScreen.LevelSelect].transform, Loc.ID.button_settings).anchoredPosition = new Vector2(560f, 300f);
            Settings s = c.settings;
            s.qualitySelect.SetParent(screen, false);
            s.languageSelect.SetParent(screen, false);
            SettingButton(s.qualitySelect, Loc.ID.ui_text_quality);
            SettingButton(s.languageSelect, Loc.ID.ui_text_language);
            s.musicSelect = SettingButton(Ui("MusicSelect", screen), Loc.ID.ui_music);
            s.effectsSelect = SettingButton(Ui("EffectsSelect", screen), Loc.ID.ui_effects);
            s.cameraShakeSelect = SettingButton(Ui("CameraShakeSelect", screen), Loc.ID.button_togglecamerashake);
            Button("ButtonBack", screen, Loc.ID.button_back);
        }

        static Transform SettingButton(Transform t, Loc.ID ev)
        {
            t.gameObject.AddComponent<MouseDownMethodCall>().arg2 = ev;
            Text("Label", t);
            return t;
        }

        static RectTransform Button(string name, Transform parent, Loc.ID ev)
        {
            RectTransform b = Ui(name, parent, typeof(Image), typeof(MouseDownMethodCall));
            b.GetComponent<MouseDownMethodCall>().arg2 = ev;
            return b;
        }

        // The menu's notification listeners: the goals header shows "!" while a goal reward waits, the
        // koin and diamond counters show what was gained or lost, the level counter bumps, and the
        // feed gets a tile for each client-side event (unlocks, offers).
        static void BuildNotifications(MenuContext c)
        {
            ProgressPanelsV2 pp = c.panels;
            GameObject goals = pp.challengeStarCountHeader.transform.parent.gameObject;
            Listener(goals, Loc.ID.ui_text_claim);
            goals.AddComponent<NotificationCreator>().myNotificationType = NotificationCreator.NOTIFICATION_CREATION_TYPE.UI_GENERAL_NOTIFICATION_IMAGE;
            Listener(pp.MainHeaderIndicator.GetChild(1).gameObject, Loc.ID.shop_koin_1, Loc.ID.event_koins_lost);
            Indicator(pp.MainHeaderIndicator.GetChild(1).gameObject, NotificationIndicator.NOTIFICATION_INDICATION_TYPE.UI_FLOATINGTEXT);
            Listener(pp.MainHeaderIndicator.GetChild(2).gameObject, Loc.ID.shop_diamond_1, Loc.ID.event_diamonds_lost);
            Indicator(pp.MainHeaderIndicator.GetChild(2).gameObject, NotificationIndicator.NOTIFICATION_INDICATION_TYPE.UI_FLOATINGTEXT);
            Listener(pp.MainHeaderIndicator.GetChild(5).gameObject, Loc.ID.ui_level_up);
            Indicator(pp.MainHeaderIndicator.GetChild(5).gameObject, NotificationIndicator.NOTIFICATION_INDICATION_TYPE.UI_BUMP_UP_DOWN_SCALE_CODE);
            FeedView feed = pp.FeedView.GetComponent<FeedView>();
            Listener(feed.gameObject, Loc.ID.event_clientside);
            NotificationCreator tiles = feed.gameObject.AddComponent<NotificationCreator>();
            tiles.myNotificationType = NotificationCreator.NOTIFICATION_CREATION_TYPE.UI_CLIENTSIDE_EVENT;
            tiles.objects = new Transform[] { feed.FeedLayout };
        }

        static void Listener(GameObject go, params Loc.ID[] events)
        {
            go.AddComponent<NotificationEventListener>().MyNotificationEvents = events;
        }

        static void Indicator(GameObject go, NotificationIndicator.NOTIFICATION_INDICATION_TYPE type)
        {
            NotificationIndicator n = go.AddComponent<NotificationIndicator>();
            n.myNotificationType = type;
            n.objects = new[] { go.transform };
            n.effectValue = go.transform.localScale * 1.3f;
        }

        // A feed tile: its image, its text, and the click that foxGuide turns into the tile's action.
        static GameObject NotificationObjectPrefab()
        {
            RectTransform tile = Ui("NotificationObject", null, typeof(MouseDownMethodCall), typeof(NotificationObject));
            tile.GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.event_clientside;
            NotificationObject n = tile.GetComponent<NotificationObject>();
            Ui("Background", tile, typeof(Image));
            n.indicationImage = Ui("Icon", tile, typeof(Image)).GetComponent<Image>();
            n.indicationText = Text("Text", tile);
            return tile.gameObject;
        }
    }
}
