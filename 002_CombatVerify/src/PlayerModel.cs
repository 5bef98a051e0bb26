/*
 * Holds one player's state: the server user record, pvp values, friend and mail lists, owned cards
 * in sorted dictionaries keyed by card id, and six-entry arrays of treasure slots and battle
 * slots. getUpGradeInfo sends a main card id to the unit, equip or treasure calculator. That
 * calculator sums exp, gold and same-base promotion from the consumed ids through UsrCardBase's
 * static curves and returns a CardUpgradeInfo preview. GetComposeInfo checks a DBManager formula
 * against owned materials and fragments. The formation members read UserInfo directly, so the
 * record given to the constructor must be non-null before they are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerModel
{
    public PlayerModel(User_InfoGet.nest_data.nest_user userInfo)
    {
        UserInfo = userInfo;
    }

    #region 用户
    public User_InfoGet.nest_data.nest_user UserInfo
    {
        get;
        private set;
    }
    #endregion

    /// <summary>
    /// 获胜几率，用于日志显示
    /// </summary>
    public float PvpWinRate
    {
        get;
        set;
    }


    #region Pvp设定
    int mPvpLevel = 0;
    /// <summary>
    /// Each set looks up the reputation cap for the new level. MaxPvpReputation is overwritten only
    /// when that lookup returns a positive value; otherwise the previous cap stays.
    /// </summary>
    public int PvpLevel { get { return mPvpLevel; } set { mPvpLevel = value; int max = DBManager.Instance().GetMaxPvpReputation(mPvpLevel); if (max > 0) MaxPvpReputation = max; } }
    public int PvpToken { get; set; }
    public int PvpReputation { get; set; }
    public int MaxPvpReputation { get; set; }
    public ArenaLvMatchType PvpLvMathType { get; set; }
    #endregion

    #region Friend
    List<Friend_Get.nest_data> mFriendList = new List<Friend_Get.nest_data>();
    #endregion

    #region Mail
    List<MailInfo> mMailList = new List<MailInfo>();
    public int activationCode = 0;
    #endregion

    #region 卡牌
    SortedDictionary<int, UnitModel> mUnitCards = new SortedDictionary<int, UnitModel>();
    SortedDictionary<int, EquipCard> mEquipCards = new SortedDictionary<int, EquipCard>();
    SortedDictionary<int, MaterialCard> mMaterialCards = new SortedDictionary<int, MaterialCard>();
    SortedDictionary<int, TreasureCard> mTreasureCards = new SortedDictionary<int, TreasureCard>();
    List<KeyValuePair<int, int>> mFragmentList = new List<KeyValuePair<int, int>>();
    List<PropItem> mPropItemList = new List<PropItem>();

    /// <summary>
    /// Slots run down each column first: index = column * 3 + row. Column 1, row 2 gives slot 5,
    /// and column 0, row 0 gives slot 0; Idx2Pos reverses this with % 3 and / 3.
    /// </summary>
    static public int Pos2Idx(Position pos)
    {
        return pos.column * 3 + pos.row; //down
    }
    /// <summary>
    /// Returns a 1-based slot number signed by side: the player's slots map to 1..6 and the
    /// opponent's to -1..-6. A result of 0 never appears, and the sign tells the two sides apart.
    /// </summary>
    static public int Pos2IdxPlus1(bool isPlayer, Position pos)
    {
        return isPlayer ? 1 + Pos2Idx(pos) : -1 - Pos2Idx(pos);
    }
    static public Position Idx2Pos(int idx)
    {
        //row 0,1,2  column  0,1
        Position pos;
        pos.row = (byte)(idx % 3);
        pos.column = (byte)(idx / 3);
        return pos;
    }


    /// <summary>
    /// For the six listed types, puts the treasure in the slot indexed by its type's integer value,
    /// clears Equiped on the card it displaces and returns that card, or null if the slot was
    /// empty. Any other type changes nothing and returns null.
    /// </summary>
    public TreasureCard EquipTreasure(TreasureCard treasure)
    {
        switch (treasure.TresType)
        {
            case TreasureType.Flag:
            case TreasureType.Mask:
            case TreasureType.Talisman:
            case TreasureType.Ring:
            case TreasureType.Potion:
            case TreasureType.Orb:
                TreasureCard old = mEquipedTreasure[(int)treasure.TresType];
                if (old != null)
                    old.Equiped = false;
                mEquipedTreasure[(int)treasure.TresType] = treasure;
                treasure.Equiped = true;
                return old;
            default:
                return null;
        }
    }

    /// <summary>
    /// Empties the slot for the given type and returns the card that was there, with Equiped
    /// cleared. An empty slot returns null and changes nothing.
    /// </summary>
    public TreasureCard UnloadTreasure(TreasureType type)
    {
        TreasureCard old = mEquipedTreasure[(int)type];
        if (old != null)
        {
            old.Equiped = false;
            mEquipedTreasure[(int)type] = null;
        }
        return old;
    }

    /// <summary>
    /// Both arrays have MAX_SLOT_NUMER entries. Treasures are indexed by TreasureType value and
    /// battle units by the Pos2Idx slot index.
    /// </summary>
    TreasureCard[] mEquipedTreasure = new TreasureCard[MAX_SLOT_NUMER];
    UnitModel[] mBattleUnits = new UnitModel[MAX_SLOT_NUMER];
    /// <summary>
    /// unitIds needs at least six entries. A positive id must be a key of mUnitCards, or the lookup
    /// throws KeyNotFoundException; that unit's Position is then set from its slot through Idx2Pos.
    /// Zero or negative ids leave the slot null.
    /// </summary>
    public void ConfigBattleUnits(int[] unitIds)
    {
        for (int i = 0; i < MAX_SLOT_NUMER; ++i)
        {
            if (unitIds[i] > 0)
            {
                mBattleUnits[i] = mUnitCards[unitIds[i]];
                mBattleUnits[i].Position = Idx2Pos(i);
            }
            else
                mBattleUnits[i] = null;
        }
    }

    /// <summary>
    /// Upgrade preview. addExp is the exp the consumed cards add and targetExp is the main card's
    /// total after adding it. levelUpTo and ProLevelTo are the resulting levels, and the add fields
    /// are the gains. neededExpToNextLevel is what remains to the next level after the added exp,
    /// and it goes negative once that level is passed.
    /// </summary>
    public class CardUpgradeInfo
    {
        public int addExp;
        public int targetExp;
        public int levelUpTo;
        public int coinCost;
        public int neededExpToNextLevel;
        public int ProLevelTo;
        public int addLevel;
        public int addProLevel;
        public int addMagicLevel;

        public int HpTo;
        public int PowerTo;
        public CardUpgradeInfo(int addExp, int targetExp, int levelUpTo, int coinCost, int neededExpToNextLevel)
        {
            this.addExp = addExp;
            this.targetExp = targetExp;
            this.levelUpTo = levelUpTo;
            this.coinCost = coinCost;
            this.neededExpToNextLevel = neededExpToNextLevel;
        }

    }

    /// <summary>
    /// Compose preview. needCardID and needCardNum are parallel arrays from the formula,
    /// haveCardNum holds the owned count for each entry, and composeNum is how many times the
    /// formula can be completed from current stock.
    /// </summary>
    public class ComposeInfo
    {
        public int id;
        public int targetCardID;

        public int targetCardHp;
        public int targetCardPower;

        public int useGold;

        public int[] needCardID;
        public int[] needCardNum;
        public int[] haveCardNum;

        //后加成功合成之后上传已经使用的卡
        public List<int> usedCardTimeID;
        public List<int> usedCardBaseID;

        public int composeNum;
    }
    /// <summary>
    /// Each consumed id is looked up as a material first, then as a unit. Other ids are skipped,
    /// and a repeated id is counted again. Materials add their Exp and MagicLevel, and units add
    /// their CurExp and EnchantLevel; only units sharing the main card's BaseCardId add their
    /// PromotionLev. The gold for each card comes from getUpGradeCost with the exp that card gives.
    /// </summary>
    CardUpgradeInfo getUserCardUpInfo(UnitModel mainCard, int[] usedCardIds)
    {
        int neededExpToNextLevel = mainCard.getExpByLevel(mainCard.Level + 1) - mainCard.CurExp;
        int targetExp = 0;
        int singleExp = 0;
        float goldCost = 0;
        int promotionLv = 0;

        int magicLevFinnal = 0;
        foreach (int cardId in usedCardIds)
        {
            if (mMaterialCards.ContainsKey(cardId))
            {
                MaterialCard mat = mMaterialCards[cardId];
                targetExp += mat.Exp * 1; //material bonus
                magicLevFinnal += mat.MagicLevel;
                goldCost += UsrCardBase.getUpGradeCost(mainCard.StarLevel, mat.StarLevel, mat.Exp, CardType.UNIT);
            }
            else if (mUnitCards.ContainsKey(cardId))
            {
                UnitModel usedCard = mUnitCards[cardId];
                singleExp = (int)Math.Round((double)usedCard.CurExp * (mainCard.CardType == usedCard.CardType ? 1 : 1), 0, MidpointRounding.AwayFromZero);
                targetExp += singleExp;
                magicLevFinnal += usedCard.EnchantLevel;
                if (mainCard.BaseCardId == usedCard.BaseCardId)
                    promotionLv += usedCard.PromotionLev;

                goldCost += UsrCardBase.getUpGradeCost(mainCard.StarLevel, usedCard.StarLevel, singleExp, CardType.UNIT);
            }
        }
        // Caps the total promotion at 5. A main PromotionLev of 3 plus two same-base cards at 2
        // each gives 7, so promotionLv is cut to 2 and ProLevelTo becomes 5.
        if (promotionLv > 0 && mainCard.PromotionLev + promotionLv > 5)
            promotionLv = 5 - mainCard.PromotionLev;
        int maxExp = mainCard.CurExp + targetExp;
        // The level cap is taken at the promotion level reached after consuming, so same-base
        // cards can raise the cap in the same step.
        int targetLevel = UsrCardBase.getLevelByExp(mainCard.StarLevel, mainCard.CurExp + targetExp, mainCard.PromotionLev + promotionLv);
        CardUpgradeInfo info = new CardUpgradeInfo(targetExp, maxExp, targetLevel, (int)Math.Ceiling(goldCost), neededExpToNextLevel);
        info.addLevel = targetLevel - mainCard.Level;
        if (magicLevFinnal > 999)
            magicLevFinnal = 999;
        info.addMagicLevel = magicLevFinnal;
        info.ProLevelTo = promotionLv + mainCard.PromotionLev;
        info.addProLevel = promotionLv;
        info.neededExpToNextLevel -= targetExp;
        // Each stat is (base + (targetLevel - 1) * grow), scaled by the type's extra-attribute
        // percent and floored. With base_HP 100, grow_HP 10, targetLevel 5 and an extra hp of 20,
        // this is 140 * 1.2 = 168. A missing extra-attribute row leaves the factor at 1.
        info.HpTo = (int)Math.Floor((mainCard.getUnitData().base_HP + (targetLevel - 1) * (mainCard.getUnitData().grow_HP)) *
                          (1 + (mainCard.getExAttrData() != null ? mainCard.getExAttrData().hp : 0) / 100.0));
        info.PowerTo = (int)Math.Floor((mainCard.getUnitData().base_power + (targetLevel - 1) * (mainCard.getUnitData().grow_power)) *
                          (1 + (mainCard.getExAttrData() != null ? mainCard.getExAttrData().power : 0) / 100.0));
        return info;
    }


    /// <summary>
    /// Follows the unit preview but has no magic level; promotion counts only from equips with the
    /// main card's BaseEqId.
    /// </summary>
    CardUpgradeInfo getEquipCardUpInfo(EquipCard mainCard, int[] usedCardIds)
    {
        int neededExpToNextLevel = mainCard.getExpByLevel(mainCard.Level + 1) - mainCard.CurExp;
        int targetExp = 0;
        int promotionLv = 0;
        float goldCost = 0;
        foreach (int cardId in usedCardIds)
        {
            if (mMaterialCards.ContainsKey(cardId))
            {
                MaterialCard mat = mMaterialCards[cardId];
                targetExp += mat.Exp * 1; //material bonus
                goldCost += UsrCardBase.getUpGradeCost(mainCard.StarLevel, mat.StarLevel, mat.Exp, CardType.EQUIP);
            }
            else if (mEquipCards.ContainsKey(cardId))
            {
                EquipCard usedCard = mEquipCards[cardId];
                targetExp += (int)Math.Round((double)usedCard.CurExp * (mainCard.Type == usedCard.Type ? 1 : 1), 0, MidpointRounding.AwayFromZero);
                goldCost += UsrCardBase.getUpGradeCost(mainCard.StarLevel, usedCard.StarLevel, usedCard.CurExp, CardType.EQUIP);
                if (usedCard.BaseEqId == mainCard.BaseEqId)
                    promotionLv += usedCard.PromotionLev;
            }
        }
        if (promotionLv > 0 && mainCard.PromotionLev + promotionLv > 5)
            promotionLv = 5 - mainCard.PromotionLev;
        int maxExp = mainCard.CurExp + targetExp;
        int targetLevel = UsrCardBase.getLevelByExp(mainCard.StarLevel, mainCard.CurExp + targetExp, mainCard.PromotionLev + promotionLv);
        CardUpgradeInfo info = new CardUpgradeInfo(targetExp, maxExp, targetLevel, (int)Math.Ceiling(goldCost), neededExpToNextLevel);
        info.addLevel = targetLevel - mainCard.Level;
        info.ProLevelTo = promotionLv + mainCard.PromotionLev;
        info.addProLevel = promotionLv;
        info.neededExpToNextLevel -= targetExp;
        // Equip stats scale by promotion instead of an extra attribute, with a factor of 1 + 0.05
        // * (ProLevelTo - 1). Base hp 50, grow_HP 5, targetLevel 11 and ProLevelTo 3 give 100 *
        // 1.1 = 110.
        info.HpTo = (int)Math.Floor((mainCard.getEquipData().hp + (targetLevel - 1) * (mainCard.getEquipData().grow_HP)) * (1 + UsrCardBase.PROMOTION_GROW_RATE * (info.ProLevelTo - 1)));
        info.PowerTo = (int)Math.Floor((mainCard.getEquipData().power + (targetLevel - 1) * (mainCard.getEquipData().grow_power)) * (1 + UsrCardBase.PROMOTION_GROW_RATE * (info.ProLevelTo - 1)));
        return info;
    }

    /// <summary>
    /// Takes the id rather than the card and predicts only PowerTo; HpTo stays 0.
    /// </summary>
    CardUpgradeInfo getTreasureCardUpInfo(int mainCardId, int[] useCardIds)
    {
        // This throws if mainCardId is not an owned treasure. Any used id that is neither a
        // material nor a treasure is skipped at the null check.
        TreasureCard mainCard = mTreasureCards[mainCardId];
        int neededExpToNextLevel = mainCard.getExpByLevel(mainCard.Level + 1) - mainCard.CurExp;
        int targetExp = 0;
        float goldCost = 0;
        int promotionLv = 0;

        foreach (int cardId in useCardIds)
        {
            if (mMaterialCards.ContainsKey(cardId))
            {
                MaterialCard mat = mMaterialCards[cardId];
                targetExp += mat.Exp * 1; //material bonus
                goldCost += UsrCardBase.getUpGradeCost(mainCard.StarLevel, mat.StarLevel, mat.Exp, CardType.TREASURE);
            }
            else
            {
                TreasureCard usedCard = mTreasureCards.ContainsKey(cardId) ? mTreasureCards[cardId] : null;
                if (usedCard != null)
                {
                    targetExp += (int)Math.Round((double)usedCard.CurExp * (mainCard.TresType == usedCard.TresType ? 1 : 1), 0, MidpointRounding.AwayFromZero);
                    goldCost += UsrCardBase.getUpGradeCost(mainCard.StarLevel, usedCard.StarLevel, usedCard.CurExp, CardType.TREASURE);
                    if (usedCard.BaseId == mainCard.BaseId)
                        promotionLv += usedCard.PromotionLev;
                }
            }
        }
        if (promotionLv > 0 && mainCard.PromotionLev + promotionLv > 5)
            promotionLv = 5 - mainCard.PromotionLev;
        int maxExp = mainCard.CurExp + targetExp;
        int targetLevel = UsrCardBase.getLevelByExp(mainCard.StarLevel, mainCard.CurExp + targetExp, mainCard.PromotionLev + promotionLv);
        CardUpgradeInfo info = new CardUpgradeInfo(targetExp, maxExp, targetLevel, (int)Math.Ceiling(goldCost), neededExpToNextLevel);
        info.addLevel = targetLevel - mainCard.Level;
        info.ProLevelTo = promotionLv + mainCard.PromotionLev;
        info.addProLevel = promotionLv;
        info.neededExpToNextLevel -= targetExp;
        info.PowerTo = (int)Math.Floor((mainCard.GetDBBaseData().base_power + (targetLevel - 1) * (mainCard.GetDBBaseData().grow_power)) * (1 + UsrCardBase.PROMOTION_GROW_RATE * (info.ProLevelTo - 1)));
        return info;
    }
    /// <summary>
    /// Checks the unit, equip and treasure dictionaries in that order. An id found in none of them,
    /// such as a material, yields null.
    /// </summary>
    public CardUpgradeInfo getUpGradeInfo(int mainCardId, int[] usedCardIds)
    {
        CardUpgradeInfo result = null;
        if (mUnitCards.ContainsKey(mainCardId))
        {
            UnitModel mainCard = mUnitCards[mainCardId];
            result = getUserCardUpInfo(mainCard, usedCardIds);
        }
        else if (mEquipCards.ContainsKey(mainCardId))
        {
            EquipCard mainCard = mEquipCards[mainCardId];
            result = getEquipCardUpInfo(mainCard, usedCardIds);
        }
        else if (mTreasureCards.ContainsKey(mainCardId))
        {
            result = getTreasureCardUpInfo(mainCardId, usedCardIds);
        }
        return result;
    }

    /// <summary>
    /// The owned count for each entry comes from PlayerController for fragments and from a scan of
    /// mMaterialCards by BaseCardId otherwise. Only materials are recorded into the used-card
    /// lists.
    /// </summary>
    public ComposeInfo GetComposeInfo(int targetId)
    {
        DBManager.ComposeInfo compInfo;
        DBManager.Instance().FindComposeFormula(targetId, out compInfo);
        if (compInfo == null)
        {
            Debug.LogError(targetId);
            return null;
        }
        ComposeInfo info = new ComposeInfo();
        info.id = compInfo.id;
        info.targetCardID = compInfo.goalId;
        CardType type = IDUtil.GetCardType(info.targetCardID);
        if(type ==CardType.TREASURE||type ==CardType.EQUIP||type==CardType.UNIT)
        {
            // Stats are fetched only for unit, equip and treasure targets. On a failed lookup the
            // error is logged and the fields keep whatever the out call assigned.
            if (!DBManager.Instance().GetCardBaseHpPower(info.targetCardID, out info.targetCardHp, out info.targetCardPower))
            {
                Debug.LogError(targetId+ " error");
            }
        }
        info.useGold = compInfo.price;
        info.needCardID = compInfo.elementId.ToArray();
        info.needCardNum = compInfo.number.ToArray();
        info.haveCardNum = new int[compInfo.number.Count];
        info.usedCardTimeID = new List<int>();
        info.usedCardBaseID = new List<int>();
        for (int i = 0; i < info.needCardID.Length; ++i)
        {
            if (IDUtil.GetCardType(info.needCardID[i]) == CardType.FRAGMENT)
            {
                info.haveCardNum[i] = PlayerController.Instance.GetFragNum(info.needCardID[i]);
            }
            else
            {
                int num = 0;
                foreach (var pair in mMaterialCards)
                {
                    if (pair.Value.BaseCardId == compInfo.elementId[i])
                    {
                        // Only the first number[i] matches, in the dictionary's ascending key
                        // order, are recorded as the cards one compose would use. num keeps
                        // counting past them so it gives the full owned count.
                        if (num < compInfo.number[i])
                        {
                            info.usedCardTimeID.Add(pair.Value.MatId);
                            info.usedCardBaseID.Add(pair.Value.BaseCardId);
                        }
                        ++num;
                    }
                }
                info.haveCardNum[i] = num;
            }
        }
        // Takes the smallest haveCardNum[i] / needCardNum[i] under integer division. Needing 3 of
        // A with 7 owned and 2 of B with 3 owned gives min(2, 1) = 1. A formula with no entries
        // leaves Int32.MaxValue, and a required count of 0 throws DivideByZeroException.
        info.composeNum = Int32.MaxValue;
        for (int i = 0; i < info.needCardNum.Length; ++i)
        {
            info.composeNum = Math.Min(info.haveCardNum[i] / info.needCardNum[i], info.composeNum);
        }
        return info;
    }


    /// <summary>
    /// Removes only the first mail whose ID matches. The break right after Remove ends the loop
    /// before the enumerator moves on over the changed list, which would throw
    /// InvalidOperationException. An unknown id changes nothing.
    /// </summary>
    public void RemoveMail(int id)
    {
        foreach(var mail in mMailList)
        {
            if( mail.ID == id )
            {
                mMailList.Remove( mail );
                break;
            }
        }
    }

    #endregion


    #region 阵型

    /// <summary>
    /// matrixDefIdx is 1-based here, so a value of 1 reads matrixArr[0]. GetFmtStr and SetFmtStr
    /// take a 0-based index into the same array.
    /// </summary>
    public string DefFmtStr
    {
        get
        {
            return UserInfo.matrixArr[UserInfo.matrixDefIdx - 1];
        }
    }

    public string GetFmtStr( int idx )
    {
        return UserInfo.matrixArr[ idx ];
    }

    public void SetFmtStr( int idx, string fmt )
    {
        UserInfo.matrixArr[ idx ] = fmt;
    }

    public int DefFmtIndex
    {
        get
        {
            return UserInfo.matrixDefIdx;
        }
        set
        {
            UserInfo.matrixDefIdx = value;
        }
    }
    #endregion

    #region 列表
    /// <summary>
    /// The list and dictionary properties below return the model's own collections, so a caller
    /// that adds or removes entries changes this player's state directly.
    /// </summary>
    public List<Friend_Get.nest_data> FriendList
    {
        get
        {
            return mFriendList;
        }
    }

    public List<MailInfo> MailList
    {
        get
        {
            return mMailList;
        }
    }

    /// <summary>
    /// Six slots equal ROW_MAX * COL_MAX, matching the 3 rows by 2 columns that Pos2Idx and Idx2Pos
    /// map.
    /// </summary>
    public const int MAX_SLOT_NUMER = 6;
    public const int ROW_MAX = 3;
    public const int COL_MAX = 2;
    public SortedDictionary<int, UnitModel> UnitCards
    {
        get
        {
            return mUnitCards;
        }
    }

    public SortedDictionary<int, EquipCard> EquipCards
    {
        get
        {
            return mEquipCards;
        }
    }

    public SortedDictionary<int, MaterialCard> MaterialCards
    {
        get
        {
            return mMaterialCards;
        }
    }

    public SortedDictionary<int, TreasureCard> TreasureCards
    {
        get
        {
            return mTreasureCards;
        }
    }

    public List<KeyValuePair<int, int>> FragmentList
    {
        get
        {
            return mFragmentList;
        }
    }

    public List<PropItem> PropItemList
    {
        get
        {
            return mPropItemList;
        }
    }

    public PropItem FindPropItemById(int id)
    {
        foreach( PropItem item in mPropItemList)
        {
            if( item.BaseId == id )
                return item;
        }
        return null;
    }

    /// <summary>
    /// Returns the slot array itself, so writes through it skip the Equiped updates that
    /// EquipTreasure and UnloadTreasure make.
    /// </summary>
    public TreasureCard[] EquipedTreasure
    {
        get
        {
            return mEquipedTreasure;
        }
    }

    public UnitModel[] BattleUnits
    {
        get
        {
            return mBattleUnits;
        }
    }

    #endregion

    public const double TYPE_SAME_ADD_RATE = 1;
    public const double TYPE_DIFF_ADD_RATE = 1;



}
/// <summary>
/// A UnitModel that starts at Position.Invalid, with its side taken from isPlayer.
/// </summary>
public class PlayerUnit : UnitModel
{
    public PlayerUnit(bool isPlayer) : base(isPlayer, Position.Invalid) { }
}
