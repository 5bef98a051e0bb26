using CombatVerify;

#region 战斗中的数值结构
// 存储战斗回放数值，用于对用户定制的战斗过程进行验证
namespace CombatVerify {
    /// <summary>
    /// 攻守方
    /// </summary>
    public enum CAMP
    {
        /// <summary>
        /// USER is implicitly 0, which makes it the default camp.
        /// </summary>
        USER,
        MONSTER,
    }

    /// <summary>
    /// 用于验证的log类型
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// The values are implicit, UnitValLog 0 through HandPlay 6, so inserting or reordering
        /// members changes the numbers of later log types.
        /// </summary>
        UnitValLog,     // 卡牌的数值
        SkillLog,       // 技能的写入
        BuffAppendLog,  // BUFF的写入
        BuffEffectlog,  // BUFF的效果
        ReviveLog,      // 玩家复活
        HandAdd,        // 玩家手牌写入
        HandPlay,       // 玩家手牌打出
    }

    public enum PhaseName
    {
        /// <summary>
        /// Listed in play order, implicitly 0..7.
        /// </summary>
        SectionStart,   //关卡开始
        BattleStart,    //战斗开始
        PlayerTurnStart,//玩家回合开始
        PlayerTurnEnd,  //玩家回合结束
        EnemyTurnStart, //敌人回合开始
        EnemyTurnEnd,   //敌人回合结束
        BattleEnd,      //战斗结束
        SectionEnd,     //关卡结束
    }

}
#endregion
