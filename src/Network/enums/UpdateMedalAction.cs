/*
 * Actions a medal update can carry; None is 0, the default.
 */
namespace Network.enums
{
    public enum UpdateMedalAction
    {
        None,
        UpdateCount,
        BattleWon,
        GetRank
    }
}
