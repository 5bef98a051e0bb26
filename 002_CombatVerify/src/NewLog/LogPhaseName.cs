/*
 * Names battle-log phases: one pre-battle phase, then player and enemy turn phases in matching
 * order.
 */
namespace NewLog
{
    public enum LogPhaseName
    {
        PreBattle,
        PlayerTurnStart,
        PlayerHandout,
        PlayerMorale,
        PlayerTreasure,
        PlayerDefault,
        PlayerMoraleAdd,
        EnemyTurnStart,
        EnemyHandout,
        EnemyMorale,
        EnemyTreasure,
        EnemyDefault,
        EnemyMoraleAdd
    }
}
