/*
 * Battle kinds with explicit values; None is 0, an unset field's default.
 */
namespace Network.enums
{
    public enum BattleType
    {
        None = 0,
        DuelScore = 1
    }
}
