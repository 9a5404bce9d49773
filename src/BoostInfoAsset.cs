/*
 * Holds designer-set boost definitions as a ScriptableObject: each Boost carries localization ids,
 * an array of per-level BoostSet values and runtime-only counters. Level lookups mostly clamp
 * currLevel to the last entry, so an over-upgraded boost keeps reading its top level. Each
 * activated() call lengthens the recharge, first by a flat amount and then by a percentage, and
 * reset() restores the base rate. Text helpers fill the localized effectInfo format string with
 * duration, effect, extraValue and triggerScore as arguments 0 to 3.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BoostInfoAsset : ScriptableObject
{
    [System.Serializable]
	public class Boost
	{
        public Loc.ID boostName, boostLoreId, boostDescription, effectInfo, effectUnit;

		public Gval.GLOBALTYPE myGlobalType;

		[Tooltip("How many times boost can be used during play")]
		public int boostMaxPlayCount;
		
		public BoostSet[] boostLevels;       

		public bool timedBoost;
		public bool knocksIncTime;
		public bool hitsIncTime;
		public float rechargePrice = 0;

        [Tooltip("how many seconds the recharge time increases per use. Flat value is added first")]
		public float rechargeDelayIncrease_flat;
        [Tooltip("how much the recharge time increases per use. Flat value is added first")]
        public float rechargeDelayIncrease_percentage;

		/// <summary>
		/// Fields marked NonSerialized are runtime state and are never saved into the asset.
		/// </summary>
		[System.NonSerialized] public Gval.BOOSTTYPE boostButtonType;
		[System.NonSerialized] public float boostTimeCount = 0;
		[System.NonSerialized] public TIMED_BOOST_STATE timedBoostState;
		[System.NonSerialized] public float cameraValueInc;
		/// <summary>
		/// Set by reset and activated to 1 / (triggerScore + extraRechargeTime); as an
		/// auto-property it is not serialized by Unity.
		/// </summary>
		public float timedBoostMenuIconInc { get; private set; }
        [System.NonSerialized] public bool unlocked = false;
		[System.NonSerialized] public int usesLeft;
		[System.NonSerialized] public float extraRechargeTime = 0;
		[System.NonSerialized] public int currLevel=0;

        /// <summary>
        /// usesLeft is fixed at 5 here rather than taken from boostMaxPlayCount, and boostLoreId
        /// and the two recharge-increase fields keep their defaults.
        /// </summary>
        public Boost(Loc.ID boostName, Loc.ID boostDescription, Loc.ID effectInfo, Loc.ID effectUnit, BoostSet[] boostLevels,
			int boostMaxPlayCount, float timedBoostMenuIconInc, float boostTimeCount, TIMED_BOOST_STATE timedBoostState, float cameraValueInc, 
			bool timedBoost, bool knocksIncTime, bool hitsIncTime, float rechargePrice, Gval.BOOSTTYPE boostButtonType,
			Gval.GLOBALTYPE globalType)
		{
            this.boostName = boostName;
            this.boostDescription = boostDescription;
            this.effectInfo = effectInfo;
            this.effectUnit = effectUnit;
			this.boostLevels = boostLevels; 
			this.boostMaxPlayCount = boostMaxPlayCount;
			this.timedBoostMenuIconInc = timedBoostMenuIconInc;
			this.boostTimeCount = boostTimeCount;
			this.timedBoostState = timedBoostState;
			this.cameraValueInc = cameraValueInc;
			this.timedBoost = timedBoost;
			this.knocksIncTime = knocksIncTime;
			this.hitsIncTime = hitsIncTime;
			unlocked = false;
			usesLeft = 5;
			currLevel = 0;
			this.rechargePrice = rechargePrice;
			this.boostButtonType = boostButtonType;	
			this.myGlobalType = globalType;	
		}

        /// <summary>
        /// Clamps currLevel, then sets the icon step from the bare trigger score, e.g. triggerScore
        /// 50 gives 1 / 50 = 0.02. Indexing needs at least one level.
        /// </summary>
        public void reset()
        {
            // Don't reset unlocked
            if (currLevel >= boostLevels.Length)
                currLevel = boostLevels.Length - 1;
            timedBoostMenuIconInc = 1.0f / boostLevels[currLevel].triggerScore;
            extraRechargeTime = 0;
        }

        /// <summary>
        /// Each call grows extraRechargeTime, so later recharges are slower until reset() clears
        /// it.
        /// </summary>
        public void activated()
        {
            if (currLevel >= boostLevels.Length)
                currLevel = boostLevels.Length - 1;

            // 1) 
            // Add on flat increase to recharge delay
            extraRechargeTime += rechargeDelayIncrease_flat;

            // 2)
            // Add on percentage increase based on percentage of current trigger
            extraRechargeTime += boostLevels[currLevel].triggerScore * (rechargeDelayIncrease_percentage / 100);

            // Example: triggerScore 100, flat 5, percentage 10 gives extra 5 + 10 = 15 and a step
            // of 1 / 115; a second call gives extra 30 and 1 / 130.
            timedBoostMenuIconInc = 1.0f / (boostLevels[currLevel].triggerScore + extraRechargeTime);

            // usesLeft stops at zero and never goes negative.
            if (usesLeft > 0)
                usesLeft--;
        }

        /// <summary>
        /// While currLevel is in range this picks any level at random, not the current one; past
        /// the end it returns a new empty BoostSet.
        /// </summary>
        public BoostSet returnRandomLevel
        {
            get
            {
                if (currLevel > boostLevels.Length - 1)
                    return new BoostSet();
                else
                    return boostLevels[UnityEngine.Random.Range(0, boostLevels.Length)];
            }
        }

		/// <summary>
		/// The effect is reported when positive, otherwise the duration; an empty level array gives
		/// 0.
		/// </summary>
		public float returnMaxLevelValue
		{
			get
			{
				if (boostLevels.Length > 0)
				{
					if (boostLevels[boostLevels.Length - 1].effect > 0)
						return boostLevels[boostLevels.Length - 1].effect;
					else
						return boostLevels[boostLevels.Length - 1].duration;
				}
				else
					return 0.0f;
			}
		}

		/// <summary>
		/// Same effect-or-duration rule as the max value, with an out-of-range currLevel read as
		/// the last level.
		/// </summary>
		public float returnCurrentBoostValue
		{
			get
			{
				if (currLevel > boostLevels.Length - 1)
				{
					if (boostLevels[boostLevels.Length - 1].effect > 0)
						return boostLevels[boostLevels.Length - 1].effect;
					else
						return boostLevels[boostLevels.Length - 1].duration;
				}
				else
				{
					if (boostLevels[currLevel].effect > 0)
						return boostLevels[currLevel].effect;
					else
						return boostLevels[currLevel].duration;
				}
			}
		}

		/// <summary>
		/// Returns 0 once there is no higher level.
		/// </summary>
		public float returnNextBoostValue
		{
			get
			{
				if (currLevel+1 < boostLevels.Length)
				{
					if (boostLevels[currLevel+1].effect > 0)
						return boostLevels[currLevel+1].effect;
					else
						return boostLevels[currLevel+1].duration;
				}
				else
					return 0.0f;
			}
		}

		public BoostSet curr {
			get { 
				if (currLevel > boostLevels.Length - 1)
					return boostLevels[boostLevels.Length -1];
				return boostLevels [currLevel];
			}
		}
			
		/// <summary>
		/// At the top level this returns the last level itself, so hasNextLvl is needed to tell
		/// whether an upgrade exists.
		/// </summary>
		public BoostSet nextLvl {
			get { 
				if (currLevel + 1 > boostLevels.Length - 1)
					return boostLevels [boostLevels.Length - 1];
				return boostLevels [currLevel + 1];
			}
		}
		public bool hasNextLvl {
			get {
				return currLevel + 1 < boostLevels.Length;
			}
		}

		/// <summary>
		/// The icon name is boostName, an underscore and a number: currLevel 0 in range gives "_1",
		/// while an out-of-range currLevel uses Length, the top level's number.
		/// </summary>
		public Sprite getBoostIcon()
		{
			if (currLevel > boostLevels.Length - 1)
				return GloFu.getCharacterBoostImage (boostName.ToString () + "_" + boostLevels.Length);
			return GloFu.getCharacterBoostImage(boostName.ToString() + "_" + (currLevel + 1));
		}

		/// <summary>
		/// Levels past the end give an empty string.
		/// </summary>
		public string getInfoText(int level)
		{
			if (level >= boostLevels.Length)
				return string.Empty;
			return string.Format(Loc.getString(effectInfo), boostLevels [level].duration, boostLevels [level].effect, boostLevels [level].extraValue, boostLevels [level].triggerScore);
		}

		/// <summary>
		/// currLevel is used unclamped here, so it must be a valid index; at the top level
		/// nextValues is the same array as maxValues.
		/// </summary>
		public BoostUpgradeValues getBoostStats()
		{
			BoostUpgradeValues bvalues = new BoostUpgradeValues ();
			bvalues.descriptions = Loc.getString (effectInfo).Split ('\n');
			bvalues.currentValues = new object[]{ boostLevels[currLevel].duration, boostLevels[currLevel].effect,  boostLevels[currLevel].extraValue, boostLevels[currLevel].triggerScore};
			bvalues.maxValues = new object[]{ boostLevels[boostLevels.Length-1].duration, boostLevels[boostLevels.Length-1].effect,  boostLevels[boostLevels.Length-1].extraValue, boostLevels[boostLevels.Length-1].triggerScore};
			if (currLevel < boostLevels.Length - 1) 
			{
				bvalues.nextValues = new object[]{ boostLevels[currLevel+1].duration, boostLevels[currLevel+1].effect,  boostLevels[currLevel+1].extraValue, boostLevels[currLevel+1].triggerScore};

			} 
			else
				bvalues.nextValues = bvalues.maxValues;
			bvalues.usedBoostValues = new int[bvalues.descriptions.Length];
			for (int i = 0; i < bvalues.descriptions.Length; i++) 
			{
				// Reads the one character at the position given by
				// GloFu.getArgumentIndexFromString and parses it as a digit, e.g. '1' gives 1; a
				// non-digit leaves 0.
				int.TryParse (bvalues.descriptions[i][GloFu.getArgumentIndexFromString(bvalues.descriptions[i])].ToString (), out bvalues.usedBoostValues[i]);
			}
				
			return bvalues;
		}

		/// <summary>
		/// Out-of-range levels read the last level. Any text that does not split into exactly two
		/// lines becomes two single spaces, so callers always get two entries.
		/// </summary>
		public string[] getEffectInfo (int level)
		{
			string[] lines;
			if (level <= boostLevels.Length - 1)
				lines = string.Format (Loc.getString (effectInfo), boostLevels [level].duration, boostLevels [level].effect, boostLevels [level].extraValue, boostLevels [level].triggerScore).Split ('\n');
			else
				lines = string.Format (Loc.getString (effectInfo), boostLevels [boostLevels.Length - 1].duration, boostLevels [boostLevels.Length - 1].effect, boostLevels [boostLevels.Length - 1].extraValue, boostLevels [boostLevels.Length - 1].triggerScore).Split ('\n');
			if (lines.Length != 2)
				return new string[]{ " ", " " };
			return lines;
		}

		public string[] getMaxEffectInfo ()
		{
			string[] lines = string.Format (Loc.getString (effectInfo), boostLevels [boostLevels.Length - 1].duration, boostLevels [boostLevels.Length - 1].effect, boostLevels [boostLevels.Length - 1].extraValue, boostLevels [boostLevels.Length - 1].triggerScore).Split ('\n');
			if (lines.Length != 2)
				return new string[]{ " ", " " };
			return lines;
		}
	}

        public Gval.BOOSTTYPE buttonType;
		public Boost[] boosts;

	/// <summary>
	/// Returns the index of the first boost with a matching global type, or -1 when none matches.
	/// </summary>
	public int globalTypeToIndex(Gval.GLOBALTYPE t)
	{
		for (int i = 0; i < boosts.Length; i++) {
			if (boosts [i].myGlobalType == t)
				return i;
		}
		return -1;
	}

		/// <summary>
		/// Range with int arguments excludes max, so every index from 0 to Length - 1 is equally
		/// likely.
		/// </summary>
		public Boost getRandomBoost()
		{
			int max = boosts.Length;
			int num = UnityEngine.Random.Range (0, max);
			return boosts[num];
		}

		/// <summary>
		/// The three value arrays keep the order duration, effect, extraValue, triggerScore,
		/// matching format arguments 0 to 3; usedBoostValues holds one parsed digit per description
		/// line.
		/// </summary>
		public struct BoostUpgradeValues
		{
			public string[] descriptions;
			public object[] currentValues, maxValues, nextValues;
			public int[] usedBoostValues;

			public BoostUpgradeValues(string[] descriptions, object[] currentValues, object[] maxValues, object[] nextValues, int[] usedBoostValues)
			{
				this.descriptions = descriptions;
				this.currentValues = currentValues;
				this.maxValues = maxValues;
				this.nextValues = nextValues;
				this.usedBoostValues = usedBoostValues;
			}
		}

		/// <summary>
		/// One upgrade level: its recharge score, the effect numbers and the visuals shown for it.
		/// </summary>
		[System.Serializable]
		public class BoostSet
		{
			public bool boostIsActive;
			public float triggerScore, duration, effect, extraValue=0;	
			public Sprite icon;
			public Texture boostTexture;
			public Transform boostModel;
			public ParticleSystem boostBuff;
			public GeneralConfigsAsset.RestrictionValues restrictionValues;

			public BoostSet () {}

            public BoostSet(bool boostIsActive, float triggerScore, float duration, float effect, float extraValue, Sprite icon, Texture boostTexture, Transform boostModel, ParticleSystem boostBuff, 
				GeneralConfigsAsset.RestrictionValues restrictionValues)
			{
				this.boostIsActive = boostIsActive;
				this.triggerScore = triggerScore;
				this.duration = duration;
				this.effect = effect;
				this.extraValue = extraValue;
				this.icon = icon;
				this.boostTexture = boostTexture;
				this.boostModel = boostModel;
				this.boostBuff = boostBuff;
				this.restrictionValues = restrictionValues;
			}
		}

	public enum TIMED_BOOST_STATE
	{
		NOT_READY, READY, ACTIVE
	};
}
