// The prefabs of the levels, built by the host as Unity would load them from the prefab files: the
// MainController that LevelController.Awake brings in, the characters the CharacterInfoAssets name,
// the in-game HUD (MainCameraIcons, under the camera), the goal tip, the theme buff, koins, the koin
// magnet, the effects the effectsAssets data names, the hat the accessory data names and the pause panel.
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    public static partial class Prefabs
    {
        public const int PlayerLayer = 12, UiButtonLayer = 5;

        static partial void RegisterLevelPrefabs()
        {
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/MainController", () => Obj("MainController", null, typeof(ObjectAnimator), typeof(MainController), typeof(Gval), typeof(RandomEventManager)));
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/GoalHighlightTip", () => Obj("GoalHighlightTip", null, typeof(MeshRenderer), typeof(PingPongPosition)));
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/MainCameraIcons", MainCameraIcons);
            foreach (string name in new[] { "Bear", "Bison", "Walrus", "Panda", "Moose", "Fox" })
            {
                string character = "Character_" + name;
                Resources.RegisterPrefab("Prefabs/Characters/" + character, () => PlayerCharacter(character));
                Resources.RegisterPrefab("Prefabs/Ragdolls/" + character + "_ragdoll", () => Ragdoll(character));
            }
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/ThemeBuff", () => Obj("ThemeBuff", null));
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Koin", Koin);
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Magnet", () =>
            {
                GameObject go = Obj("Magnet", null, typeof(ObjectGlobalInfo), typeof(onDestroyEffect), typeof(MeshRenderer), typeof(magnet));
                go.GetComponent<ObjectGlobalInfo>().globalType = Gval.GLOBALTYPE.Boost_general_koinMagnet;
                return go;
            });
            foreach (string effect in new[] { "LevelOpenEffect", "CharacterUnlockedEffect", "ButtonFlash", "ReviveAreaEffect", "BoomEffect", "BigboomEffect" })
            {
                string name = effect;
                Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Effects/" + name, () => Obj(name, null));
            }
            foreach (string effect in new[] { "HealthGetEffect_Red", "HealthGetEffect_Yellow", "BossSweatEffect" })
            {
                string name = effect;
                Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Effects/" + name, () => Obj(name, null, typeof(ParticleSystem)));
            }
            Resources.RegisterPrefab("Prefabs/Menu/Panels/PausePanel", PausePanel);
        }

        static Material Mat() { return new Material(Shader.Find("Unlit/Texture")); }

        static T Rendered<T>(string name, Transform parent) where T : Renderer
        {
            T r = Add<T>(name, parent);
            if (!(r is SpriteRenderer)) r.sharedMaterial = Mat();
            return r;
        }

        // A player character: the model (child 0), the point an item rides on, the collider enemies
        // shoot at, the collider whose contacts hurt ("killcheck") and the head an accessory sits on. Its
        // ObjectGlobalInfo refers to its CharacterInfoAsset, which refers back to the prefab: the host
        // links the two once the data is loaded (Levels.Register). The animator controller has the
        // character's parameters; its start idle and run states are left to the host (Levels.RunUntilRunning).
        static GameObject PlayerCharacter(string name)
        {
            GameObject go = new GameObject(name);
            go.tag = "Player";
            go.layer = PlayerLayer;
            ObjectGlobalInfo info = go.AddComponent<ObjectGlobalInfo>();
            info.myModel = Rendered<SkinnedMeshRenderer>("Model", go.transform);
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(BoostClips(go), null, new[]
            {
                new AnimatorControllerParameter { name = "idle", type = AnimatorControllerParameterType.Bool },
                new AnimatorControllerParameter { name = "walkspeed", type = AnimatorControllerParameterType.Float },
                new AnimatorControllerParameter { name = "turning", type = AnimatorControllerParameterType.Float },
                new AnimatorControllerParameter { name = "skipsidle", type = AnimatorControllerParameterType.Trigger },
            });
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.drag = 1f;
            body.mass = 300f;   // the forward force, speed × drag × 300 (MainCharacterController), gives the character its speed
            go.AddComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
            MainCharacterController controller = go.AddComponent<MainCharacterController>();
            controller.terrainMask = 1 << Levels.TerrainLayer;
            controller.ridePoint = Obj("RidePoint", go.transform).transform;
            controller.ridePoint.localPosition = new Vector3(0f, 2f, 0f);
            controller.shootTarget = Add<BoxCollider>("ShootTarget", go.transform);
            controller.shootTarget.isTrigger = true;
            controller.centerLocal = new Vector3(0f, 1f, 0f);
            Add<BoxCollider>("KillCheck", go.transform).tag = "killcheck";
            go.AddComponent<Boost>();
            go.AddComponent<AccessoryEquipper>();
            Obj("Head", go.transform).tag = "Accessory_HEAD";
            return go;
        }

        // What a character turns into when it is knocked out (GGval finds it by the name
        // "<GLOBALTYPE>_ragdoll"): the skinned mesh (child 0) and the bones (child 1: spine, head).
        static GameObject Ragdoll(string character)
        {
            GameObject go = new GameObject(character + "_ragdoll");
            go.layer = 13;   // Ragdoll
            ObjectGlobalInfo info = go.AddComponent<ObjectGlobalInfo>();
            info.globalType = (Gval.GLOBALTYPE)System.Enum.Parse(typeof(Gval.GLOBALTYPE), character);
            info.myPoolType = Gval.POOLTYPE.Ragdoll;
            Rendered<SkinnedMeshRenderer>("Mesh", go.transform);
            info.spine = Obj("Spine", Obj("Bones", go.transform).transform, typeof(Rigidbody), typeof(BoxCollider)).transform;
            info.head = Obj("Head", info.spine, typeof(Rigidbody), typeof(BoxCollider)).transform;
            info.head.localPosition = new Vector3(0f, 1f, 0f);
            info.bones.Add(info.spine);
            info.bones.Add(info.head);
            return go;
        }

        static GameObject Koin()
        {
            GameObject go = Obj("Koin", null, typeof(ObjectGlobalInfo), typeof(Rigidbody), typeof(BoxCollider), typeof(Koin));
            go.GetComponent<ObjectGlobalInfo>().globalType = Gval.GLOBALTYPE.Koin;
            go.GetComponent<ObjectGlobalInfo>().myPoolType = Gval.POOLTYPE.Koin;
            go.layer = 14;   // Consumable
            Rendered<MeshRenderer>("Model", go.transform);
            return go;
        }

        // A HUD element keeps its place on the screen: x, y in the camera's viewport, 1.5 in front of it.
        static T Placed<T>(T element, float x, float y) where T : Component
        {
            element.gameObject.AddComponent<NonCanvasUIElement>().originalScreenPos = new Vector3(x, y, 1.5f);
            return element;
        }

        // A HUD button: a small collider on the layer InputHandler's touches test, tagged "uib", clicked
        // through MouseDownMethodCall, which sends its event to the fox guide.
        static Transform HudButton(string name, Transform parent, Loc.ID ev)
        {
            GameObject go = Obj(name, parent, typeof(BoxCollider));
            go.GetComponent<BoxCollider>().size = new Vector3(0.15f, 0.15f, 0.05f);
            go.tag = "uib";
            go.layer = UiButtonLayer;
            go.AddComponent<MouseDownMethodCall>().arg2 = ev;
            return go.transform;
        }

        // The in-game HUD, parented under the camera by HospitalMainCamera.Start: the fog over the
        // view, the health meter, the boss card and bar, the turn arrows, the goal (its icon with the
        // progress and description texts, the completion animation), the floating goal text, the
        // pause, give-up and continue buttons, the two boost buttons and the clock.
        static GameObject MainCameraIcons()
        {
            GameObject go = new GameObject("MainCameraIcons");
            MainCameraIcons icons = go.AddComponent<MainCameraIcons>();
            icons.atlasManager = go.AddComponent<AutoAtlasManager>();
            Transform t = go.transform;

            MeshRenderer fog = Rendered<MeshRenderer>("Fog", t);
            fog.transform.localPosition = new Vector3(0f, 0f, 2f);
            icons.fog = fog.transform;
            icons.fogMaterial = fog.sharedMaterial;
            icons.face = Rendered<SpriteRenderer>("Face", t);
            Placed(icons.face, 0.08f, 0.9f);
            icons.bossIcons = Placed(Obj("BossIcons", t).transform, 0.5f, 0.9f);
            Rendered<SpriteRenderer>("BossCard", icons.bossIcons);
            icons.hpBarBoss = Rendered<MeshRenderer>("BossHp", icons.bossIcons);
            icons.leftArrowIndication = Placed(Rendered<SpriteRenderer>("LeftArrow", t), 0.25f, 0.5f).transform;
            icons.rightArrowIndication = Placed(Rendered<SpriteRenderer>("RightArrow", t), 0.75f, 0.5f).transform;
            icons.middleLineIndication = Obj("MiddleLine", t).transform;
            foreach (Transform arrow in new[] { icons.leftArrowIndication, icons.rightArrowIndication }) arrow.gameObject.SetActive(false);

            // the goal: GoalProgressIcons/Goal (the completion animation)/Icon/Texts/{Progress, Description}
            icons.goalProgressIcons = Placed(Obj("GoalProgressIcons", t).transform, 0.3f, 0.9f);
            Animation goalAnim = Add<Animation>("Goal", icons.goalProgressIcons);
            goalAnim.playAutomatically = false;
            goalAnim.AddClip(new AnimationClip { name = "Game_Goal_Completion", length = 1f }, "Game_Goal_Completion");
            Transform goalIcon = Obj("Icon", goalAnim.transform).transform;
            Obj("Background", goalIcon);
            Obj("Frame", goalIcon);
            Transform goalTexts = Obj("Texts", goalIcon).transform;
            Text("Progress", goalTexts);
            Text("Description", goalTexts);
            icons.goalDoneEffect = Add<ParticleSystem>("GoalDoneEffect", t);
            icons.goalDoneEffect.playOnAwake = false;
            icons.goalInfo = Placed(Text("GoalInfo", t).transform, 0.5f, 0.7f);
            icons.goalInfo.gameObject.AddComponent<FloatingText_ingame>();
            MeshRenderer goalBar = Rendered<MeshRenderer>("GoalBar", t);
            icons.goalSpriteBatcher = goalBar.gameObject.AddComponent<SpriteBatcher>();

            icons.pauseButton = Placed(HudButton("PauseButton", t, Loc.ID.ui_paused), 0.95f, 0.9f);
            icons.giveupButton = Placed(HudButton("GiveUpButton", t, Loc.ID.event_giveup_game), 0.35f, 0.4f);
            icons.continueButton = Placed(HudButton("ContinueButton", t, Loc.ID.event_continuegame), 0.65f, 0.4f);
            for (int i = 0; i < 4; i++) Obj("Part" + i, icons.continueButton);
            Text("Price", icons.continueButton);
            icons.giveupButton.gameObject.SetActive(false);
            icons.continueButton.gameObject.SetActive(false);
            icons.continueTimerSprite = Rendered<MeshRenderer>("ContinueTimer", icons.continueButton);
            icons.battleBar = Levels.BattleBar(t);   // (Levels.Gameplay.cs)

            SpriteRenderer boostFrame = Rendered<SpriteRenderer>("BoostFrame", t);
            icons.boostFrame = HudButton("BoostButton", boostFrame.transform, Loc.ID.goal_useCharacterBoost_char).parent;
            boostFrame.gameObject.AddComponent<Animator>();
            icons.boostIcon = Rendered<SpriteRenderer>("BoostIcon", icons.boostFrame);
            icons.boostIconMat = Rendered<MeshRenderer>("BoostFill", icons.boostFrame).sharedMaterial;
            icons.boostFlash = Obj("BoostFlash", icons.boostFrame);
            icons.boostFlash.SetActive(false);
            MeshRenderer generalFrame = Rendered<MeshRenderer>("BoostFrameGeneral", t);
            icons.boostFrameGeneral = generalFrame.transform;
            Text("UsesLeft", icons.boostFrameGeneral);
            HudButton("BoostButton", icons.boostFrameGeneral, Loc.ID.goal_useGeneralBoost_target);
            generalFrame.gameObject.AddComponent<Animator>();
            icons.boostIconMatGeneral = generalFrame.sharedMaterial;
            icons.textClock = Placed(Text("Clock", t), 0.8f, 0.9f);
            return go;
        }

        // The pause panel: the goal (text, icon, progress bar and text), the run's scores (rows of
        // a label and a value under child 1 of the scores rect), and the resume and leave buttons (the
        // fox guide asks before it leaves: PausePanel.confirmPauseExit).
        static GameObject PausePanel()
        {
            RectTransform root = Ui("PausePanel", null, typeof(AnimatedMenuElement));
            root.gameObject.SetActive(false);
            PausePanel panel = root.gameObject.AddComponent<PausePanel>();
            panel.myPanel = Gval.MENUPANEL.PausePanel;
            panel.goalTypeText = Text("GoalText", root);
            RectTransform goalIcon = Ui("GoalIcon", root);
            panel.goalTypeImage = Ui("Image", goalIcon, typeof(Image)).GetComponent<Image>();
            panel.goalProgressFill = Ui("Progress", root, typeof(Slider)).GetComponent<Slider>();
            panel.goalProgressText = Text("ProgressText", root);
            panel.currentScoresRect = Ui("Scores", root);
            Ui("Title", panel.currentScoresRect);
            RectTransform rows = Ui("Rows", panel.currentScoresRect);
            for (int i = 0; i < 5; i++)
            {
                RectTransform row = Ui("Row" + i, rows);
                Ui("Icon", row);
                Text("Label", row);
                Text("Value", row);
            }
            Ui("Resume", root, typeof(MouseDownMethodCall)).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.button_resume;
            Ui("Leave", root, typeof(MouseDownMethodCall)).GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_text_return_map;
            root.gameObject.SetActive(true);
            return root.gameObject;
        }
    }
}
