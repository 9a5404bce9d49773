/*
 * Shows one shared modal popup whose visible buttons and texts depend on a POPUPTYPE, and reports
 * which button was pressed. showPopup first hides every element and then enables the set for the
 * requested type. Button presses arrive through popupButtonPressed, which sets okPressed or
 * cancelPressed and calls the optional callback. waitOkListenerPressed polls those flags once per
 * frame, copies the cancel state into ProgressPanelsV2, undoes the darkening if this popup added
 * it, and destroys the popup. The SOFTWARE_UPDATE type ends the process on cancel, and also on
 * confirm when no update is available.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System;
using MySDKCaller;


public class PopupPanel : MonoBehaviour
{
	public enum POPUPTYPE
	{
		NONE,
		ERROR,
		INFO,
		SELECTION,
		SOFTWARE_UPDATE,
		GOAL_RESTRICTED,
		SECURITYPERMISSION,
		SECURITYPERMISSIONREADWRITE,
		CONFIRMBUY
	}

	/// <summary>
	/// The callback receives "cancelPressed" with true, or "okPressed" with false.
	/// </summary>
	public delegate void PopUpCallbackDelegate(string message, bool cancelPressed);

	public LocalizationUIElement popupText;
	public Image foxImage;
	public Button okButton;
	public Button yesButton;
	public Button buyButton;
	public Button cancelButton;

	public RectTransform icons_Security;
	public RectTransform Text_security;

	[NonSerialized]
	public bool okPressed;
	[NonSerialized]
	public bool cancelPressed;
	[NonSerialized]
	public POPUPTYPE myType;
	[NonSerialized]
	public bool darkenedBeforePopup = false;

	public PopUpCallbackDelegate mycallbackDelegate;

	Transform targetObject;

	void Awake()
	{
	}

	/// <summary>
	/// Points the yes, cancel and ok buttons' MouseDownMethodCall at the fox guide object. It then
	/// darkens the menu immediately only if it was not already darkened.
	/// </summary>
	void Start()
	{
		okPressed = false;
		cancelPressed = false;

		yesButton.GetComponent<MouseDownMethodCall>().target = foxGuide.instance.gameObject;
		cancelButton.GetComponent<MouseDownMethodCall>().target = foxGuide.instance.gameObject;
		okButton.GetComponent<MouseDownMethodCall>().target = foxGuide.instance.gameObject;


		if(MainMenu.instance.darkening == MainMenu.DarkeningStatus.NotDarkened)
		{
			MainMenu.instance.setDarkenEnabled(true, 0f);
			darkenedBeforePopup = false;
		}
		else
			darkenedBeforePopup = true;
	}
	/// <summary>
	/// Both shorter overloads pass a null callback. The three-argument one also passes a null
	/// sprite and an empty arg, which only CONFIRMBUY reads.
	/// </summary>
	public void showPopup(PopupPanel.POPUPTYPE type, string popupText)
	{
		showPopup(type, popupText, null );
	}


	public void showPopup(PopupPanel.POPUPTYPE type, string popupText, PopUpCallbackDelegate callbackDel)
	{
		showPopup(type, popupText, callbackDel, null, string.Empty);
	}

	public void showPopup(PopupPanel.POPUPTYPE type, string popupText, PopUpCallbackDelegate callbackDel, Sprite sprite, string arg)
	{
		// Clearing every element first makes sure no button or text from an earlier popup type
		// stays visible. A NONE type therefore shows nothing.
		disableAllTypes();

		myType = type;
		if (type == POPUPTYPE.ERROR)
		{
			okButton.gameObject.SetActive(true);
			this.popupText.gameObject.SetActive(true);
			this.popupText.GetComponent<LocalizationUIElement>().text = popupText;
		}
		else if (type == POPUPTYPE.INFO)
		{
			okButton.gameObject.SetActive(true);
			this.popupText.gameObject.SetActive(true);
			this.popupText.GetComponent<LocalizationUIElement>().text = popupText;
		}
		else if (type == POPUPTYPE.SELECTION)
		{
			yesButton.gameObject.SetActive(true);
			cancelButton.gameObject.SetActive(true);
			this.popupText.gameObject.SetActive(true);
			this.popupText.GetComponent<LocalizationUIElement>().text = popupText;
		}
		else if (type == POPUPTYPE.SOFTWARE_UPDATE)
		{
			// When the SDK is ready, the text gets the new version size in parentheses, and the
			// cancel button is relabeled to exit the game. Otherwise only an ok button is offered.
			if (Features.Instance.IsMySDKReady())
			{
				this.popupText.GetComponent<LocalizationUIElement>().text = popupText + "\n" + string.Format("({0})", Features.Instance.GetNewVersionSize());
				this.yesButton.gameObject.SetActive(true);
				this.cancelButton.transform.GetChild(0).GetComponent<LocalizationUIElement>().id = Loc.ID.button_exitGame;
				this.cancelButton.transform.GetChild(0).GetComponent<LocalizationUIElement>().refresh(true);
				this.cancelButton.gameObject.SetActive(true);
			}
			else
			{
				this.popupText.GetComponent<LocalizationUIElement>().text = popupText;
				this.okButton.gameObject.SetActive(true);
			}
			this.popupText.gameObject.SetActive(true);
		}
		else if (type == POPUPTYPE.GOAL_RESTRICTED)
		{
            // Uses the yes and cancel buttons as two choices, relabeled select and start, with a
            // yellow sprite on cancel. Each writes a different arg1 into its MouseDownMethodCall.
            cancelButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Menu/UI_BUTTON_YELLOW_rectangle");
            yesButton.transform.GetChild(0).GetComponent<LocalizationUIElement>().id = Loc.ID.ui_select;
			yesButton.transform.GetChild(0).GetComponent<LocalizationUIElement>().refresh(true);
			yesButton.GetComponent<MouseDownMethodCall>().arg1 = "0";// save goal restriction and start new challenge
			cancelButton.transform.GetChild(0).GetComponent<LocalizationUIElement>().id = Loc.ID.button_start;
			cancelButton.transform.GetChild(0).GetComponent<LocalizationUIElement>().refresh(true);
			cancelButton.GetComponent<MouseDownMethodCall>().arg1 = "1";		// just start new challenge
			cancelButton.gameObject.SetActive(true);
			yesButton.gameObject.SetActive(true);
			this.popupText.gameObject.SetActive(true);
			this.popupText.GetComponent<LocalizationUIElement>().text = popupText;
		}
		else if (type == POPUPTYPE.SECURITYPERMISSION)
		{
			// Both permission types ignore the popupText argument and show an icon plus a fixed
			// localized message. No button is enabled for them.
			icons_Security.gameObject.SetActive(true);
			icons_Security.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Menu/securitypermission");
			Text_security.gameObject.SetActive(true);
			Text_security.GetComponent<Text>().text = Loc.getString(Loc.ID.fox_guide_permissionneeded);
		}
		else if (type == POPUPTYPE.SECURITYPERMISSIONREADWRITE)
		{
			icons_Security.gameObject.SetActive(true);
			icons_Security.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Menu/androidsecurityqueryreadwrite");
			Text_security.gameObject.SetActive(true);
			Text_security.GetComponent<Text>().text = Loc.getString(Loc.ID.ui_text_permissioneededreadwrite);
		}
		else if(type == POPUPTYPE.CONFIRMBUY)
		{
			this.popupText.GetComponent<LocalizationUIElement>().text = popupText;
			this.popupText.gameObject.SetActive(true);
			// The buy button's first child holds the price label (arg) and the currency image
			// (sprite).
			buyButton.transform.GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = arg;
			buyButton.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = sprite;
			cancelButton.gameObject.SetActive(true);
			buyButton.gameObject.SetActive(true);
		}
		// The callback is stored last. A null replaces any callback from an earlier call.
		mycallbackDelegate = callbackDel;
	}

	/// <summary>
	/// Polls once per frame until either flag is set. Callers can yield on this coroutine and then
	/// read ProgressPanelsV2.popupCancelPress.
	/// </summary>
	public IEnumerator waitOkListenerPressed()
	{
		while (true)
		{
			if (okPressed || cancelPressed)
			{
				ProgressPanelsV2.instance.popupCancelPress = cancelPressed;
				break;
			}
			yield return null;
		}
		if (darkenedBeforePopup == false)
			MainMenu.instance.setDarkenEnabled(false, 0f);
		ProgressPanelsV2.instance.destroyPopup();
	}

	/// <summary>
	/// Sets the matching flag first. For SOFTWARE_UPDATE, cancel kills the process, and confirm
	/// starts the update activity or kills the process when no update is available.
	/// </summary>
	public void popupButtonPressed(bool wasItCancelButton)
	{
		if (wasItCancelButton)
		{
			cancelPressed = true;
			if (this.myType == PopupPanel.POPUPTYPE.SOFTWARE_UPDATE)
			{
				System.Diagnostics.Process.GetCurrentProcess().Kill();
			}
		}
		else
		{
			okPressed = true;
			if (this.myType == POPUPTYPE.SOFTWARE_UPDATE)
			{
				if (Features.Instance.IsUpdateAvailable())
				{
					Features.Instance.StartUpdateActivity();
				}
				else
				{
					System.Diagnostics.Process.GetCurrentProcess().Kill();
				}
			}
		}

		// Cancel is checked before ok, so the callback gets exactly one call per press.
		if(mycallbackDelegate != null)
		{
			if(cancelPressed)
			{
				mycallbackDelegate("cancelPressed", true);
			}
			else if(okPressed)
			{
				mycallbackDelegate("okPressed", false);
			}
		}
	}

	void disableAllTypes()
	{
		popupText.gameObject.SetActive(false);
		foxImage.gameObject.SetActive(false);
		okButton.gameObject.SetActive(false);
		yesButton.gameObject.SetActive(false);
		buyButton.gameObject.SetActive(false);
		cancelButton.gameObject.SetActive(false);
		icons_Security.gameObject.SetActive(false);
		Text_security.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
	}
}
