using UnityEngine;

/// <summary>
/// Login dialog (Facebook / Google Play account switch): shows the account nickname and closes
/// on OK. The network layer presses OK itself when it resets to logged out.
/// </summary>
public class LoginPanel : MenuPanelBase
{
	public LocalizationUIElement nickText;

	public override void init()
	{
	}

	public override void show()
	{
		animatedMenuElement.showAnimated();
		if (Settings.instance.currentAccount != null)
		{
			updateDisplayNick(Settings.instance.currentAccount.name);
		}
	}

	public void okPressed()
	{
		close();
	}

	public void updateDisplayNick(string nick)
	{
		if (nickText != null)
		{
			nickText.text = nick;
		}
	}

	protected override void closeMe()
	{
		animatedMenuElement.hideAnimated();
	}

	protected override void destroyed()
	{
	}

	// the login dialog has no special info arguments
	protected override void setupInfo(string arg)
	{
	}
}
