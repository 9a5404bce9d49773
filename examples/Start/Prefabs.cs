// The prefabs that the game loads by a Resources path or holds as references, built by the host
// in code as Unity would load them from the prefab files (which are not written). Each is built the
// first time it is loaded, as an asset: in no scene, with no messages until it is instantiated.
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    public static partial class Prefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/Menu/LevelControllerMenu", () =>
            {
                GameObject go = Obj("LevelControllerMenu", null, typeof(LevelControllerMenu), typeof(SceneAudioFiles));
                go.GetComponent<LevelControllerMenu>().sceneAudioFileAsset = go.GetComponent<SceneAudioFiles>();
                go.GetComponent<SceneAudioFiles>().sceneAudioClips = new[] { ResLoad.SOUNDEFFCLIPS.menu_button_click };
                return go;
            });
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Cartoon1", () => Cartoon(2));
            RegisterSelectionPrefabs();
            RegisterLevelPrefabs();
            RegisterLevelPlayPrefabs();
            Resources.RegisterPrefab("Prefabs/Menu/Panels/" + Gval.MENUPANEL.MultiPlayerPanel, MultiPlayerPanel);
            Resources.RegisterPrefab("Prefabs/Menu/Panels/" + Gval.MENUPANEL.MultiPlayerEndPanel, MultiPlayerEndPanel);   // (Prefabs.Events.cs)
        }

        // The prefabs of the levels (Prefabs.Levels.cs).
        static partial void RegisterLevelPrefabs();
        // The characters, helpers and hats that the data refers to, for the loadout screen (Prefabs.Selection.cs).
        static partial void RegisterSelectionPrefabs();
        // The enemies, hazards, boosts and helpers that the level data names (Levels.Hazards.cs, Levels.Gameplay.cs).
        static partial void RegisterLevelPlayPrefabs();

        // The intro cartoon: pages of one part each, an Animator with the clips "pageN_on" and
        // "pageN_off" (played after a tap, it ends with the page's animationEnd event), and the next button.
        static GameObject Cartoon(int pages)
        {
            GameObject go = new GameObject("Cartoon1");
            go.AddComponent<AudioSource>();
            System.Collections.Generic.List<AnimationClip> clips = new System.Collections.Generic.List<AnimationClip>();
            CartoonPage cartoon = go.AddComponent<CartoonPage>();
            cartoon.background = Obj("Background", go.transform, typeof(MeshRenderer)).transform;
            cartoon.background.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            cartoon.pages = new Transform[pages];
            for (int i = 0; i < pages; i++)
            {
                cartoon.pages[i] = Obj("Page" + (i + 1), go.transform).transform;
                Obj("Part", Obj("Holder", cartoon.pages[i]).transform, typeof(MeshRenderer));
                foreach (string state in new[] { "_on", "_off" })
                {
                    AnimationClip clip = new AnimationClip { name = "page" + (i + 1) + state, length = 1.5f };
                    if (state == "_off") clip.events = new[] { new AnimationEvent { functionName = "animationEnd", time = 1.5f, intParameter = i + 1 } };
                    clips.Add(clip);
                }
            }
            cartoon.nextButton = Obj("Next", go.transform, typeof(MouseDownMethodCall)).GetComponent<MouseDownMethodCall>();
            cartoon.nextButton.arg2 = Loc.ID.button_cartoon;
            // the Animator after the page: CartoonPage.Awake finds it bound
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(clips.ToArray(), null, null);
            return go;
        }

        // The ghost battles' panel, its own canvas: the darkening (child 0), the player's name and medals,
        // the battle view (its picture, the start button that searches an opponent, the gift text), the
        // search with its spinner, the opponent found, the pay-to-skip-the-wait view (text, pay button with
        // its price, ad icon), the medal ranking with its row (rank and name, medals), and the close button.
        static GameObject MultiPlayerPanel()
        {
            RectTransform t = Ui("MultiPlayerPanel", null, typeof(Canvas), typeof(AnimatedMenuElement));
            t.GetComponent<AnimatedMenuElement>().canvas = t;
            MultiPlayerBattlePanel p = t.gameObject.AddComponent<MultiPlayerBattlePanel>();
            p.myPanel = Gval.MENUPANEL.MultiPlayerPanel;
            Ui("Darken", t, typeof(Image));
            p.playerName = Text("PlayerName", t);
            p.playerMedals = Text("PlayerMedals", t);
            p.battleView = Ui("BattleView", t);
            Ui("Picture", p.battleView, typeof(Image));
            p.startButton = Clickable("Start", p.battleView, Loc.ID.event_search_multiplayer_opponent).gameObject.AddComponent<Button>();
            p.giftText = Text("GiftText", p.battleView);
            p.searchingOpponentRect = Ui("Searching", t);
            p.loadingImage = Ui("Loading", p.searchingOpponentRect, typeof(Image)).GetComponent<Image>();
            p.opponentFoundRect = Ui("OpponentFound", t);
            p.characterImage = Ui("Character", p.opponentFoundRect, typeof(Image)).GetComponent<Image>();
            p.opponentName = Text("OpponentName", p.opponentFoundRect);
            p.getMPEnergyRect = Ui("GetMPEnergy", t);
            Text("Text", p.getMPEnergyRect);
            Text("Amount", Ui("Price", Clickable("Pay", p.getMPEnergyRect, Loc.ID.button_pay_for_battle).transform));
            Ui("Ad", p.getMPEnergyRect, typeof(Image));
            p.leaderboardLayouter = Ui("Ranking", Ui("Viewport", Ui("ScrollView", t, typeof(ScrollRect))), typeof(GridLayoutGroup));
            p.leaderboardTemplate = Ui("RankingRow", t);
            Ui("RankAndName", p.leaderboardTemplate, typeof(Text));
            Ui("Medals", p.leaderboardTemplate, typeof(Text));
            foreach (RectTransform hidden in new[] { p.searchingOpponentRect, p.opponentFoundRect, p.getMPEnergyRect, p.leaderboardTemplate }) hidden.gameObject.SetActive(false);
            Clickable("Close", t, Loc.ID.event_close_mulplayerbattleui);
            return t.gameObject;
        }
    }
}
