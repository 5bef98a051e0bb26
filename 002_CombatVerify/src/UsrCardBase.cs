/*
 * Base for owned cards: keeps level, star level, total exp and promotion level, and converts exp
 * to level and back with a power curve whose base and exponent come from Star_Level_Ratio by star
 * level. Setting CurExp derives Level, which fires the abstract LevelChange hook, and then caps
 * both at the database's max level for the star and promotion levels. Static forms of the curve,
 * getUpGradeCost and GetMaxLevel, serve callers without an instance, such as PlayerModel's upgrade
 * previews. GetCardData and getUpgradeHpPowAdd build stat snapshots and stat gains for each card
 * type from database rows.
 */
using System;
using UnityEngine;

[Serializable()]
public abstract class UsrCardBase
{
    /// <summary>
    /// Each row is a star level, 0 to 7. Column 0 is the curve base, column 1 its exponent, and
    /// column 2 the cost factor that getPrice and getUpGradeCost read. A star level outside the
    /// rows makes the lookups log an error and return 0.
    /// </summary>
    public static float[,] Star_Level_Ratio = new float[,]{
        {0, 0, 0},
        {10, 2, 1.0f},
        {15, 2, 1.0f},
        {25, 2, 1.7f},
        {55, 2, 2.5f},
        {100, 2, 3.5f},
        {200, 2, 4.5f},
        {400, 2, 5.5f} };
    public const int MAX_PROMOTION_LEVEL = 5;
    public const double PROMOTION_GROW_RATE = 0.05;
    public const float PAY_RATIO = 0.7f;
    public const float CARD_PRICE_RATIO = 1f;

    public int mLevel = 1;
    /// <summary>
    /// Set StarLevel before any exp, because the curves, the level cap and CurExp's setter all read
    /// it.
    /// </summary>
    public int StarLevel = 1;
    private int mCurExp;
    private int mPromotionLev = 1;

    public class CardData
    {
        public int hp;
        public int power;
        public int exp;
        public int maxExp;
        public int magicLevel;
    }


    /// <summary>
    /// Builds a stat snapshot for a base card id at a given level and at a promotion clamped to
    /// 0..MAX_PROMOTION_LEVEL. It picks the data source by the id's card type; an unknown type logs
    /// an error and returns all zeros.
    /// </summary>
    public static CardData GetCardData(int baseCardId, int level, int promotionLev)
    {
        if (promotionLev < 0)
            promotionLev = 0;
        else if (promotionLev > MAX_PROMOTION_LEVEL)
            promotionLev = MAX_PROMOTION_LEVEL;

        CardType type = IDUtil.GetCardType(baseCardId);
        CardData data = new CardData();
        switch (type)
        {
            case CardType.UNIT:
                DB_BaseUnit unitBase;
                // A failed unit lookup logs a warning and returns empty data; a failed extra
                // attribute lookup carries on with whatever the out call left in exAttr.
                if (!DBManager.Instance().FindBaseUnitData(baseCardId, out unitBase))
                {
                    Debug.LogWarning("base card id not found " + baseCardId);
                    return data;
                }

                DB_BaseUnitTypeAttribute exAttr;
                if (!DBManager.Instance().FindExtraAttrByType(unitBase.char_type, unitBase.sub_type, out exAttr))
                {
                    Debug.LogWarning(string.Format("cardType: {0}, subType:{1} extra attribute not found", unitBase.char_type, unitBase.sub_type));
                }
                data.exp = getExpByLevel(unitBase.star_level, level);
                data.maxExp = getExpByLevel(unitBase.star_level, level + 1);
                data.hp = UnitModel.calBaseHp(unitBase, exAttr, level, promotionLev);
                data.power = UnitModel.calBasePow(unitBase, exAttr, level, promotionLev);
                break;
            case CardType.EQUIP:
                // A card with id 0 supplies the default stats and exp. When the database row is
                // found, it replaces hp and power with values that account for promotion.
                EquipCard equip = new EquipCard(0, baseCardId, level);
                data.hp = equip.Hp;
                data.power = equip.Power;
                DB_BaseEquip baseEquipData;
                if (DBManager.Instance().FindBaseEquipData(baseCardId, out baseEquipData))
                {
                    data.hp = EquipCard.calBaseHp(baseEquipData, level, promotionLev);
                    data.power = EquipCard.calBasePow(baseEquipData, level, promotionLev);
                }
                data.exp = equip.CurExp;
                data.maxExp = equip.MaxExp;
                break;
            case CardType.MATERIAL:
                MaterialCard mat = new MaterialCard(0, baseCardId);
                // A material is built without a level, so both exp fields take its fixed Exp.
                data.maxExp = data.exp = mat.Exp;
                data.magicLevel = mat.MagicLevel;
                break;
            case CardType.TREASURE:
                TreasureCard tres = new TreasureCard(0, baseCardId, level);
                data.power = tres.Power;
                DB_BaseTreasure baseTreaData;
                if (DBManager.Instance().FindBaseTreasureData(baseCardId, out baseTreaData))
                    data.power = TreasureCard.calBasePow(baseTreaData, level, promotionLev);
                data.exp = tres.CurExp;
                data.maxExp = tres.MaxExp;
                break;
            default:
                Debug.LogError(string.Format("base card:{0} id not found", baseCardId));
                break;
        }
        return data;
    }

