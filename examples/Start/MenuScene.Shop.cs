// What scene "init" and the panel prefabs hold for the shop, the popups and the screens: the header's
// koin and diamond counters that open the shop, the shop panel with its item template, the popup,
// the start screen with its social buttons, the credits and loading panels, the settings screen's
// credits button and account list, the social services and the Twitter panel.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    public static partial class MenuScene
    {
        static partial void BuildShopAndScreens(MenuContext c)
        {
            ShopScreensPanel(Gval.MENUPANEL.ShopPanel, typeof(ShopPanel), go => BuildShopPanel(go.GetComponent<ShopPanel>()));
            ShopScreensPanel(Gval.MENUPANEL.StartScreen, typeof(PanelStartScreen), go => BuildStartScreenPanel(go.GetComponent<PanelStartScreen>()));
            ShopScreensPanel(Gval.MENUPANEL.CreditsPanel, typeof(CreditsPanel), go => BuildCreditsPanel(go.GetComponent<CreditsPanel>()));
            // the loading view: background, spinner, text
            ShopScreensPanel(Gval.MENUPANEL.LoadingPanel, typeof(LoadingPanel), go =>
            {
                Ui("Background", go.transform, typeof(Image));
                Ui("Spinner", go.transform, typeof(Image));
                Text("Text", go.transform);
            });
            using (PlayerLoop.Assets()) c.panels.popupPanelPrefab = PopupPanelPrefab();

            // the header's koin and diamond counters open the shop at their items
            ClickTo(c.panels.MainHeaderIndicator.GetChild(1).gameObject, Loc.ID.button_buy_coins);
            ClickTo(c.panels.MainHeaderIndicator.GetChild(2).gameObject, Loc.ID.button_openchest, "1");

            Transform settings = c.screenPanels[(int)ProgressPanelsV2.MenuScreen.ShowSettings].transform;
            ClickTo("ButtonCredits", settings, Loc.ID.button_credits);
            AccountList(settings);

            // the social services, and the Twitter panel, hidden until the start screen's button shows it
            GameObject social = Obj("SocialMediaManager", c.root.transform);
            Obj("GooglePlay", social.transform, typeof(SocialMediaGooglePlay));
            Obj("Facebook", social.transform, typeof(SocialMediaFacebook));
            social.AddComponent<SocialMediaManager>();
            RectTransform twitter = c.panels.twitterPanel;
            twitter.gameObject.SetActive(false);
            TwitterHandler handler = twitter.gameObject.AddComponent<TwitterHandler>();
            handler.pinInput = Ui("PinInput", twitter, typeof(InputField)).GetComponent<InputField>();
            handler.loginButton = ButtonWithText("Login", twitter, handler.login);
            handler.submitPinButton = ButtonWithText("SubmitPin", twitter, handler.submitPin);
            ButtonWithText("Close", twitter, handler.closeTwitterPanel);
        }

        static void ShopScreensPanel(Gval.MENUPANEL panel, System.Type type, System.Action<GameObject> build)
        {
            Resources.RegisterPrefab("Prefabs/Menu/Panels/" + panel, () =>
            {
                GameObject go = Ui(panel.ToString(), null, typeof(AnimatedMenuElement)).gameObject;
                ((MenuPanelBase)go.AddComponent(type)).myPanel = panel;
                build(go);
                return go;
            });
        }

        /// <summary>A button whose click sends the event to the fox guide.</summary>
        static RectTransform ClickTo(string name, Transform parent, Loc.ID ev, string arg = "")
        {
            return ClickTo(Ui(name, parent, typeof(Image)).gameObject, ev, arg);
        }

        static RectTransform ClickTo(GameObject go, Loc.ID ev, string arg = "")
        {
            return (RectTransform)Clickable(go, ev, arg).transform;
        }

        static RectTransform Hidden(RectTransform t)
        {
            t.gameObject.SetActive(false);
            return t;
        }

        /// <summary>Children reached by index: a text where texts[i] is true, else an image.</summary>
        static RectTransform TextRow(string name, Transform parent, params bool[] texts)
        {
            RectTransform row = Ui(name, parent);
            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i]) Text(name + "_" + i, row);
                else Ui(name + "_" + i, row, typeof(Image));
            }
            return row;
        }

        static Button ButtonWithText(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            Button b = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            Text("Text", b.transform);
            b.onClick.AddListener(onClick);
            return b;
        }

        // The account list: the name and password fields, the offline and random-password toggles,
        // a button for each kind of account, the list and its row (icon, name, delete icon).
        static void AccountList(Transform parent)
        {
            AccountManager am = Add<AccountManager>("AccountManager", parent);
            Transform t = am.transform;
            am.inputAccountName = Ui("AccountName", t, typeof(InputField)).GetComponent<InputField>();
            am.inputPassword = Ui("Password", t, typeof(InputField)).GetComponent<InputField>();
            am.offlineOnly = Ui("OfflineOnly", t, typeof(Toggle)).GetComponent<Toggle>();
            am.randomPassword = Ui("RandomPassword", t, typeof(Toggle)).GetComponent<Toggle>();
            am.randomPassword.isOn = false;
            UnityEventTools.AddVoidPersistentListener(am.randomPassword.onValueChanged, am.toggleOnlyThis);
            ButtonWithText("Create", t, am.createAccount);
            ButtonWithText("Facebook", t, am.loginFacebook);
            ButtonWithText("Twitter", t, am.loginTwitter);
            ButtonWithText("Google", t, am.loginGoogle);
            am.AccountList = Ui("AccountList", t);
            am.AccountRow = Hidden(Ui("AccountRow", t, typeof(AccountManagerRow)));
            Ui("Icon", am.AccountRow, typeof(Image));
            Text("Name", am.AccountRow);
            Image delete = Ui("Delete", am.AccountRow, typeof(Image), typeof(Button)).GetComponent<Image>();
            delete.enabled = false;
            AccountManagerRow row = am.AccountRow.GetComponent<AccountManagerRow>();
            row.deleteImage = delete;
            // the row's persistent calls: pressed and released on the row, and the delete button's click
            EventTrigger press = am.AccountRow.gameObject.AddComponent<EventTrigger>();
            press.triggers.Add(Trigger(EventTriggerType.PointerDown, row.mouseDown));
            press.triggers.Add(Trigger(EventTriggerType.PointerUp, row.mouseUp));
            UnityEventTools.AddPersistentListener(delete.GetComponent<Button>().onClick, row.deleteClicked);
            using (PlayerLoop.Assets())
            {
                am.imageKoukoi = AccountIcon("Account");
                am.imageFacebook = AccountIcon("Facebook");
                am.imageTwitter = AccountIcon("Twitter");
                am.imageGoogle = AccountIcon("Google");
            }
        }

        static EventTrigger.Entry Trigger(EventTriggerType type, UnityEngine.Events.UnityAction call)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            UnityEventTools.AddVoidPersistentListener(entry.callback, call);
            return entry;
        }

        static Sprite AccountIcon(string name)
        {
            Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            s.name = name;
            return s;
        }

        // The shop: the items' scroll view (ScrollRect > Viewport > layout) and the item template:
        // buy button, gain (amount, currency icon), icon, cost (amount, currency icon), info text,
        // fill button (its amount text).
        static void BuildShopPanel(ShopPanel p)
        {
            Transform t = p.transform;
            p.shopItemsLayout = Ui("Items", Ui("Viewport", Ui("ScrollView", t, typeof(ScrollRect))), typeof(GridLayoutGroup));
            RectTransform item = Hidden(Ui("ShopItemTemplate", t));
            ClickTo("Buy", item, Loc.ID.button_buy);
            TextRow("Gain", item, true, false);
            Ui("Icon", item, typeof(Image));
            TextRow("Cost", item, true, false);
            TextRow("Info", item, true);
            TextRow("FillAmount", ClickTo("Fill", item, Loc.ID.button_buy), true);
            p.shopItemTemplate = item;
            p.grayscaleMaterial = Asset<Material>("Materials/Grayscale");
            ClickTo("Close", t, Loc.ID.button_back);
        }

        // The popup: its text, the fox, the ok / yes / buy / cancel buttons (a label each; the buy
        // button's price and currency icon) and the permission query's icons and text.
        static RectTransform PopupPanelPrefab()
        {
            PopupPanel p = Ui("PopupPanel", null, typeof(PopupPanel)).GetComponent<PopupPanel>();
            Transform t = p.transform;
            p.popupText = Text("Text", t);
            p.foxImage = Ui("Fox", t, typeof(Image)).GetComponent<Image>();
            p.okButton = PopupButton("Ok", t, Loc.ID.button_ok);
            p.yesButton = PopupButton("Yes", t, Loc.ID.button_yeah);
            p.buyButton = PopupButton("Buy", t, Loc.ID.button_yeah);
            Text("Price", p.buyButton.transform.GetChild(0));
            Ui("Currency", p.buyButton.transform.GetChild(0), typeof(Image));
            p.cancelButton = PopupButton("Cancel", t, Loc.ID.button_cancel);
            p.icons_Security = Ui("SecurityIcons", t);
            Ui("Icon", p.icons_Security, typeof(Image));
            p.Text_security = Ui("SecurityText", t, typeof(Text));
            return (RectTransform)t;
        }

        static Button PopupButton(string name, Transform parent, Loc.ID ev)
        {
            Button b = ClickTo(name, parent, ev).gameObject.AddComponent<Button>();
            Text("Label", b.transform).id = ev;
            return b;
        }

        // The start screen: background, logo, play, credits and exit buttons, the social buttons
        // (Facebook, Twitter, Google Play sign-in with its icon, achievements, leaderboards), the title.
        static void BuildStartScreenPanel(PanelStartScreen p)
        {
            Transform t = p.transform;
            Ui("Background", t, typeof(Image));
            Ui("Logo", t, typeof(Image));
            ClickTo("Play", t, Loc.ID.button_start);
            ClickTo("Credits", t, Loc.ID.button_credits);
            ClickTo("ExitGame", t, Loc.ID.button_exitGame);
            Transform social = Ui("Social Media Buttons", t);
            ClickTo("Facebook", social, Loc.ID.button_fb_login);
            ClickTo("Twitter", social, Loc.ID.button_twitter);
            p.GPGSButton = ClickTo("GooglePlay", social, Loc.ID.ui_login_google);
            Ui("Icon", p.GPGSButton, typeof(Image));
            p.GPGSAchievementButton = ClickTo("Achievements", social, Loc.ID.ui_social_achievements);
            p.GPGSLeaderButton = ClickTo("Leaderboards", social, Loc.ID.ui_social_leaderboards);
            Text("Title", Ui("Title", t)).id = Loc.ID.button_start;
        }

        // The credits: background, the scroll view with the credits text (it names the version at {0}), the SDK's buttons.
        static void BuildCreditsPanel(CreditsPanel p)
        {
            Transform t = p.transform;
            Ui("Background", t, typeof(Image));
            ScrollRect scroll = Ui("ScrollView", t, typeof(ScrollRect)).GetComponent<ScrollRect>();
            scroll.verticalNormalizedPosition = 1f;
            Text("Text", Ui("Content", scroll.transform)).GetComponent<Text>().text = "Credits\n{0}";
            p.moreGamesButton = Hidden(Ui("MoreGames", t, typeof(Image), typeof(Button))).GetComponent<Button>();
            p.logoutButton = Hidden(Ui("Logout", t, typeof(Image), typeof(Button))).GetComponent<Button>();
            ClickTo("Close", t, Loc.ID.button_close);
        }
    }
}
