/// <summary>
/// Names log phases in turn order, with enemy phases 6–10 mirroring player phases 1–5, plus NewLog
/// action kinds with implicit values 0–6.
/// </summary>
public enum LogPhaseName
{
    PreBattle = 0,
    PlayerTurnStart = 1,
    PlayerHandout = 2,
    PlayerMorale = 3,
    PlayerTreasure = 4,
    PlayerDefault = 5,
    EnemyTurnStart = 6,
    EnemyHandout = 7,
    EnemyMorale = 8,
    EnemyTreasure = 9,
    EnemyDefault = 10,
}

namespace NewLog {
    public enum LogActionType
    {
        MoraleAdd,
        CastSkill,
        TreasureSkill,
        BuffRefresh,
        BuffRemove,
        SpBuffAffect,
        BaseInfo,
    }
}
