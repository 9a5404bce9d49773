// The character locked screen of scene "init" (its unlock button with the character's price), the
// wake-now button of the loadout's sleeping character, and the prefab of the unlock panel it opens.
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    public static partial class MenuScene
    {
        static void BuildUnlock(MenuContext c)
        {
            // the unlock panel: the shade (child 0), header, question, OK with the price and currency, cancel
            Panel(Gval.MENUPANEL.UnlockPanel, typeof(UnlockPanel), go =>
            {
                UnlockPanel p = go.GetComponent<UnlockPanel>();
                Ui("Shade", go.transform, typeof(Image));
                p.header = Text("Header", go.transform);
                p.objectName = Text("ObjectName", go.transform);
                p.okayButtonMouseDownMethodCall = Button("Ok", go.transform, Loc.ID.button_unlock, string.Empty).GetComponent<MouseDownMethodCall>();
                p.okButtonText = Text("Price", p.okayButtonMouseDownMethodCall.transform);
                p.koinImage = Ui("Currency", p.okayButtonMouseDownMethodCall.transform, typeof(Image)).GetComponent<Image>();
                p.cancelButtonMouseDownMethodCall = Button("Cancel", go.transform, Loc.ID.button_cancel, string.Empty).GetComponent<MouseDownMethodCall>();
            });

            // the character locked screen: the unlock button, with the character's price
            RectTransform unlock = Button("UnlockCharacter", c.screenPanels[(int)ProgressPanelsV2.MenuScreen.CharacterLocked].transform, Loc.ID.ui_character_unlock, string.Empty);
            c.panels.characterUnlockCostText.transform.SetParent(unlock, false);

            // the sleeping character's wake-now button (the price is its child 0)
            Transform wake = c.panels.SelectObjectsPanel.rest_character_immediately.GetChild(1);
            wake.gameObject.AddComponent<Image>();
            wake.gameObject.AddComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_text_usediamondswakeup;
        }
    }
}
