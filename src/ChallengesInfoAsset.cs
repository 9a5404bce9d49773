/*
 * Links each challenge type to the localization id of its text.
 */
using UnityEngine;

[System.Serializable]
public class ChallengesInfoAsset : ScriptableObject
{
	[System.Serializable]
	public struct ChallengeInfo
	{
		public Gval.CHALLENGETYPE challengeType;
		public Loc.ID stringId;
	}
	
	public ChallengeInfo[] challengeInfos;
}