    /// <summary>
    /// Returns the stat gain from raising the level by levelAdd and the promotion by
    /// promotionLvAdd, computed as stats at the new values minus stats at the old ones. The added
    /// promotion is trimmed so the total stays at most 5; promotionLv 4 with promotionLvAdd 3 uses
    /// 1. Treasures report only power, and unknown types or missing rows leave both gains at 0.
    /// </summary>
    public static void getUpgradeHpPowAdd(int baseCardId, int level, int levelAdd, int promotionLv, int promotionLvAdd, out int hpAdd, out int powAdd)
    {
        if (promotionLvAdd + promotionLv < 0)
            promotionLvAdd = 0;
        else if (promotionLv + promotionLvAdd > MAX_PROMOTION_LEVEL)
            promotionLvAdd = MAX_PROMOTION_LEVEL - promotionLv;

        hpAdd = powAdd = 0;
        CardType type = IDUtil.GetCardType(baseCardId);
        switch (type)
        {
            case CardType.UNIT:
                DB_BaseUnit unitBase;
                if (!DBManager.Instance().FindBaseUnitData(baseCardId, out unitBase))
                {
                    GUIDebug.LogWarnning("base card id not found " + baseCardId);
                    return;
                }

                DB_BaseUnitTypeAttribute exAttr;
                if (!DBManager.Instance().FindExtraAttrByType(unitBase.char_type, unitBase.sub_type, out exAttr))
                {
                    GUIDebug.LogWarnning(string.Format("cardType: {0}, subType:{1} extra attribute not found", unitBase.char_type, unitBase.sub_type));
                }
                hpAdd = UnitModel.calBaseHp(unitBase, exAttr, level + levelAdd, promotionLv + promotionLvAdd) - UnitModel.calBaseHp(unitBase, exAttr, level, promotionLv);
                powAdd = UnitModel.calBasePow(unitBase, exAttr, level + levelAdd, promotionLv + promotionLvAdd) - UnitModel.calBasePow(unitBase, exAttr, level, promotionLv);
                break;
            case CardType.EQUIP:
                DB_BaseEquip baseEquip;
                if (DBManager.Instance().FindBaseEquipData(baseCardId, out baseEquip))
                {
                    hpAdd = EquipCard.calBaseHp(baseEquip, level + levelAdd, promotionLv + promotionLvAdd) - EquipCard.calBaseHp(baseEquip, level, promotionLv);
                    powAdd = EquipCard.calBasePow(baseEquip, level + levelAdd, promotionLv + promotionLvAdd) - EquipCard.calBasePow(baseEquip, level, promotionLv);
                }
                break;
            case CardType.TREASURE:
                DB_BaseTreasure baseTrea;
                if (DBManager.Instance().FindBaseTreasureData(baseCardId, out baseTrea))
                {
                    powAdd = TreasureCard.calBasePow(baseTrea, level + levelAdd, promotionLv + promotionLvAdd) - TreasureCard.calBasePow(baseTrea, level, promotionLv);
                }
                break;
        }
    }
    /// <summary>
    /// LevelChange runs before mLevel is stored, so an override that reads Level still sees the old
    /// value. Setting the same value skips the hook.
    /// </summary>
    public int Level
    {
        get
        {
            return mLevel;
        }
        set
        {
            if (value != Level)
                LevelChange(value);
            mLevel = value;
        }
    }
    public int PromotionLev
    {
        get
        {
            return mPromotionLev;
        }
        set
        {
            mPromotionLev = value;
            if (mPromotionLev < 0)
                mPromotionLev = 0;
            else if (mPromotionLev > MAX_PROMOTION_LEVEL)
                mPromotionLev = MAX_PROMOTION_LEVEL;
        }
    }
    
    public int CurExp
    {
        get
        {
            return mCurExp;
        }
        // Derives Level from the new exp first, which can fire LevelChange, and then caps both at
        // GetMaxLevel. Exp past the cap is replaced by the cap level's exp, so LevelChange can run
        // a second time with the capped level.
        protected set
        {
            Level = getLevelByExp(value);
            int maxLevel = GetMaxLevel(StarLevel, PromotionLev);
            if (Level >= maxLevel)
            {
                mCurExp = this.getExpByLevel(maxLevel);
                Level = maxLevel;
            }
            else
                mCurExp = value;            
        }
    }

