using System.Collections.Generic;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The shop, the popups and screens (start screen, credits, loading, account list), the social
    // services that never sign in, and the ad offer after a run when no ad is ready.
    public class MenuShopTests : GameTest
    {
        static ProgressPanelsV2 pp { get { return ProgressPanelsV2.instance; } }

        // The click as the event system delivers it, to each click handler of the object (an exception fails the test).
        static void Click(Component c)
        {
            Assert.True(c.gameObject.activeInHierarchy, c.name);
            foreach (IPointerClickHandler h in c.GetComponents<IPointerClickHandler>())
                if (((Behaviour)h).isActiveAndEnabled) h.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        static T Open<T>(Gval.MENUPANEL panel) where T : MenuPanelBase
        {
            Assert.True(PlayerLoop.RunUntil(() => MenuPanels.instance.getInstance(panel) != null, 50), panel.ToString());
            return (T)MenuPanels.instance.getInstance(panel);
        }

        static string Text(Transform t) { return t.GetComponent<LocalizationUIElement>().text; }

        static Transform Find(string name)
        {
            foreach (Transform t in MainMenu.instance.GetComponentsInChildren<Transform>(true)) if (t.name == name) return t;
            throw new KeyNotFoundException(name);
        }

        // The settings screen's credits button, then the credits' close: the start screen.
        static PanelStartScreen OpenStartScreen()
        {
            Click(Find("ButtonSettings"));
            Click(Find("ButtonCredits"));
            Click(Open<CreditsPanel>(Gval.MENUPANEL.CreditsPanel).transform.Find("Close"));
            return Open<PanelStartScreen>(Gval.MENUPANEL.StartScreen);
        }

        Dictionary<string, string> SavedUserSettings()
        {
            Game.Quit();
            Dictionary<string, string> saved = new Dictionary<string, string>();
            foreach (object[] row in Rows("SELECT key, value FROM KeyValueUser WHERE userID = ?", 1L)) saved[(string)row[0]] = (string)row[1];
            return saved;
        }

        [Fact]
        public void TheKoinCounterOpensTheShopWhereDiamondsBuyKoinsAndThePurchaseForMoneyGrantsNothing()
        {
            StartToMenu();
            ScoreCounter sc = ScoreCounter.instance;
            long koins = sc.playerCoins;
            sc.playerDiamonds = 25;

            Click(pp.MainHeaderIndicator.GetChild(1));
            ShopPanel shop = Open<ShopPanel>(Gval.MENUPANEL.ShopPanel);
            Assert.Equal(ProgressPanelsV2.MenuScreen.Shop, pp.currentMenuScreen);
            Transform koinItem = shop.shopItemsLayout.GetChild(0), diamondItem = shop.shopItemsLayout.GetChild(1);
            Assert.Equal(("KOIN", "1000", "10"), (koinItem.name, Text(koinItem.GetChild(1).GetChild(0)), Text(koinItem.GetChild(3).GetChild(0))));
            Assert.Equal("DIAMOND", diamondItem.name);
            Assert.True(diamondItem.gameObject.activeSelf);

            // 1000 koins for 10 diamonds, twice; the third time the diamonds are short and it says so
            Click(koinItem.GetChild(0));
            Click(koinItem.GetChild(0));
            Assert.Equal((koins + 2000, 5), (sc.playerCoins, sc.playerDiamonds));
            Assert.Equal((koins + 2000).ToString(), Text(pp.MainHeaderIndicator.GetChild(1).GetChild(2)));
            Click(koinItem.GetChild(0));
            Assert.Equal((koins + 2000, 5), (sc.playerCoins, sc.playerDiamonds));
            Assert.Equal(Loc.getString(Loc.ID.ui_text_not_enough_diamonds), pp.floatingText.GetComponent<LocalizationUIElement>().text);
            Assert.Equal(ProgressPanelsV2.MenuScreen.Shop, pp.currentMenuScreen);

            // diamonds for money: the billing answers unpaid, and nothing is granted
            Click(diamondItem.GetChild(0));
            PlayerLoop.Run(5);
            Assert.Equal((koins + 2000, 5), (sc.playerCoins, sc.playerDiamonds));

            // the diamond counter opens it at the diamonds; its close goes back to the map
            Click(pp.MainHeaderIndicator.GetChild(2));
            Assert.True(PlayerLoop.RunUntil(() => shop == null, 10));
            shop = Open<ShopPanel>(Gval.MENUPANEL.ShopPanel);
            Assert.Equal(0.99f, shop.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition);
            Click(shop.transform.Find("Close"));
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, pp.currentMenuScreen);
            Assert.True(PlayerLoop.RunUntil(() => shop == null, 50));
            Assert.Empty(PlayerLoop.Exceptions);

            Dictionary<string, string> saved = SavedUserSettings();
            Assert.Equal(((koins + 2000).ToString(), "5"), (saved["koins"], saved["diamonds"]));
        }

        [Fact]
        public void TheCreditsCloseToTheStartScreenWhoseExitAsksFirstAndTheAccountListAddsAndDeletesRows()
        {
            StartToMenu();
            Click(Find("ButtonSettings"));
            Click(Find("ButtonCredits"));
            CreditsPanel credits = Open<CreditsPanel>(Gval.MENUPANEL.CreditsPanel);
            Assert.Equal(ProgressPanelsV2.MenuScreen.Credits, pp.currentMenuScreen);
            Assert.Equal("Credits\n" + Application.version, credits.GetComponentInChildren<LocalizationUIElement>().text);
            Assert.False(credits.moreGamesButton.gameObject.activeSelf || credits.logoutButton.gameObject.activeSelf);
            ScrollRect scroll = credits.GetComponentInChildren<ScrollRect>();
            Assert.True(PlayerLoop.RunUntil(() => scroll.verticalNormalizedPosition < 1f, 150)); // it scrolls after 2 s

            // closing the credits shows the start screen; its exit asks first, and cancel keeps the game
            Click(credits.transform.Find("Close"));
            PanelStartScreen start = Open<PanelStartScreen>(Gval.MENUPANEL.StartScreen);
            Assert.Equal(ProgressPanelsV2.MenuScreen.StartScreen, pp.currentMenuScreen);
            Assert.True(PlayerLoop.RunUntil(() => credits == null, 50));
            Click(start.transform.Find("ExitGame"));
            PopupPanel popup = pp.popupPanel.GetComponent<PopupPanel>();
            PlayerLoop.Run(1);
            Assert.Equal(Loc.getString(Loc.ID.button_exitGame), popup.popupText.text);
            Assert.Equal((true, true, false), (popup.yesButton.gameObject.activeSelf, popup.cancelButton.gameObject.activeSelf, popup.okButton.gameObject.activeSelf));
            Assert.NotEqual(MainMenu.DarkeningStatus.NotDarkened, MainMenu.instance.darkening);
            Click(popup.cancelButton);
            PlayerLoop.Run(3);
            Assert.Null(pp.popupPanel);
            Assert.False(PlayerLoop.HasQuit);

            // the loading view, as the menu shows and hides it: on top of the panels, with its text
            pp.showLoadingView(true);
            LoadingPanel loading = Open<LoadingPanel>(Gval.MENUPANEL.LoadingPanel);
            PlayerLoop.Run(1);
            Assert.Equal(Loc.getString(Loc.ID.ui_text_loading) + "...", loading.myText.text);
            Assert.Equal(loading.transform.parent.childCount - 1, loading.transform.GetSiblingIndex());
            pp.showLoadingView(false);
            Assert.True(PlayerLoop.RunUntil(() => loading == null, 50));

            // play goes to the map, settings to the account list: a row an account, held 1 s it can be deleted
            Click(start.transform.Find("Play"));
            Assert.Equal(ProgressPanelsV2.MenuScreen.LevelSelect, pp.currentMenuScreen);
            Click(Find("ButtonSettings"));
            AccountManager accounts = Find("AccountManager").GetComponent<AccountManager>();
            accounts.inputAccountName.text = "Ann";
            Click(accounts.transform.Find("Create"));
            accounts.inputAccountName.text = "Bob";
            Click(accounts.transform.Find("Facebook"));
            Assert.Equal(2, accounts.AccountList.childCount);
            Transform bob = accounts.AccountList.GetChild(1);
            Assert.Equal(("Bob", accounts.imageFacebook), (Text(bob.GetChild(1)), bob.GetChild(0).GetComponent<Image>().sprite));
            AccountManagerRow row = bob.GetComponent<AccountManagerRow>();
            ExecuteEvents.Execute(bob.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            PlayerLoop.Run(40);
            Assert.False(row.deleteImage.enabled); // not yet a second
            PlayerLoop.Run(15);
            Assert.True(row.deleteImage.enabled);
            ExecuteEvents.Execute(bob.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Click(row.deleteImage);
            PlayerLoop.Run(1);
            Assert.Equal("Ann", Text(accounts.AccountList.GetChild(0).GetChild(1)));
            Assert.Equal(1, accounts.AccountList.childCount);
            Click(accounts.randomPassword);
            Assert.False(accounts.inputPassword.interactable);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void TheSocialButtonsRunTheNotSignedInPaths()
        {
            StartToMenu();
            PanelStartScreen start = OpenStartScreen();
            SocialMediaManager social = SocialMediaManager.instance;

            // Google Play: not signed in, its achievements and leaderboards are grey and do nothing;
            // sign-in without a connection says so in a popup, which ok closes
            Assert.False(start.GPGSAchievementButton.GetComponent<MouseDownMethodCall>().enabled);
            Assert.Equal(1f, start.GPGSLeaderButton.GetComponent<Image>().material.GetFloat("_grayscale"));
            Click(start.GPGSButton);
            Assert.Equal(Loc.getString(Loc.ID.ui_text_nointernetconnection), pp.popupPanel.GetComponent<PopupPanel>().popupText.text);
            PlayerLoop.Run(1);
            Click(pp.popupPanel.GetComponent<PopupPanel>().okButton);
            PlayerLoop.Run(3);
            Assert.Null(pp.popupPanel);
            Assert.False(social.gplay.loggedIn());
            Assert.True(string.IsNullOrEmpty(Settings.instance.currentAccount.googlePlayId));

            // Facebook: offline the sign-in is not started (no loading view, no popup)
            Click(start.transform.Find("Social Media Buttons/Facebook"));
            PlayerLoop.Run(5);
            Assert.False(MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.LoadingPanel));
            Assert.Null(pp.popupPanel);
            Assert.False(social.facebook.loggedIn());

            // Twitter: the panel opens; the token request fails, so the login stays open and nothing is kept
            Click(start.transform.Find("Social Media Buttons/Twitter"));
            TwitterHandler twitter = pp.twitterPanel.GetComponent<TwitterHandler>();
            Assert.True(twitter.gameObject.activeInHierarchy);
            Click(twitter.loginButton);
            PlayerLoop.Run(5);
            Assert.True(twitter.loginButton.interactable && twitter.submitPinButton.interactable);
            Assert.Equal("", PlayerPrefs.GetString("TwitterUserToken"));
            Click(twitter.transform.Find("Close"));
            Assert.False(twitter.gameObject.activeSelf);

            // Game Center: not signed in
            Assert.False(social.gameCenter.checkGameCenterFeatures());
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void AfterARunNoAdIsOfferedToDoubleTheKoinsAndTheResultsPictureCannotBeSharedWhenNotSignedIn()
        {
            StartToMenu();
            Assert.True(Levels.Play(0, 0));
            GlobalController.instance.gameEnded(false); // the run's end, as GloFu.StartWatch makes it
            GameOverPanel gameOver = Open<GameOverPanel>(Gval.MENUPANEL.GameOverPanel);
            PlayerLoop.Run(5);
            long koins = ScoreCounter.instance.playerCoins;

            // no ad is ready: the TV button and its bubble are hidden, so the koins are not doubled
            Assert.True(gameOver.ADRect.gameObject.activeSelf);
            Assert.False(gameOver.TVButton.gameObject.activeSelf || gameOver.Bubble.gameObject.activeSelf);

            // the results picture: its Facebook share is grey and does nothing while not signed in
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_take_result_pic); // the goal view's picture button
            Assert.True(PlayerLoop.RunUntil(() => gameOver.facebookShareRect.gameObject.activeSelf, 50));
            Transform share = gameOver.facebookShareRect.GetChild(5);
            Assert.False(share.GetComponent<MouseDownMethodCall>().enabled);
            Assert.Equal(1f, share.GetComponent<Image>().material.GetFloat("_grayscale"));
            Click(share);
            Assert.True(gameOver.resultPic.gameObject.activeSelf);
            Assert.Equal(koins, ScoreCounter.instance.playerCoins);
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }
}
