// What scene "init" and the panel prefabs hold for the results after a run (the game over, challenges
// done, level up and gift panels with the goal view), the profile with its achievements, and the fox
// guide's menu tutorial: the fox's click and animation events, the tutorial asset, the level up's hint.
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    public static partial class MenuScene
    {
        static partial void BuildAfterRun(MenuContext c)
        {
            Panel(Gval.MENUPANEL.GameOverPanel, typeof(GameOverPanel), go => GameOver(go.GetComponent<GameOverPanel>()));
            Panel(Gval.MENUPANEL.ChallengeCompleted, typeof(ChallengeDonePanel), go => ChallengeDone(go.GetComponent<ChallengeDonePanel>()));
            Panel(Gval.MENUPANEL.LevelUpPanel, typeof(LevelUpPanel), go => LevelUp(go.GetComponent<LevelUpPanel>()));
            Panel(Gval.MENUPANEL.OpenGiftPanel, typeof(OpenGiftPanel), go => OpenGift(go.GetComponent<OpenGiftPanel>()));
            Panel(Gval.MENUPANEL.ProfilePanel, typeof(ProfilePanel), go => Profile(go.GetComponent<ProfilePanel>()));
            // the goal view of the game over panel, as the character select screen holds it (MenuScene.Selection.cs)
            Resources.RegisterPrefab("Prefabs/Menu/InfoView", () =>
            {
                InfoView v = Ui("InfoView", null, typeof(InfoView)).GetComponent<InfoView>();
                BuildInfoView(v);
                return v.gameObject;
            });
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Effects/Menu_KoinTrail", () => Obj("Menu_KoinTrail", null, typeof(ParticleSystem)));
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/Effects/Menu_DiamondTrail", () => Obj("Menu_DiamondTrail", null, typeof(ParticleSystem)));

            // the koin header's counter that the challenges panel counts up as it pays out
            GameObject counter = c.panels.MainHeaderIndicator.GetChild(1).GetChild(1).gameObject;
            if (counter.GetComponent<LocalizationUIElement>() == null)
            {
                counter.AddComponent<Text>();
                counter.AddComponent<LocalizationUIElement>();
            }

            // the profile and highscores buttons of the map screen
            Transform map = c.screenPanels[(int)ProgressPanelsV2.MenuScreen.LevelSelect].transform;
            Clickable("ProfileButton", map, Loc.ID.ui_profile);
            Clickable("HighscoresButton", map, Loc.ID.button_highscores).GetComponent<Image>().sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_BUTTON_Highscores);

            // the fox: a click on it hides its bubble; its show and hide clips end with the animation
            // events that itemHolder passes on to the guide
            foxGuide fox = c.root.GetComponentInChildren<foxGuide>(true);
            Animator foxAnimator = fox.GetComponentInChildren<Animator>(true);
            foxAnimator.gameObject.AddComponent<itemHolder>();
            Clickable(foxAnimator.gameObject, Loc.ID.button_foxmenu).target = fox.gameObject;
            foxAnimator.runtimeAnimatorController = new RuntimeAnimatorController(new[]
            {
                Clip("show", 0.5f, "foxGuideAnimator_showFinished"), Clip("hide", 0.5f, "foxGuideAnimator_hideFinished"),
            }, null, null);

            // the menu tutorial: the welcome after the cartoon, then the hints (the level up panel sends its own)
            c.mainMenu.levelTutorialAsset = Asset<TutorialEventAsset>("Data/TutorialEventAsset_Menu");
        }

        static AnimationClip Clip(string name, float length, string eventName)
        {
            AnimationClip clip = new AnimationClip { name = name, length = length };
            clip.events = new[] { new AnimationEvent { functionName = eventName, time = length } };
            return clip;
        }

        // a panel prefab's root (MenuScene.Shop.cs builds its panels with it too)
        static T Panel<T>(Gval.MENUPANEL panel) where T : MenuPanelBase
        {
            T p = Ui(panel.ToString(), null, typeof(AnimatedMenuElement), typeof(T)).GetComponent<T>();
            p.myPanel = panel;
            return p;
        }

        static RectTransform Inactive(RectTransform t)
        {
            t.gameObject.SetActive(false);
            return t;
        }

        /// <summary>A row of texts reached by index (child i holds a text where texts[i] is true).</summary>
        static RectTransform Row(string name, Transform parent, params bool[] texts)
        {
            RectTransform row = Ui(name, parent);
            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i]) Text(name + "_" + i, row);
                else Ui(name + "_" + i, row, typeof(Image));
            }
            return row;
        }

        static void GameOver(GameOverPanel p)
        {
            Transform t = p.transform;
            RectTransform scores = Inactive(Ui("Scores", t));
            p.scoreDarkenBG = Ui("ScoreDarkenBG", scores, typeof(Image));
            p.simplifiedScoreView = Inactive(Row("SimplifiedScore", scores, false, true, true));
            // the detailed score: time, KOs, koins, boss bonus, subtotal, level bonus (icon, name, points)
            p.detailedScoreView = Inactive(Ui("DetailedScore", scores, typeof(Animation)));
            Ui("Header", p.detailedScoreView);
            RectTransform results = Ui("Results", p.detailedScoreView);
            for (int i = 0; i < 6; i++) Row("Result" + i, results, false, true, true);
            p.finalScoreText = Text("FinalScore", p.detailedScoreView);
            p.ADRect = Inactive(Ui("AD", t));
            p.TVButton = Ui("TVButton", p.ADRect, typeof(Button), typeof(Image), typeof(Animation)).GetComponent<Button>();
            Clickable(p.TVButton.gameObject, Loc.ID.ui_watch_ad);
            p.Bubble = Ui("Bubble", p.ADRect, typeof(Image), typeof(Animation));
            p.bubbleText = Text("BubbleText", p.Bubble);
            p.totalKoinsRect = Inactive(Row("TotalKoins", t, false, false, true));
            p.facebookShareRect = Inactive(Row("FacebookShare", t, false, false, false, false, false, false));
            Clickable(p.facebookShareRect.GetChild(5).gameObject, Loc.ID.button_share_result);
            p.resultPic = Inactive(Ui("ResultPic", t, typeof(RawImage))).GetComponent<RawImage>();
            RectTransform input = Ui("ShareInput", t);
            Ui("Placeholder", input, typeof(Text));
            p.shareInputField = Ui("InputText", input, typeof(Text)).GetComponent<Text>();
            p.infoViewPositioner = Ui("InfoViewPositioner", t, typeof(AnimatedMenuElement));
        }

        static void ChallengeDone(ChallengeDonePanel p)
        {
            Transform t = p.transform;
            p.ribbon = Ui("Ribbon", t);
            // the cloth (pivot at its lower edge) starts rolled up and comes down to 0
            p.cloth = Ui("Cloth", t);
            p.cloth.pivot = new Vector2(0.5f, 0f);
            p.cloth.offsetMin = new Vector2(0f, 368f);
            p.characterIcon = Inactive(Ui("CharacterIcon", p.cloth, typeof(Image))).GetComponent<Image>();
            p.challengeLayouter = Ui("Challenges", p.cloth);
            // a row: the tick (its Animator plays the tick clip), the challenge text and its reward
            RectTransform item = Inactive(Row("ChallengeItem", t, false, true, true));
            GameObject tick = item.GetChild(0).gameObject;
            tick.SetActive(false);
            tick.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(new[] { new AnimationClip { name = "tick", length = 0.5f } }, null, null);
            p.challengeItem = item;
            Clickable("Accept", t, Loc.ID.button_next);
            p.koinFireworks = new Transform[2];
            for (int i = 0; i < 2; i++)
                p.koinFireworks[i] = Inactive(Ui("KoinFirework" + i, t, typeof(AnimatedMenuElement), typeof(ParticleSystem)));
        }

        static void LevelUp(LevelUpPanel p)
        {
            Transform t = p.transform;
            p.cloth = Ui("Cloth", t);
            p.cloth.pivot = new Vector2(0.5f, 0f);
            p.cloth.offsetMin = new Vector2(0f, 500f);
            p.ribbon = Row("Ribbon", p.cloth, false, true);
            p.playerLevelText = Text("PlayerLevel", p.ribbon);
            p.starGainedLayout = Inactive(Ui("StarGained", p.cloth));
            p.newText = Text("NewText", p.cloth).GetComponent<RectTransform>();
            p.newText.gameObject.SetActive(false);
            p.availableLayouter = Inactive(Ui("Available", p.cloth, typeof(GridLayoutGroup)));
            p.availableTemplate = Inactive(Row("AvailableItem", t, false, true));
            p.shineRect = Inactive(Ui("Shine", p.cloth, typeof(Image)));
            p.giftRect = Inactive(Ui("Gift", p.cloth, typeof(Image), typeof(Animation)));
            // the trumpets slide in from the sides
            RectTransform trumpets = Inactive(Ui("Trumpets", t));
            p.leftTrumpets = Row("LeftTrumpets", trumpets, false, false);
            p.rightTrumpets = Row("RightTrumpets", trumpets, false, false);
            p.leftTrumpets.offsetMin = new Vector2(200f, 0f);
            p.rightTrumpets.offsetMax = new Vector2(-200f, 0f);
            foreach (RectTransform side in new[] { p.leftTrumpets, p.rightTrumpets })
                for (int i = 0; i < 2; i++) side.GetChild(i).gameObject.AddComponent<Animation>();
            Clickable("Close", t, Loc.ID.button_close);
            Add<TutorialEventSender>("LevelUpHint", t).tutorialEvent = Loc.ID.fox_guide_levelup;
        }

        static void OpenGift(OpenGiftPanel p)
        {
            Transform t = p.transform;
            p.shineImage = Ui("Shine", t, typeof(Image), typeof(Animation));
            // the gift moves up to where it opens; its badge counts the rewards left
            p.giftImage = (RectTransform)Clickable("Gift", t, Loc.ID.ui_gift).transform;
            p.giftImage.gameObject.AddComponent<Animation>();
            Text("Count", Inactive(Ui("Badge", p.giftImage)));
            p.giftOpenPos = Ui("GiftOpenPos", t);
            p.giftOpenPos.localPosition = new Vector3(0f, 100f, 0f);
            p.receivedHolder = Inactive(Ui("Received", t));
            p.receivedLayouter = Ui("ReceivedLayout", p.receivedHolder);
            Text("Amount", p.receivedLayouter);
            Ui("Icon", p.receivedLayouter, typeof(Image));
            // the koin, diamond and energy counters shown over the panel, made from this template
            p.koinIndicator = Inactive(Ui("CurrencyIndicator", t, typeof(AnimatedMenuElement)));
            for (int i = 0; i < 3; i++) Row("Currency" + i, p.koinIndicator, false, false, true).gameObject.AddComponent<Animation>();
            p.currencyIndicator = Ui("CurrencyIndicatorPos", t);
        }

        static void Profile(ProfilePanel p)
        {
            Transform t = p.transform;
            p.achievementLayouter = Ui("Achievements", Ui("Viewport", Ui("ScrollView", t, typeof(ScrollRect))), typeof(GridLayoutGroup));
            // a row: title, description, progress bar (its text), the claimed grade, the claim button
            // (its text, the reward with its text, the button that doubles it with an ad)
            RectTransform row = Inactive(Row("Achievement", t, true, true));
            RawImage bar = Ui("ProgressBar", row, typeof(RawImage)).GetComponent<RawImage>();
            bar.material = new Material(Shader.Find("UI/Default"));
            Text("Progress", bar.transform);
            Ui("Claimed", row, typeof(Image));
            Transform claim = Clickable("Claim", row, Loc.ID.ui_text_claim).transform;
            Text("ClaimText", claim);
            Text("RewardText", Ui("Reward", claim));
            Clickable("Double", claim, Loc.ID.ui_text_claim);
            p.achievementTemplate = row;
            p.achievementButton = Ui("AchievementButton", t);
            p.spriteClaimed1 = Resources.Load<Sprite>("Sprites/Menu/CURRENCY_Koin");
            p.spriteClaimed2 = p.spriteClaimed1;
            p.spriteClaimed3 = p.spriteClaimed1;
            Clickable("Close", t, Loc.ID.button_back);
        }
    }
}