    /// <summary>
    /// Goes through CurExp's setter, so exp beyond the level cap is dropped.
    /// </summary>
    public void AddExp(int addExp)
    {
        this.CurExp += addExp;
        
    }

    /// <summary>
    /// This is the total exp at which the next level starts, not the amount still missing.
    /// </summary>
    public int MaxExp
    {
        get
        {
            return getExpByLevel(Level + 1);
        }
    }

    /// <summary>
    /// Gives progress within the current level. Star 1, Level 2 and CurExp 30 give (30 - 15) / (45
    /// - 15) = 0.5.
    /// </summary>
    public float CurExpRatio
    {
        get
        {
            return (float)(CurExp - getExpByLevel(Level)) / (float)(getExpByLevel(Level + 1) - getExpByLevel(Level));
        }
    }

    /// <summary>
    /// Sets exp to exactly the start of level lv, and logs a warning when the cap or the curve
    /// gives a different Level.
    /// </summary>
    public void InitLvExp(int starLv, int lv)
    {
        StarLevel = starLv;
        CurExp = getExpByLevel(lv);
        if (lv != Level)
        {
            UnityEngine.Debug.LogWarning(string.Format("InitLvExp Error, level {0} and CurExp {1} don't match", lv, CurExp));
        }
    }

    public void InitLvExp(int starLv, int lv, int exp)
    {
        StarLevel = starLv;
        CurExp = exp;
        if (lv != Level)
        {
            UnityEngine.Debug.LogWarning(string.Format("InitLvExp Error, level {0} and exp {1} don't match.", lv, exp));
        }
    }

    public abstract void LevelChange(int levelTo);

    /// <summary>
    /// Inverts the curve: base_2 = floor((totalExp - base/2) / base), then level =
    /// floor(base_2^(1/N)) + 1. For star 1 (base 10, N 2), 45 exp gives base_2 4 and level 3, and 5
    /// to 14 exp give base_2 0 and level 1. This version does not apply the level cap.
    /// </summary>
    public int getLevelByExp(int totalExp)
    {
        if (StarLevel < 0 || StarLevel >= Star_Level_Ratio.GetLength(0))
        {
            GUIDebug.LogError("this card got wrong starLevel");
            return 0;
        }
        float N = Star_Level_Ratio[StarLevel, 1];
        float _base = Star_Level_Ratio[StarLevel, 0];

        int base_2 = (int)System.Math.Floor((totalExp - _base / 2) / _base);
        int level;
        if (base_2 == 0) level = 1;
        else
            level = (int)System.Math.Floor(System.Math.Pow(base_2, (1 / N)) + 1);

        return level;
    }

    /// <summary>
    /// Returns the total exp at which a level starts: ceil((level - 1)^N * base + base / 2). For
    /// star 1 that is 5, 15 and 45 for levels 1, 2 and 3; the static getExpByLevel below uses the
    /// same formula.
    /// </summary>
    public int getExpByLevel(int level)
    {
        if (StarLevel < 0 || StarLevel >= Star_Level_Ratio.GetLength(0))
        {
            GUIDebug.LogError("this card got wrong starLevel");
            return 0;
        }
        float N = Star_Level_Ratio[StarLevel, 1];
        float _base = Star_Level_Ratio[StarLevel, 0];

        int exp = (int)System.Math.Ceiling(Math.Pow(level - 1, N) * _base + _base / 2);
        return exp;
    }
    private double get1dot5ratio(int starLevel, int level)
    {        
        return System.Math.Floor((1 - starLevel / 14.0) / (level / 4.0 + 1.2) * 100);
    }

    private double get2ratio(int starLevel, int level)
    {
        return System.Math.Floor((1 - starLevel / 14.0) / (level / 4.0 + 1.2) / 2 * 100);
    }

    /// <summary>
    /// Previews the level after adding exp, capped for this card's star and promotion levels,
    /// without changing the card.
    /// </summary>
    public int getLevelUpTo(int addExp)
    {
        int maxLevel = GetMaxLevel(StarLevel, PromotionLev);
        int level = getLevelByExp(CurExp + addExp);
        if (level >= maxLevel)
        {
            return maxLevel;
        }
        return level;
    }

