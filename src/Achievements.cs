/*
 * Goal list asset: ResLoad.achievementsAsset holds the global achievements (indexed by
 * Gval.CHALLENGETYPE), Resources/XFiles/LevelAchievements the level goals.
 */
using UnityEngine;

public class Achievements : ScriptableObject
{
    // number of achievement rows kept in the database, one per challenge type
    public const int ENUML = (int)Gval.CHALLENGETYPE.NUM_CHALLENGETYPES;

    public ThemeInfo.Challenge[] achievements;
}
