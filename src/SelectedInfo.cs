using UnityEngine;

/// <summary>
/// Info pane of the loadout screen (SelectObjectsPanel.selectedInfoRect): name, lore and ability
/// of what was selected last - the character, the helper or the accessory. Its texts are the
/// InfoPanelReferences on the same object.
/// </summary>
public class SelectedInfo : MonoBehaviour
{
	enum Shown { Character, Helper, Accessory }

	Shown shown = Shown.Character;
	CharacterInfoAsset lastCharacter;
	BoostInfoAsset.Boost lastHelper;
	Loc.ID lastAccessory = Loc.ID.loc_none;

	public void showSelectedInfo()
	{
		// the selection that changed since the last call is the one to show
		Loc.ID accessory = GlobalController.currentAccessory.shopItems.shopItemID;
		if (GlobalController.selectedCharacter != lastCharacter)
			shown = Shown.Character;
		else if (GlobalController.currentGeneralBoost != lastHelper)
			shown = Shown.Helper;
		else if (accessory != lastAccessory)
			shown = Shown.Accessory;
		lastCharacter = GlobalController.selectedCharacter;
		lastHelper = GlobalController.currentGeneralBoost;
		lastAccessory = accessory;

		if (shown == Shown.Helper && lastHelper == null)
			shown = Shown.Character;
		if (shown == Shown.Accessory && accessory == Loc.ID.loc_none)
			shown = Shown.Character;

		InfoPanelReferences refs = GetComponent<InfoPanelReferences>();
		if (refs == null)
			return;

		string header = string.Empty, lore = string.Empty, ability = string.Empty;
		switch (shown)
		{
		case Shown.Character:
			if (lastCharacter != null)
			{
				header = Loc.getString(lastCharacter.charNameId);
				lore = Loc.getString(lastCharacter.charLoreId);
				BoostInfoAsset.Boost boost = lastCharacter.characterBoost.boosts[0];
				ability = GloFu.changeStringColor(Loc.getString(Loc.ID.ui_text_ability), ResLoad.instance.generalConfigsAsset.orangeTextCOlor)
					+ "\n\n" + Loc.getString(boost.boostName) + "\n\n" + Loc.getString(boost.boostDescription);
			}
			break;
		case Shown.Helper:
			header = Loc.getString(lastHelper.boostName);
			lore = Loc.getString(lastHelper.boostLoreId);
			ability = GloFu.changeStringColor(Loc.getString(Loc.ID.ui_text_power), ResLoad.instance.generalConfigsAsset.orangeTextCOlor)
				+ "\n\n" + Loc.getString(lastHelper.boostDescription);
			break;
		case Shown.Accessory:
			header = Loc.getString(accessory);
			ability = GloFu.returnAccessoryEffectString(GlobalController.currentAccessory);
			break;
		}

		if (refs.header_text != null)
			refs.header_text.text = header;
		if (refs.lore_text != null)
			refs.lore_text.text = lore;
		if (refs.ability_text != null)
			refs.ability_text.text = ability;
	}
}
