/// <summary>
/// Declares the skill-related enums and a Skill class whose only member is the nested TYPE enum.
/// EFECT_ADD_TYPE repeats SKILL_TYPE's names and values 0–4 and adds ALL = 5, so a cast between the
/// two keeps the kind, and ALL is the only value with no SKILL_TYPE match. SKILL_RESULT_TYPE
/// numbers its result kinds from 0 to 66 with no gaps.
/// </summary>
public enum SKILL_TYPE
{
    DEFAULT = 0,
    ACTIVE = 1,
    PASSIVE = 2,
    CARD = 3,
    TREASURE = 4,
}

public enum EFECT_ADD_TYPE
{
    DEFAULT = 0,
    ACTIVE = 1,
    PASSIVE = 2,
    CARD = 3,
    TREASURE = 4,
    ALL = 5,
}

public enum SPECIAL_SKILL_TYPE
{
    /// <summary>
    /// No member is 0, so default(SPECIAL_SKILL_TYPE), as in an unset field, holds a value with no
    /// name.
    /// </summary>
    REVIVE = 1,
    SUMMON = 2,
    CONFUSE = 3,
    TRANSFORM = 4,
    CONTROL = 5,
}

public enum SKILL_CAST_SIDE : byte
{
    /// <summary>
    /// The byte base type limits values to 0–255 and stores each one in a single byte.
    /// </summary>
    ENEMY = 0,
    SELF = 1,
    HANDCARD = 2,
}

/// <summary>
/// 手牌打出的组合类型
/// </summary>
public enum THROW_CARDS_TYPE
{
    /// <summary>
    /// NO_AWARD is 0, so a default THROW_CARDS_TYPE means no combination.
    /// </summary>
    NO_AWARD = 0,
    STRAIGHT = 1,
    SAME_NUMBER = 2,
    FLUSH = 3,
    SAME_CARD = 4,
}

/// <summary>
/// 技能结算结果
/// </summary>
public enum SKILL_RESULT_TYPE
{
    HP = 0,
    BUFF_HP = 1,
    CAST_SKILL = 2,
    CANT_CAST_SKILL = 3,
    NO_TARGET = 4,
    MISS = 5,
    FAIL = 6,
    DIE = 7,
    REVIVE = 8,
    TRANSFORM = 9,
    TRANSFORM_RECOVER = 10,
    SUMMON = 11,
    SUMMON_DISPEAR = 12,
    CONFUSE_CONTROL = 13,
    CONFUSE_RECOVER = 14,
    IRRE_MOVE = 15,
    AVOIDED = 16,
    AOE_AVOIDED = 17,
    CRITICAL_DAMAGE = 18,
    CRITICAL_DAMAGE_RATE = 19,
    ARMOUR_RESIST = 20,
    DEFENCE_REDUCE = 21,
    DAMAGE = 22,
    BOUNCE_VAL = 23,
    REFLECT_VAL = 24,
    ADD_SHIELD = 25,
    LOST_SHIELD = 26,
    AVOID_DIE = 27,
    SUCK_BLOOD = 28,
    REMEDY_VAL = 29,
    BUFF_APPEND = 30,
    BUFF_REMOVE = 31,
    CAST_BUFF_FAIL = 32,
    BUFF_RESIST_SUC = 33,
    BUFF_ADD_POWER = 34,
    ARMOUR_ADD = 35,
    ARMOUR_ADD_INGNORE = 36,
    BUFF_IRRE_MOVE = 37,
    BUFF_WAKE_BY_HURT = 38,
    HELO = 39,
    NO_INGN_BUFF = 40,
    RECOVER_ADD = 41,
    BOUNCE_VAL_BUFF = 42,
    SUCK_BLOOD_BUFF = 43,
    AVOID_DIE_BUFF = 44,
    MORALE_FROM_HURT = 45,
    MORALE_POINT_FROM_POINT = 46,
    NO_INGN_BUFF_END = 47,
    REGULAR_BUFF = 48,
    AVOID = 49,
    CRIT = 50,
    PHY_RESIST = 51,
    SPELL_RESIST = 52,
    REGULAR_BUFF_INGN = 53,
    AVOID_INGN = 54,
    CRIT_INGN = 55,
    PHY_RESIST_INGN = 56,
    SPELL_RESIST_INGN = 57,
    REGULAR_BUFF_END = 58,
    EFFECT_ADD_DEF = 59,
    EFFECT_ADD_ACT = 60,
    EFFECT_ADD_PAS = 61,
    EFFECT_ADD_ALL = 62,
    EFFECT_ADD_DEF_INGN = 63,
    EFFECT_ADD_ACT_INGN = 64,
    EFFECT_ADD_PAS_INGN = 65,
    EFFECT_ADD_ALL_INGN = 66,
}

/// <summary>
/// Has no members besides the nested TYPE enum.
/// </summary>
public class Skill
{
    // Kinds of default skill, compared with DB_Skill.type.
    public enum TYPE
    {
        ATK = 0,
        DEF = 1,
        DEBUFF = 2,
        BUFF = 3,
    }
}