    /// <summary>
    /// The price is ceil(CurExp * PAY_RATIO * ratio * curve). ratio is column 2 minus 1 but no
    /// lower than PAY_RATIO, and curve is 1, 0.25 or 0.5 for a unit, equip or treasure. Star 5 with
    /// CurExp 100 gives 100 * 0.7 * 2.5 = 175 for a unit and 44 for an equip.
    /// </summary>
    public int getPrice()
    {
        float ratio = Star_Level_Ratio[StarLevel, 2] - 1;
        if (PAY_RATIO > ratio)
            ratio = PAY_RATIO;

        float curve = 1;

        if (this is UnitModel)
            curve = 1;
        else if (this is EquipCard)
            curve = 0.25f;
        else if (this is TreasureCard)
            curve = 0.5f;

        return (int)System.Math.Ceiling(CurExp * PAY_RATIO * ratio * curve);
    }

    /// <summary>
    /// Reads the level caps for a star level from DBManager and picks the one for the promotion
    /// level, clamped to 0..5. Promotion 0 and a missing star row both give -1.
    /// </summary>
    public static int GetMaxLevel(int starLev, int promotionLv)
    {
        if (promotionLv < 0)
            promotionLv = 0;
        else if (promotionLv > MAX_PROMOTION_LEVEL)
            promotionLv = MAX_PROMOTION_LEVEL;

        mc_level_break_by_promotion data;
        if (DBManager.Instance().GetCardMaxLevel(starLev, out data))
        {
            switch (promotionLv)
            {
                case 1: return data.pro_1;
                case 2: return data.pro_2;
                case 3: return data.pro_3;
                case 4: return data.pro_4;
                case 5: return data.pro_5;
                default: return -1;
            }
        }
        else
        {
            return -1;
        }
    }

    public static int ExpValue(int eatedCardExp)
    {
        return (int)System.Math.Floor(eatedCardExp + 0.5f);
    }

    /// <summary>
    /// Gold for feeding addExp is the main card's column-2 factor minus the consumed card's, raised
    /// to at least PAY_RATIO, times addExp and a type weight of 1, 0.25 or 0.5. A main card at star
    /// 5 (3.5) fed 100 exp from star 2 (1.0) costs 250 for a unit and 62.5 for an equip. Equal
    /// stars use 0.7, so 100 exp cost 70 for a unit.
    /// </summary>
    public static float getUpGradeCost(int mainCardStarLev, int useCardStarLev, int addExp, CardType mainCardType)
    {
        if (mainCardStarLev < 0 || mainCardStarLev >= Star_Level_Ratio.GetLength(0))
        {
            GUIDebug.LogError("this card got wrong starLevel");
            return 0;
        }
        if (useCardStarLev < 0 || useCardStarLev >= Star_Level_Ratio.GetLength(0))
        {
            GUIDebug.LogError("use card got wrong starLevel");
            return 0;
        }

        float tmp = Star_Level_Ratio[mainCardStarLev, 2] - Star_Level_Ratio[useCardStarLev, 2];
        tmp = tmp > PAY_RATIO ? tmp : PAY_RATIO;
        switch (mainCardType)
        {
            case CardType.UNIT:
                return (float)(addExp * tmp * 1);
            case CardType.EQUIP:
                return (float)(addExp * tmp * 0.25f);
            case CardType.TREASURE:
                return (float)(addExp * tmp * 0.5f);
            default:
                return 0;
        }
    }

    public static int getExpByLevel(int starLevel, int level)
    {
        if (starLevel < 0 || starLevel >= Star_Level_Ratio.GetLength(0))
        {
            GUIDebug.LogError("this card got wrong starLevel");
            return 0;
        }
        float N = Star_Level_Ratio[starLevel, 1];
        float _base = Star_Level_Ratio[starLevel, 0];

        int exp = (int)System.Math.Ceiling (System.Math.Pow(level - 1, N) * _base + (_base / 2));
        return exp;
    }

    /// <summary>
    /// Does the same inversion as the instance getLevelByExp, but caps the level by GetMaxLevel for
    /// the given star level and a promotion clamped to 0..5.
    /// </summary>
    public static int getLevelByExp(int starLevel, int totalExp, int promotionLev)
    {
        if (starLevel < 0 || starLevel >= Star_Level_Ratio.GetLength(0))
        {
            GUIDebug.LogError("this card got wrong starLevel");
            return 0;
        }
        if (promotionLev < 0)
            promotionLev = 0;
        else if (promotionLev > MAX_PROMOTION_LEVEL)
            promotionLev = MAX_PROMOTION_LEVEL;

        float N = Star_Level_Ratio[starLevel, 1];
        float _base = Star_Level_Ratio[starLevel, 0];

        int base_2 = (int)System.Math.Floor((totalExp - _base / 2) / _base);
        int level;
        if (base_2 == 0) level = 1;
        else
            level = (int)System.Math.Floor(System.Math.Pow(base_2, (1 / N)) + 1);

        int maxLevel =  GetMaxLevel(starLevel, promotionLev);
        if(level > GetMaxLevel(starLevel, promotionLev))
        {
            level = maxLevel;
        }
        return level;
    }

}
