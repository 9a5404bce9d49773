/*
 * A ScriptableObject that holds game-wide tuning data. It nests enums and serializable structs for
 * shop items, packs, gifts, coin prefabs, boost-drop bands and slippery-surface settings,
 * alongside prices, limits and colors. Two static spawn caps live outside the asset data. The few
 * methods here only look values up in these arrays and fields.
 */
using UnityEngine;

[System.Serializable]
public class GeneralConfigsAsset : ScriptableObject
{
	#region public structs

	public enum SHOP_ITEM_TYPE
	{
		NONE,
		KOIN,
		DIAMOND,
		ENERGY,
		ENERGY_FILL,
		ENERGY_CAPACITY,
		ENERGY_FROM_AD,
		ACCESSORY,
		PACK
	}

	public enum AMOUNT_TYPE
	{
		SMALL,
		MEDIUM,
		LARGE
	};

	public enum GIFT_TYPE
	{
		FREE,
		BRONZE,
		SILVER,
		GOLD,
		MULTIPLAYER
	};

	public enum GIFT_REWARDS
	{
		KOINS,
		DIAMONDS,
		BOOSTBACK,
		ENERGY,
		NONE
	};


	public enum SURFACETYPE
	{
		DIRT,
		ICE,
		OIL,
		SAND
	}

	/// <summary>
	/// Covers play counts from playTimes (inclusive) up to maxPlayTimes (exclusive).
	/// returnCurrentBoostChance returns percentageIncreasePerPlay for the band that contains the
	/// current count.
	/// </summary>
	[System.Serializable]
	public struct BoostDropValues
	{
		public int playTimes;
		public int maxPlayTimes;
		public float percentageIncreasePerPlay;
	}


	[System.Serializable]
	public struct RestrictionValues
	{
		public bool premiumCharacter;
		
		[Tooltip ("LEGACY: Left here for old data reasons. DONT REMOVE!")]
		public int playerLevel;
		
		[Tooltip("Unlocks characters and levels based on star count")]
		public int unlock_challengesCompleted;
		
		public ThemeInfo.THEME themeRestriction;
		
		public int priceDiamonds;
		public int priceKoins;
		
		
		/// <summary>
		/// Delegates to GloFu.getPrice, which writes the price through the ref parameter. Its bool
		/// result is returned unchanged.
		/// </summary>
		public bool getPrice( ref int price )
		{
			bool usingKoins = GloFu.getPrice( priceDiamonds, priceKoins, ref price );
			return usingKoins;
		}
	}


	[System.Serializable]
	public struct ShopItemValues
	{
		public GeneralConfigsAsset.SHOP_ITEM_TYPE itemType;
		
		public Loc.ID shopItemID;
		
		public ResLoad.EMenuImages itemIconId;
		
		/// <summary>
		/// Both icon properties look the sprite up again on every read and do not cache it.
		/// </summary>
		public Sprite getIcon_shop { get { return GloFu.getShopMenuImage( itemIconId ); } }
		public Sprite getIcon_hat { get { return GloFu.getHatMenuImage( itemIconId ); } }

		public Color textColor;
		
		public int gainAmount;
		
		public GeneralConfigsAsset.SHOP_ITEM_TYPE costType;
		public float costAmount;

		[Header("Needed only if itemType = PACK")]
		public PackItemValues[] packItems;
	}

	[System.Serializable]
	public struct PackItemValues
	{
		public Gval.GLOBALTYPE itemType;
		public int gainAmount;
	}


	[System.Serializable]
	public struct RandomChallengeSet
	{
		public Gval.GOALSSETTYPE goalSetType;
		public RandomGoal[] randomGoal;
	}

	[System.Serializable]
	public class RandomGoal
	{
		public ThemeInfo.Challenge challenge;
	}


	[System.Serializable]
	public struct GiftAmountValues
	{
		public GeneralConfigsAsset.AMOUNT_TYPE amount;
		public int rewardSum;
		/// <summary>
		/// A chance between 0 and 1.
		/// </summary>
		public float changeToGet; // Use 0-1 percent values,
	}

	[System.Serializable]
	public struct GiftRewardValues
	{
		public GeneralConfigsAsset.GIFT_REWARDS reward;
		public Sprite rewardIcon;
		[Header("Amount with lowest changeToGet comes first.")]
		public GiftAmountValues[] amounts;
	}

	[System.Serializable]
	public struct GiftValues
	{
		public GeneralConfigsAsset.GIFT_TYPE giftType;
		public GiftRewardValues[] rewardValues;
	}

	[System.Serializable]
	public struct KoinValues
	{
		public int value;
		public Transform prefab;
	}

	[System.Serializable]
	public struct SlipSurfaceConfig
	{
		public GeneralConfigsAsset.SURFACETYPE surfaceType;
		
