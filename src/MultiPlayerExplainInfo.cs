/*
 * A menu panel that starts darkening when shown, updates it each frame, and fades the background
 * while its animated element hides.
 */
using UnityEngine;

public class MultiPlayerExplainInfo : MenuPanelBase
{

	// Update is called once per frame



	void Update()
	{
		updateDarkening();
	}

	public override void show()
	{
		setDarkening();
		animatedMenuElement.showAnimated();
	}

	protected override void closeMe()
	{
		fadingBackGround = true;
		animatedMenuElement.hideAnimated();
	}

	protected override void destroyed()
	{
	}

	protected override void setupInfo(string arg)
	{
	}

	public override void init()
	{
	}
}
