/*
 * Lists every character definition, plus one premium icon color shared across themes.
 */
using UnityEngine;

[System.Serializable]
public class CharacterAssets : ScriptableObject
{
    public CharacterInfoAsset[] characters;
	public Color themeIconColorPremium;
}
