/// <summary>
/// String constants naming the conditions under which a passive skill fires, each equal to its own
/// identifier. Two families carry a number in the text: ATTACK_BY_n_CHAR and HIT_AS_n_CHAR for n
/// from 0 to 3, where n is a character's job number. CARD_0 to CARD_3 follow the SWORD, BOW, MAGIC
/// and BOOK order of HandCardDef, and CARD_99 is a separate value. A condition matches a constant
/// only when its text is identical, including case.
/// </summary>
public class PASS_SKILL_CONDITION
{
    public const string UNCONDITION         = "UNCONDITION";        // 无条件触发
    public const string ATTACK_BY_DEF_SKILL = "ATTACK_BY_DEF_SKILL";// 普通攻击时
    public const string ATTACK_BY_0_CHAR    = "ATTACK_BY_0_CHAR";   // 攻击0号职业角色
    public const string ATTACK_BY_1_CHAR    = "ATTACK_BY_1_CHAR";   // 攻击1号职业角色
    public const string ATTACK_BY_2_CHAR    = "ATTACK_BY_2_CHAR";   // 2号
    public const string ATTACK_BY_ACTIVE_SKILL = "ATTACK_BY_ACTIVE_SKILL";// 技能攻击时
    public const string IRREMOVE            = "IRREMOVE";           // 无法驱散
    public const string BE_WEAKEN           = "BE_WEAKEN";          // 被削弱时
    public const string BE_ENHANCE          = "BE_ENHANCE";         // 被加强时
    public const string WITH_SHIELD         = "WITH_SHIELD";        // 带有护盾状况
    public const string RECOVER             = "RECOVER";            // 恢复时
    public const string BE_DEAD             = "BE_DEAD";            // 角色死亡
    public const string HIT_AS_0_CHAR       = "HIT_AS_0_CHAR";      // 受到普通攻击时
    public const string HIT_AS_1_CHAR       = "HIT_AS_1_CHAR";      // 于 1 号
    public const string HIT_AS_2_CHAR       = "HIT_AS_2_CHAR";      // 于 2 号
    public const string HEAL_OTHER          = "HEAL_OTHER";         // 治疗同伴
    public const string USE_ACTIVE_SKILL    = "USE_ACTIVE_SKILL";   // 使用技能
    public const string CARD_0              = "CARD_0";             // 攻击花色为剑
    public const string CARD_1              = "CARD_1";             // 弓
    public const string CARD_2              = "CARD_2";             // 魔法
    public const string CARD_3              = "CARD_3";             // 书卷
    public const string USE_DEF_SKILL       = "USE_DEF_SKILL";      // 使用防御技能
    public const string HIT_AS_3_CHAR       = "HIT_AS_3_CHAR";      // 受到 3 号攻击
    public const string ATTACK_BY_PASS_SKILL = "ATTACK_BY_PASS_SKILL"; // 被动技能攻击
    public const string ATTACK_BY_3_CHAR    = "ATTACK_BY_3_CHAR";   // 攻击 3 号
    public const string KILL_OPPONENT       = "KILL_OPPONENT";      // 击杀对手
    public const string CARD_99             = "CARD_99";            // 攻击花色广布
    public const string ROUND_BEGIN         = "ROUND_BEGIN";        // 回合开始
}
