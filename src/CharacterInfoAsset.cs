/*
 * Holds the settings for one character or enemy: prefab, movement and combat tuning, sounds, menu
 * art and per-level stats. Fields edited in the inspector are saved in the asset. The progress
 * fields are non-serialized, so they exist only in memory and are set and cleared while the game
 * runs. currLevelIndex points into characterLevelValues, and the level helpers and next-value
 * getters read that array through it.
 */
using UnityEngine; 

[System.Serializable]
public class CharacterInfoAsset : ScriptableObject
{
    #region General Settings
    public	Transform			myPrefab;
	
	[Header("* Play Settings *")]

    public Gval.GLOBALTYPE myType; // Character type - CHARACTER, or ENEMY
    public bool useResourcePool = true;  // For bosses and mission related entities, we don't use pool
    public Gval.ATTACKTYPE attackType;

    public BoostInfoAsset characterBoost;

    public CharacterLevelValues[] characterLevelValues;


    [Header("* Below Play settings only for enemy *")]
    public int health = 100;

    [Tooltip("CHAR/ENEMY: General rotation speed")]

    public float rotationSpeed  		= 175.0f;
    public float speed;
    public Vector3 localCenter;
    public bool randomTurnSpeed			= false;
    public float randomWalkSpeed		= 0.0f;
    public float reactionTime			= 1.0f;
    public bool enterArenaFromOpen;
    public bool enterArenaFromHide		= true;
    public bool canBackUp				= true;

    public float seeDistance			= 30.0f;

    public float weaponReach			= 30.0f;	

    public float weaponRecoil   		= -1.0f;
    public float weaponFiringArch		= 45.0f;
    public int weaponDispersion     	= 15;

    public float firingInterval			= 1.0f;

	// How much every sword swing adds the rotationSpeed (turn speed)
	[Tooltip("CHAR: How fast character starts tightening turning.")]
    public float rotationSpeedInc			= 400.0f;
    public float returnToForwardRunRotation = 4.0f;
    public float maxRotation				= 300.0f;

    public float accelerationSpeed			= 2.0f;
	[Tooltip("CHAR: How much from speed is reduced when turning (0.5f * 20 (speed) = 10")]
    public float decelerationForceAmount	= 0.6f;
	[Tooltip("CHAR: How fast deceleration happens.")]
    public float decelerationSpeed			= 4.0f;

    /// <summary>
    /// Range makes the inspector clamp this value between 1 and 32.
    /// </summary>
    [Range(1, 32)]
    [Tooltip("CHAR: How big jump the character can do when attacking")]
    public float attackBounceForce		= 8.0f;

    [Header("* Audios *")]
    public	ResLoad.SOUNDEFFCLIPS		moveSound;

    public ResLoad.SOUNDEFFCLIPS startSound;
    public ResLoad.SOUNDEFFCLIPS[] attackSounds;
    public ResLoad.SOUNDEFFCLIPS[] boostAttackSounds;

    public ResLoad.SOUNDEFFCLIPS[] deathClips;

    public float RagdollExtraForce = 25000.0f;
     
    [Header("* Dialoque *")]
    public string[] deathCries;
    #endregion

    #region Database values - used in Data Controller

    #region Upgradable values
    /// <summary>
    /// NonSerialized keeps Unity from storing these in the asset, so they hold type defaults until
    /// runtime code assigns them.
    /// </summary>
    [System.NonSerialized] public bool unlocked;
    [System.NonSerialized] public int currLevelIndex;
    [System.NonSerialized] public int staminaUsed;
    [System.NonSerialized] public long timestampLastStaminaRegen;
    [System.NonSerialized] public Gval.CHARACTERENERGYSTATE characterEnergyState;

    /// <summary>
    /// True while an entry exists above the current one; with 3 entries, index 1 gives true and
    /// index 2 gives false.
    /// </summary>
    public bool hasNextLvl
    {
        get
        { return (currLevelIndex + 1) < characterLevelValues.Length; }
    }

    /// <summary>
    /// One-based level number, so index 0 reads as 1.
    /// </summary>
    public int currLevelId
    {
        get
        { return currLevelIndex + 1; }
    }
    #endregion

    #endregion

    #region Menu Setup
    [Header("* Menu Settings *")]

    public Sprite card;
    public Sprite highScoreIcon;
    public Color menuTextColor;

    public Loc.ID charNameId;
    public Loc.ID charLoreId;
    public GeneralConfigsAsset.RestrictionValues restrictionValues;
    public ThemeInfo.Challenge[] challenges;
    #endregion


    /// <summary>
    /// Returns the next level's Health, or the last entry's Health once at the top; with 3 entries
    /// at index 2, entry 2 is returned again. An empty characterLevelValues array makes both
    /// branches index out of range.
    /// </summary>
    public float returnNextHealthValue()
    {
        if (hasNextLvl)
            return characterLevelValues[currLevelIndex + 1].Health;
        else
            return characterLevelValues[characterLevelValues.Length - 1].Health;
    }

    /// <summary>
    /// Same rule as returnNextHealthValue, reading DamageResistance instead.
    /// </summary>
    public float returnNextDamageResistanceValue()
    {
        if (hasNextLvl)
            return characterLevelValues[currLevelIndex + 1].DamageResistance;
        else
            return characterLevelValues[characterLevelValues.Length - 1].DamageResistance;
    }

    /// <summary>
    /// Returns progress to a fresh state: locked, first level, no stamina spent, no regen timestamp
    /// and INACTION energy.
    /// </summary>
    public void resetDatabaseValues()
    {
        unlocked = false;
        currLevelIndex = 0;
        staminaUsed = 0;
        timestampLastStaminaRegen = 0;
        characterEnergyState = Gval.CHARACTERENERGYSTATE.INACTION;
    }

    /// <summary>
    /// One entry per level, selected by currLevelIndex; only Health and DamageResistance are read
    /// in this class.
    /// </summary>
    [System.Serializable]
    public struct CharacterLevelValues
    {
        public bool UpdgradeAbility;
        public float Health;
        public float DamageResistance;
        public float Stamina;
        public int priceKoins;
    }
}
