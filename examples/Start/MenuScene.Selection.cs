// The loadout screen of scene "init" (the character select screen: the character, helper and hat lists
// of SelectObjectsPanel, the info pane, the goal view with the start button, the character display)
// and the prefabs of the panels it opens: the selection list and the character, helper and hat panels.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    public static partial class MenuScene
    {
        /// <summary>
        /// Runs in three stages: it registers the panel prefab factories first, then builds the
        /// loadout screen inside pp.SelectObjectsPanel and the info view, then gives the map's
        /// three list buttons their clicks, and it ends with BuildUnlock(c).
        /// </summary>
        static partial void BuildSelection(MenuContext c)
        {
            // Only hands factories to Resources.RegisterPrefab under their paths; none of the
            // panels is built in this call.
            RegisterSelectionPanels();

            ProgressPanelsV2 pp = c.panels;
            // the character display: on its ground (child 0) the turntable (0) and the character holder (1),
            // which MainMenu and ProgressPanelsV2 both name
            RectTransform ground = Ui("Ground-Rotate", pp.characterDisplay);
            // Made before the holder is moved in, so the turntable is child 0 and the holder child
            // 1, the indices that the comment above names.
            Obj("Turntable", ground);
            c.mainMenu.characterholder.SetParent(ground, false);
            // Both references now point at the same transform, so a change through either one
            // shows in the other.
            pp.characterHolder = c.mainMenu.characterholder;
            // Parented to the holder's parent, which is now the ground, so the sleeping effect
            // lands beside the character as the ground's third child rather than inside the
            // holder.
            c.mainMenu.sleepingeffectpartsys = Add<ParticleSystem>("SleepingEffect", c.mainMenu.characterholder.parent);

            SelectObjectsPanel sop = pp.SelectObjectsPanel;
            Transform s = sop.transform;
            // The character list reuses the existing pp.characterSelect, while the helper and hat
            // buttons are made here; only the helper passes true and so gets the uses-left count.
            sop.characterSelect = Category(pp.characterSelect, sop.populateSelections_characters, false);
            sop.helperSelect = Category(Ui("HelperSelect", s), sop.populateSelections_helpers, true);
            sop.accessoriesSelect = Category(Ui("AccessoriesSelect", s), sop.populateSelections_accessories, false);
            // The innermost call runs first: Scroll goes under the panel, Viewport under Scroll,
            // and Items, the grid that holds the list, under Viewport.
            sop.items = Ui("Items", Ui("Viewport", Ui("Scroll", s, typeof(ScrollRect))), typeof(GridLayoutGroup));
            using (PlayerLoop.Assets())
            {
                // The item template and the white frame are made with no parent, inside the same
                // asset scope that the map's prefabs use.
                sop.selection_item_template = ItemTemplate();
                sop.whiteFrame = Ui("WhiteFrame", null, typeof(Image));
            }
            // The click sends button_selected_info with "1" as its first argument; the info pane
            // it belongs with is built next and starts hidden.
            sop.infoButton = Button("InfoButton", s, Loc.ID.button_selected_info, "1").GetComponent<Image>();
            RectTransform info = Ui("SelectedInfo", s, typeof(SelectedInfo));
            InfoRefs(info);
            info.gameObject.SetActive(false);
            sop.selectedInfoRect = info.GetComponent<SelectedInfo>();
            // The upgrade button sits in its own holder, and the three UpgradePos points are made
            // as separate siblings under the panel.
            sop.upgradeButton = Button("UpgradeButton", Ui("UpgradeButtonHolder", s), Loc.ID.event_upgradepanel, "1c");
            Text("Text", sop.upgradeButton);
            sop.upgradeButtonPositions = new[] { Ui("UpgradePos0", s), Ui("UpgradePos1", s), Ui("UpgradePos2", s) };
            // the sleeping character's pane: its wake-up price (1/0/0/1/0) and an ad button (1/1), which Awake drops
            RectTransform rest = Ui("RestCharacterImmediately", s);
            Text("Text", rest);
            RectTransform restButton = Ui("Button", rest);
            RectTransform priceLayout = Ui("Layout", Ui("Price", restButton));
            // The icon is made before the amount, so Amount is the layout's child 1; this gives
            // the price text the path 1/0/0/1/0: Button, Price, Layout, Amount, Text.
            Ui("Icon", priceLayout, typeof(Image));
            Text("Text", Ui("Amount", priceLayout));
            // Made after Price, so the ad button is the button's child 1, the 1/1 of the comment
            // above.
            Ui("AdButton", restButton);
            rest.gameObject.SetActive(false);
            sop.rest_character_immediately = rest;
            // The rest timer is a text placed directly under the panel, outside the hidden rest
            // pane.
            sop.rest_timer = Text("RestTimer", s);

            BuildInfoView(pp.infoView);
            // the helper's recharge (its koin price for five more uses): the button's click, a persistent call
            UnityEditor.Events.UnityEventTools.AddPersistentListener(Ui("RechargeButton", s, typeof(Image), typeof(Button)).GetComponent<Button>().onClick, pp.boostRechargeClicked);

            // the map's buttons to the lists of characters (1), helpers (2) and hats (3); "m": closing the list goes back to the map
            Transform[] lists = { pp.ButtonMap_UpgradeCharacter, pp.ButtonMap_secondaryboostbutton, pp.ButtonMap_AccessorysButton };
            // i counts from 0, so the character, helper and hat buttons get "1m", "2m" and "3m" as
            // the first argument of event_selectionpanel.
            for (int i = 0; i < lists.Length; i++)
            {
                MouseDownMethodCall click = lists[i].gameObject.AddComponent<MouseDownMethodCall>();
                click.arg2 = Loc.ID.event_selectionpanel;
                click.arg1 = (i + 1) + "m";
            }
            // The unlock part is built last, after every loadout reference above has been set.
            BuildUnlock(c);
        }

        // a category button: frame (0), icon (1) and, for the helper, the uses left (2, text at 2/0); a click lists its items
        static RectTransform Category(RectTransform t, UnityAction populate, bool count)
        {
            // The order of creation fixes the indices: Frame is child 0, Icon child 1, and the
            // helper's Count child 2, whose text is 2/0.
            Ui("Frame", t, typeof(Image));
            Ui("Icon", t, typeof(Image));
            if (count) Text("Text", Ui("Count", t));
            // AddListener registers a runtime listener, not a persistent one like the recharge
            // button's, so it is not saved with the object.
            t.gameObject.AddComponent<Button>().onClick.AddListener(populate);
            return t;
        }

        /// <summary>
        /// Unlike the three-argument Button of the map part, this overload also sets arg1, the
        /// string that travels with the event.
        /// </summary>
        static RectTransform Button(string name, Transform parent, Loc.ID ev, string arg)
        {
            RectTransform b = Ui(name, parent, typeof(Image), typeof(MouseDownMethodCall));
            b.GetComponent<MouseDownMethodCall>().arg2 = ev;
            b.GetComponent<MouseDownMethodCall>().arg1 = arg;
            return b;
        }

        // an item of the lists: cover (0), background (1), icon, name, count badge, price, stars, bottom info
        static RectTransform ItemTemplate()
        {
            // The template sends event_select_item with an empty first argument.
            RectTransform o = Button("SelectionItem", null, Loc.ID.event_select_item, string.Empty);
            SelectionItemTemplate item = o.gameObject.AddComponent<SelectionItemTemplate>();
            Ui("Cover", o, typeof(Image));
            item.backgroundImage = Ui("Background", o, typeof(Image)).GetComponent<Image>();
            item.item_image = Ui("Icon", o, typeof(Image)).GetComponent<Image>();
            item.name = Text("Name", o);
            // Despite its field name, lock_image is the Count badge, and its text is its only
            // child.
            item.lock_image = Ui("Count", o);
            Text("Text", item.lock_image);
            item.priceLayout = Ui("Layout", Ui("Price", o));
            Text("Text", item.priceLayout);
            Ui("Currency", item.priceLayout, typeof(Image));
            item.starLayout = Ui("Stars", o, typeof(NotificationEventListener));
            // The star row's listener starts with an empty event array, so at build time it
            // listens to no event.
            item.starLayout.GetComponent<NotificationEventListener>().MyNotificationEvents = new Loc.ID[0];
            Text("Text", item.starLayout);
            Ui("Star", item.starLayout, typeof(Image));
            // The bottom info bar holds an icon as child 0 and a text as child 1.
            item.bottom_info = Ui("BottomInfo", o, typeof(Image));
            Ui("Icon", item.bottom_info, typeof(Image));
            Text("Text", item.bottom_info);
            return o;
        }

        // the texts and stat sliders of an info pane; a slider row: next level's bar (0, its texts 0/0 and 0/1) and the current one (1)
        static InfoPanelReferences InfoRefs(RectTransform pane)
        {
            InfoPanelReferences refs = pane.gameObject.AddComponent<InfoPanelReferences>();
            refs.header_text = Text("Header", pane);
            refs.header_nextlevel_text = Text("HeaderNextLevel", pane);
            refs.gain_stars_text = Text("GainStars", pane);
            refs.lore_text = Text("Lore", pane);
            refs.ability_text = Text("Ability", pane);
            refs.sliders_layout_group = Ui("Sliders", pane);
            // The animator is added on a separate Layout child, not on the pane itself.
            refs.info_panel_animator = Add<Animator>("Layout", pane);
            using (PlayerLoop.Assets())
            {
                refs.slider_prefab = Ui("SliderRow", null);
                // Next is made first, so it is the row's child 0, with Header at 0/0 and Value at
                // 0/1; Current, made after it, is child 1.
                RectTransform next = Ui("Next", refs.slider_prefab, typeof(Slider));
                Text("Header", next);
                Text("Value", next);
                Ui("Current", refs.slider_prefab, typeof(Slider));
            }
            return refs;
        }

        // the goal view of the level chosen, with its start button
        static void BuildInfoView(InfoView iv)
        {
            Transform t = iv.transform;
            iv.goalView = Ui("GoalView", t);
            iv.goalBGImage = Ui("GoalBG", iv.goalView, typeof(Image)).GetComponent<Image>();
            // Unlike goalBGImage, darkenImage keeps the RectTransform rather than the Image
            // component.
            iv.darkenImage = Ui("Darken", iv.goalView, typeof(Image));
            iv.challengeText = Text("ChallengeText", iv.goalView);
            iv.progressText = Text("ProgressText", iv.goalView);
            iv.goalAnimation = Add<Animation>("GoalAnimation", iv.goalView);
            iv.challengeLayout = Ui("ChallengeLayout", iv.goalView);
            Text("Count", iv.challengeLayout);
            Text("Goal", iv.challengeLayout);
            iv.challengeInfoLayout = Ui("ChallengeInfoLayout", iv.goalView);
            // This is the same Scroll > Viewport > grid nesting as the loadout list, here placed
            // under the challenge info layout.
            iv.infoTypeLayouter = Ui("Layouter", Ui("Viewport", Ui("Scroll", iv.challengeInfoLayout, typeof(ScrollRect))), typeof(GridLayoutGroup));
            iv.progressLayout = Ui("ProgressLayout", iv.goalView);
            Ui("Fox", iv.progressLayout, typeof(Image));
            Text("Text", iv.progressLayout);
            iv.allDoneLayout = Ui("AllDoneLayout", iv.goalView);
            Children(iv.allDoneLayout, 3);
            Text("Text", iv.allDoneLayout);
            // The challenge info switch passes "1" with event_switch_challenge_info.
            iv.challengeInfoButton = Button("ChallengeInfoButton", iv.goalView, Loc.ID.event_switch_challenge_info, "1");
            // The continue button is the start button, which sends button_start.
            iv.continueButton = Button("StartButton", t, Loc.ID.button_start, string.Empty);
            Text("Text", iv.continueButton);
            iv.facebookShareButton = Button("FacebookShareButton", t, Loc.ID.button_take_result_pic, string.Empty); // the game over's results picture
            iv.skipButton = Ui("SkipButton", t);
            using (PlayerLoop.Assets())
            {
                // The goal info template is parentless and holds an icon (child 0) and a text
                // (child 1).
                iv.goalInfoTemplate = Ui("GoalInfo", null);
                Ui("Icon", iv.goalInfoTemplate, typeof(Image));
                Text("Text", iv.goalInfoTemplate);
            }
        }

        // ---------- the panel prefabs (MenuPanels loads them from Prefabs/Menu/Panels/<MENUPANEL>) ----------

        static void RegisterSelectionPanels()
        {
            // Each of the five names becomes a bare mesh object registered at Prefabs/Menu/<name>.
            foreach (string p in new[] { "Charater_spintable_Forest", "CharacterDisplay_Desert", "CharacterDisplay_Arctic", "CharacterDisplay_Oriental", "CharacterDisplay_Premium" })
            {
                // The lambda captures this per-iteration copy, so each factory names its object
                // after its own entry.
                string name = p;
                Resources.RegisterPrefab("Prefabs/Menu/" + name, () => Obj(name, null, typeof(MeshFilter), typeof(MeshRenderer)));
            }
            Panel(Gval.MENUPANEL.SelectionPanel, typeof(SelectionPanel), go =>
            {
                SelectionPanel p = go.GetComponent<SelectionPanel>();
                // The header is made first, which is what makes the scroll view child 1.
                p.header_text = Text("Header", go.transform);
                // child 1 scrolls the items
                p.items = Ui("Items", Ui("Viewport", Ui("Scroll", go.transform, typeof(ScrollRect))), typeof(GridLayoutGroup));
                // Each panel builds its own parentless item template instead of sharing the
                // loadout screen's.
                p.selection_item_template = ItemTemplate();
                p.lowerheader = Ui("LowerHeader", go.transform);
                InfoRefs(p.lowerheader);
                p.accessory_bonus_info = BonusRow();
                // The cancel button sends event_closeselectionpanel, and the panel stores its
                // MouseDownMethodCall, not the transform.
                p.buttonCancel = Button("Cancel", go.transform, Loc.ID.event_closeselectionpanel, string.Empty).GetComponent<MouseDownMethodCall>();
            });
            Panel(Gval.MENUPANEL.CharacterUpgradePanel, typeof(CharacterUpgradePanel), go =>
            {
                CharacterUpgradePanel p = go.GetComponent<CharacterUpgradePanel>();
                // Common fills the four shared fields through out parameters, so the header's info
                // button is always child 0 of these panels.
                Common(go, out p.character_name, out p.ability_image, out p.buttonCancel, out p.upgradeButton);
                // InfoPane hides all four panes as it makes them.
                p.CharacterInfoPanel_locked_basic_character = InfoPane("LockedBasic", go.transform);
                p.CharacterInfoPanel_unlocked_basic_character = InfoPane("UnlockedBasic", go.transform);
                p.CharacterInfoPanel_locked_premium_character = InfoPane("LockedPremium", go.transform);
                p.CharacterInfoPanel_lore = InfoPane("Lore", go.transform);
                p.freeUpdgradeButton = Button("FreeUpgrade", go.transform, Loc.ID.button_free_upgrade, string.Empty);
                p.freeUpgradeCount = Text("Count", p.freeUpdgradeButton);
            });
            Panel(Gval.MENUPANEL.HelperUpgradePanel, typeof(HelperUpgradePanel), go =>
            {
                HelperUpgradePanel p = go.GetComponent<HelperUpgradePanel>();
                Common(go, out p.character_name, out p.ability_image, out p.buttonCancel, out p.upgradeButton);
                p.HelperInfoPanel_locked = InfoPane("Locked", go.transform);
                p.HelperInfoPanel_unlocked = InfoPane("Unlocked", go.transform);
                // Made after Common, so this header text is not the child 0 Header that holds the
                // info button.
                p.header_text = Text("Header", go.transform);
            });
            Panel(Gval.MENUPANEL.AccessoryPanel, typeof(AccessoryPanel), go =>
            {
                AccessoryPanel p = go.GetComponent<AccessoryPanel>();
                Common(go, out p.character_name, out p.ability_image, out p.buttonCancel, out p.upgradeButton);
                p.infoPanel = InfoPane("Info", go.transform);
                p.bonusTemplate = BonusRow();
            });
        }

        /// <summary>
        /// The path is the enum's name, so SelectionPanel registers at
        /// "Prefabs/Menu/Panels/SelectionPanel" and its root object is named SelectionPanel.
        /// </summary>
        static void Panel(Gval.MENUPANEL panel, Type type, Action<GameObject> build)
        {
            Resources.RegisterPrefab("Prefabs/Menu/Panels/" + panel, () =>
            {
                // The explicit cast throws if type does not derive from MenuPanelBase; myPanel is
                // set before build runs.
                GameObject go = Ui(panel.ToString(), null, typeof(AnimatedMenuElement)).gameObject;
                ((MenuPanelBase)go.AddComponent(type)).myPanel = panel;
                // The build callback runs after the panel component is added, which is why the
                // lambdas can fetch it with GetComponent.
                build(go);
                return go;
            });
        }

        // what the unlock/upgrade panels share: the header with the info button (0/0), the name, the ability
        // icon with its lock cover, the cancel button and the action button (1 the click with price text
        // and currency at 1/0/0 and 1/0/1, 2 the label)
        static void Common(GameObject go, out Transform name, out Image ability, out MouseDownMethodCall cancel, out RectTransform action)
        {
            // The info button sends event_switchinfoui with "switch" and sits at 0/0 under the
            // Header.
            Button("InfoButton", Ui("Header", go.transform), Loc.ID.event_switchinfoui, "switch");
            name = Text("Name", go.transform).transform;
            ability = Ui("Ability", go.transform, typeof(Image)).GetComponent<Image>();
            Ui("Lock", ability.transform);
            // Cancel sends event_upgradepanel, the same event as the loadout screen's upgrade
            // button.
            cancel = Button("Cancel", go.transform, Loc.ID.event_upgradepanel, string.Empty).GetComponent<MouseDownMethodCall>();
            action = Ui("ActionButton", go.transform);
            Ui("Shadow", action);
            // Shadow, made first, is the action's child 0 and Click is child 1; Click's Price
            // holds Amount (1/0/0) and Currency (1/0/1), and Click sends loc_none.
            RectTransform price = Ui("Price", Button("Click", action, Loc.ID.loc_none, string.Empty));
            Text("Amount", price);
            Ui("Currency", price, typeof(Image));
            Text("Label", action);
        }

        static RectTransform InfoPane(string name, Transform parent)
        {
            RectTransform pane = Ui(name, parent);
            InfoRefs(pane);
            // Hidden at creation, so each pane stays off until panel code turns it on.
            pane.gameObject.SetActive(false);
            return pane;
        }

        // a row of the hat bonuses: icon (0) and value (1)
        static RectTransform BonusRow()
        {
            RectTransform row = Ui("Bonus", null, typeof(NotificationEventListener));
            // As with the item template's star row, the listener starts with an empty event array.
            row.GetComponent<NotificationEventListener>().MyNotificationEvents = new Loc.ID[0];
            Ui("Icon", row, typeof(Image));
            Text("Value", row);
            return row;
        }
    }
}