		// By assigning these two values, we can create slippery surfaces:
		public float drag;
		public float rotationSpeedInc;

		// Use this value when using Physics.AddRelativeForce( Vector3.forward * forceAmt, ForceMode.Acceleration )
		public float slowDownForceDec;
		
		
		/// <summary>
		/// Assigns every field, as a struct constructor with parameters must.
		/// </summary>
		public SlipSurfaceConfig( GeneralConfigsAsset.SURFACETYPE surfaceType,
		                  float drag,
		                  float rotationSpeedInc,
		                  float slowDownForceDec )
		{
			this.drag = drag;
			this.rotationSpeedInc = rotationSpeedInc;
			this.surfaceType = surfaceType;
			this.slowDownForceDec = slowDownForceDec;
		}
	}
	#endregion


	#region public parameters
	/// <summary>
	/// Static, so these caps are not stored in the asset and are shared by all users at runtime.
	/// </summary>
	public static int EnemiesMaxSpawnCount = 12;
	public static int VehiclesMaxSpawnCount = 6;
	
	public int MPEnergyTimerSkipPrice;
	
	// Changes based on how many times user has played
	public BoostDropValues[] boostDropValues;

	// Random Goals
	public RandomChallengeSet[] randomChallengeSets;

	public Texture premiumBackground;
	
	public Color forestThemeColor;
	public Color wildwestThemeColor;
	public Color arcticThemeColor;
	public Color orientalThemeColor;
	public Color premiumColor;
	public Color orangeTextCOlor;
	public Color greenTextColor;
	public Color koinsLostColor;
	public Color menuTextOrangeColor;
	
	// Gift settings:
	public ShopItemValues[] shopItems;
	public GiftValues[] gifts;
	public KoinValues[] koinValues;
	public KoinValues[] koinValuesMenu;

	public SlipSurfaceConfig[] slipSurfaceConfigs;
	
	/// <summary>
	/// Initializers only set defaults for new assets; values saved in an existing asset override
	/// them.
	/// </summary>
	public int skipChallengeDiamondCost = 100;
	public int fillCharacterEnergyCost = 50;
	public float playerContinueWaitTime = 5f;

	public int vaultDestroyKoinReward = 20000;
	public int vaultDestroyDiamondReward = 400;

	[Tooltip ("From which challenge we flip camera to 'mirror' level.")]
	public int challengeIdToFlipCamera180Degrees = 5;

	[Tooltip ("How many attempts are allowed to continue after death.")]
	public int continueAfterDeathMaxCount = 3;

	[Tooltip ("How much it costs more diamonds to continue after each subsequent death.")]
	public int continueAfterDeathDiamondsExpenceIncrease = 10;

	[Tooltip ("Max XP Level player can achieve")]
	public int maxXPLevel = 75;

	public int bosslevelId = 5;

	[Tooltip ("How much time we add to animal sleep time by default (2h currently)")]
	public int cbes_default_time_add = 3;
	#endregion
	

	#region public methods
	/// <summary>
	/// Any theme outside the four checked falls back to white.
	/// </summary>
	public Color returnThemeColor( ThemeInfo.THEME themeId )
	{
		if( themeId == ThemeInfo.THEME.FOREST ) return forestThemeColor;
		if( themeId == ThemeInfo.THEME.WILDWEST ) return wildwestThemeColor;
		if( themeId == ThemeInfo.THEME.ARCTIC ) return arcticThemeColor;
		if( themeId == ThemeInfo.THEME.ORIENTAL ) return orientalThemeColor;
		
		return Color.white;
	}
	
	public Color returnPremiumColor()
	{
		return premiumColor;
	}
	
	/// <summary>
	/// Returns the first band that contains playTimes. For example, with bands {0,10,0.1} and
	/// {10,20,0.2}, playTimes 10 yields 0.2 and playTimes 25 yields 0. When bands overlap, the
	/// earlier entry wins.
	/// </summary>
	public float returnCurrentBoostChance( int playTimes )
	{
		for( int i = 0, len = boostDropValues.Length; i < len; i++ )
			if( boostDropValues[i].playTimes <= playTimes && boostDropValues[i].maxPlayTimes > playTimes )
				return boostDropValues[i].percentageIncreasePerPlay;
		
		return 0f;
	}

	/// <summary>
	/// Falls back to the first config when no entry matches. An empty array throws at that
	/// fallback.
	/// </summary>
	public GeneralConfigsAsset.SlipSurfaceConfig getSurfaceValues( GeneralConfigsAsset.SURFACETYPE surfaceType )
	{
		for( int i = 0, len = slipSurfaceConfigs.Length; i < len; i++ )
			if( slipSurfaceConfigs[i].surfaceType == surfaceType )
				return slipSurfaceConfigs[i];

		return slipSurfaceConfigs[0];
	}

	#endregion
	
}
