using UnityEngine;
using UnityEngine.UI;
using MySDKCaller;

/// <summary>
/// Credits screen that fills in its version text on init and auto-scrolls that text after a delay.
/// </summary>
public class CreditsPanel : MenuPanelBase {
private UnityEngine.UI.ScrollRect sRect;

public Button moreGamesButton;
public Button logoutButton;

private float startDelay = 2f;
private bool scroll = true;

#region implemented abstract members of MenuPanelBase

	public override void init ()
	{
		// update version and text (if necessary) on init

		LocalizationUIElement textElement = myTransform.GetChild (1).GetChild (0).GetChild (0).GetComponent<LocalizationUIElement> ();

		// The localized text serves as a format string, and its {0} placeholder receives the
		// version string.
		string s = textElement.text;
		string telecomDisclaimer = string.Empty;

		// The disclaimer block, set in smaller text after the version, is added only when the SDK
		// listener is enabled and the feature flag reports it visible.
		if(GlobalController.instance.myGamezSDK.GetComponent<MySDKListener> ().enabled && MySDKCaller.Features.Instance.IsTelecomDisclaimerVisible ())
			telecomDisclaimer = string.Format ("{0}\n\n<size=18>免责声明\n本游戏版权归北京示例游戏公司(ExampleGames)所有，游戏中的文字、\n图片等内容均为游戏版权所有者的个人态度或立场，\n炫彩公司（中国电信）对此不承担任何法律责任。</size>", Application.version);
		else
			telecomDisclaimer = Application.version;
		textElement.text = string.Format (s, telecomDisclaimer);

    // Setup ScrollRect
		sRect = myTransform.GetChild (1).GetComponent<ScrollRect> ();
    
    // Setup Welsano buttons
    if (MySDKCaller.Features.Instance.IsMoreGamesButtonVisible ())
    {
			moreGamesButton.gameObject.SetActive (true);
    }

    // These buttons are only switched on here, never hidden.
    if (MySDKCaller.Billing.Instance.IsShowLogoutButton())
    {
      logoutButton.gameObject.SetActive(true);
    }
  }

	public override void show ()
	{
		ProgressPanelsV2.instance.setPreviousScreenSetupValue (transform, -1);
	}

	protected override void closeMe ()
	{
		animatedMenuElement.hideAnimated ();

		ProgressPanelsV2.instance.changeMenuScreen (12);
	}

	protected override void destroyed ()
	{
	}

	protected override void setupInfo (string arg)
	{
	}

	#endregion

	void Update () {

		if (scroll) {

			// While scrolling is on, the two-second delay is counted down each frame before any
			// movement.
			startDelay -= Time.deltaTime;

			if (startDelay > 0)
				return;

			// 0.024 normalized units per second, so scrolling from top (1) to bottom (0) takes
			// about 42 seconds; sRect must already be set by init.
			sRect.verticalNormalizedPosition -= 0.024f * Time.deltaTime;

			// Once the bottom is reached, scroll stays false, so the text does not scroll again.
			if (sRect.verticalNormalizedPosition <= 0) {
				scroll = false;
			}

		}

	}
}
