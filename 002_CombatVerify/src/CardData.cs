/*
 * Card and item models built on base-table rows. EquipCard, TreasureCard and MaterialCard each
 * pair a row fetched from DBManager by base id with a per-instance id, and they print the two as
 * "baseId_instanceId". Equipment and treasure stats come from a level-and-promotion formula; after
 * that they are changed either by adding increments in LevelChange or by overwriting them with
 * upgrade results. PropItem parses its content string, and DropItem holds a typed reward whose
 * accessors return -1 for fields that do not apply. Poker and its two comparers order playing
 * cards by suit or by face value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/*
 * 卡牌一般数据结构
 */
using System;
using System.Linq;

#region 使用者卡片类
//装备卡片
[Serializable]
public class EquipCard : UsrCardBase
{
    public const float CARD_PRICE_RATIO = 0.25f;      //卖卡片时价格比率
	/// <summary>
	/// One sub-property entry as returned by DBManager.ParseSubProp: a property id, a parameter and
	/// a count. The constructor resolves mPropId to a name and a description.
	/// </summary>
	public struct SubPropInfo
	{
		public int mPropId;
		public int mParam;
		public int mNum;
		
		public SubPropInfo(int id, int p, int n)
		{
			mPropId = id;
			mParam = p;
			mNum = n;
		}
	}
	//
	private DB_BaseEquip mData = null;
	/// <summary>
	/// Instance id, separate from the base-table id held in mData; together they form
	/// BaseCard_Equip_Id.
	/// </summary>
	private int mId = 0;
	// 当前状态
	private int mStatus = 0;

	/// <summary>
	/// Public copy of the status, set from the same server value as mStatus in the server
	/// constructor. The Status property reads mStatus, not this field.
	/// </summary>
	public int status;

	/// <summary>
	/// Stat bonuses cached from calBaseHp and calBasePow at construction, then changed by
	/// LevelChange or ApplyUpgradeInfo.
	/// </summary>
	private int mHp = 0;
	private int mPower = 0;

	// 子属性
	private	SubPropInfo[] mSubProp = null;
	// 描述文字
	private	string mSubPropDesc = null;
	// 卡牌穿戴者
	private	int mWearerId = -1;

	public EquipCard(User_InfoGet.nest_data.nest_userEquips equip)
	{
		// The text after the last underscore is the instance id, so "1001_57" yields 57. With no
		// underscore, LastIndexOf gives -1 and the whole string is parsed. If parsing fails,
		// nothing else is initialised and the card keeps its defaults.
		if (int.TryParse(equip.id.Substring(equip.id.LastIndexOf('_') + 1), out mId))
		{
			mStatus	= equip.status;
			
			if (!DBManager.Instance().FindBaseEquipData(equip.cardId, out mData))
			{
				GUIDebug.FormatLog("EquipCard with id={0} not found in Database", equip.cardId);
			}

			status = equip.status;
			// Promotion level is set before the stat calls because both formulas scale by it.
			PromotionLev = equip.proLevel;
			mHp = calBaseHp(mData, Level, PromotionLev);
			mPower = calBasePow(mData, Level, PromotionLev);
			InitLvExp(equip.starLevel, equip.level, equip.exp);
			
			// 读取基表中子属性信息
			if (mData.sub_prop != null && mData.sub_prop.Length > 1)
			{
				// 添加已有属性
				mSubProp	= DBManager.Instance().ParseSubProp(mData.sub_prop);
				// Each sub-property found in the table adds a line "[name]:desc\n". Ids not found
				// in the table are left out of the text but stay in mSubProp.
				string tmpdesc	= string.Empty;
				
				DB_EquipSubAttribute dbdata;
				foreach (var info in mSubProp)
				{
					if (DBManager.Instance().FindEquipSubProp(info.mPropId, out dbdata))
					{
						tmpdesc	+= string.Format("[{0}]:{1}\n", dbdata.name, dbdata.desc);
					}
				}
				
				// 去掉尾部换行
				if (tmpdesc.Length > 0)
				{
					// Drops only the final newline. When no sub-property was found, the
					// description stays null rather than empty.
					mSubPropDesc	= tmpdesc.Substring(0, tmpdesc.Length - 1);
				}
			}
		}
		else
		{
			GUIDebug.FormatLog("EquipCard id invalid, id = {0}", equip.id);
		}
	}

	/// <summary>
	/// Builds a card without server data: the star level comes from the table row and the level is
	/// passed in. Unlike the server constructor, this one does not fill status or sub-properties.
	/// </summary>
	public EquipCard(int eqId, int base_card_id, int level)
	{
		mId = eqId;
		//从Database中取出卡牌的基本属性
		if (DBManager.Instance().FindBaseEquipData(base_card_id, out mData))
		{
            InitLvExp(mData.star_level, level);
            mHp = calBaseHp(mData, level, PromotionLev);
            mPower = calBasePow(mData, level, PromotionLev);
		}
		else
		{
			GUIDebug.FormatLog("EquipCard with id={0} not found in Database", base_card_id);
		} 
	}

    /// <summary>
    /// Overwrites promotion, exp and both stats with the targets in info instead of adding
    /// increments, so anything LevelChange added earlier is replaced.
    /// </summary>
    public void ApplyUpgradeInfo(PlayerModel.CardUpgradeInfo info)
    {
        PromotionLev = info.ProLevelTo;
        CurExp = info.targetExp;

        mHp = info.HpTo;
        mPower = info.PowerTo;
    }

    /// <summary>
    /// Adds the hp and power increments that getUpgradeHpPowAdd reports for moving from the current
    /// Level to levelTo at the current promotion level. The delta is computed from Level, so it is
    /// zero if Level already equals levelTo. Level itself is not changed here.
    /// </summary>
    public override void LevelChange(int levelTo)
    {
        int add_hp, add_pow;
        UsrCardBase.getUpgradeHpPowAdd(this.BaseEqId, this.Level, levelTo - this.Level, PromotionLev, 0, out add_hp, out add_pow);
        mHp += add_hp;
        mPower += add_pow;
    }

    //装备卡和角色穿戴相关
    /// <summary>
    ///  穿戴和脱下该装备卡
    /// </summary>
    /// <param name="isEquip"></param>
    /// <param name="unitId"></param>
	public void EquipToUnit(bool isEquip, int unitId)
	{
		// -1 is the not-worn marker that IsEquiped reads; taking an item off ignores unitId.
		mWearerId	= isEquip ? unitId : -1;
	}

	public DB_BaseEquip getEquipData()
	{
		return mData;	
	}	
	#region 属性
	public string BaseCard_Equip_Id
	{
		// Formats "baseId_instanceId"; for example, base 1001 and instance 57 give "1001_57", the
		// same shape the server constructor splits at the last underscore.
		get { return string.Format("{0}_{1}", mData.id, mId); }
	}

	public int EquipId
	{
		get { return mId; }
	}
	/// <summary>
	/// 装备卡表里的Id
	/// </summary>
	public int BaseEqId { get { return mData.id; } }
	/// <summary>
	/// 装备名称
	/// </summary>
	public string Name
	{
		get { return mData.name; }
	}
	/// <summary>
	/// 装备描述
	/// </summary>
	public string Desc
	{
		get { return mData.desc; }
	}
	/// <summary>
	/// 装备的状态
	/// </summary>
	public int Status
	{
		get { return mStatus; }
	}

	/// <summary>
	/// 增加的攻击
	/// </summary>
	public int Power
	{
		get { return mPower; }
	}

	/// <summary>
	/// 增加的血量
	/// </summary>
	public int Hp
	{
		get { return mHp; }
	}

	/// <summary>
	/// 子属性的值
	/// </summary>
	public SubPropInfo[] SubProp
	{
		get { return mSubProp; }
	}

	/// <summary>
	/// 子属性的描述
	/// </summary>
	public string SubPropDesc
	{
		get { return mSubPropDesc; }
	}

	/// <summary>
	/// 装备是否限制职业
	/// </summary>
	public bool IsTypeRestrict
	{
		// Any limit other than JOB.ALL counts as a job restriction; RequireType returns the raw
		// value.
		get { return mData.limit != (int)CharProperty.JOB.ALL; }
	}

	/// <summary>
	/// 装备限制职业
	/// </summary>
	public int RequireType
	{
		get { return mData.limit; }
	}


	/// <summary>
	/// 装备类型
	/// </summary>
	public EquipType Type
	{
		get
		{
			// Table type 0 is Weapon, 1 is Armor and 3 is Medal; 2 and any other value give
			// Invalid.
			if (mData.type == 0)
			{
				return EquipType.Weapon;
			}
			else if (mData.type == 1)
			{
				return EquipType.Armor;
			}
			else if (mData.type == 3)
			{
				return EquipType.Medal;

			}
			else
			{
				return EquipType.Invalid;
			}
		}
	}
	/// <summary>
	/// 当前装备是否已被穿戴
	/// </summary>
	public bool IsEquiped
	{
		get { return mWearerId != -1; }
	}

	/// <summary>
	/// 穿戴者的UnitId
	/// </summary>
	public int WearerUnitId
	{
		get { return mWearerId; }
	}
    #endregion 属性
	#region 方法
    public int GetFightPower()
    {
        // Unlike calBaseHp and calBasePow, this ignores promotion and truncates each term
        // separately. Example: hp 100, grow_HP 10, power 50 and grow_power 5 at level 3 give 120 +
        // 60 = 180.
        return (int)(mData.hp + (Level - 1) * mData.grow_HP) + (int)(mData.power + (Level - 1) * mData.grow_power);
    }
    public static int calBaseHp(DB_BaseEquip data, int level, int promotionLv)
    {
        // Grows linearly per level starting from level 1, scales by promotion above level 1, then
        // floors. Example: hp 100, grow_HP 10, level 5 and promotion 1 give a factor of 1 and a
        // result of 140.
        return (int)(Math.Floor((data.hp + (level - 1) * data.grow_HP) * (1 + PROMOTION_GROW_RATE * (promotionLv - 1))));
    }
    public static int calBasePow(DB_BaseEquip data, int level, int promotionLv)
    {
         // Same formula applied to power. At promotion 1 the factor is 1, so power 50, grow 5 and
         // level 3 give 60.
         return (int)(Math.Floor((data.power + (level - 1) * data.grow_power) * (1 + PROMOTION_GROW_RATE * (promotionLv - 1))));
    }
    #endregion
}

/// <summary>
/// Read-only view over a material's base row; it has no level, stats or promotion, unlike equipment
/// and treasure.
/// </summary>
public class MaterialCard
{
    private int mId;
    private DB_BaseMaterial mData;

    public MaterialCard(User_InfoGet.nest_data.nest_materials mat)
    {
        int prefixId, id;
        // Splits the server id string and keeps only the instance part; the prefix is discarded.
        PlayerController.ParseIDStr(mat.id, out prefixId, out id);
        mId = id;
        if (!DBManager.Instance().FindBaseMaterialData(mat.cardId, out mData))
        {
            GUIDebug.FormatLog("MaterialCard with id={0} not found in Database", mat.cardId);
        }
    }

    public MaterialCard(int matId, int base_id)
    {
        mId = matId;
        if (!DBManager.Instance().FindBaseMaterialData(base_id, out mData))
        {
            GUIDebug.FormatLog("MaterialCard with id={0} not found in Database", base_id);
        }
    }

    public string BaseCard_Mat_Id
    {
        get { return string.Format("{0}_{1}", mData.id, mId); }
    }

    public int MatId
    {
        get { return mId; }
    }

    public int BaseCardId
    {
        get { return mData.id; }
    }

    public string Name
    {
        get { return mData.name; }
    }

    public string Desc
    {
        get { return mData.desc; }
    }

    public int StarLevel
    {
        get { return mData.star_level; }
    }

    public int MagicLevel
    {
        get { return mData.magic_level; }
    }

    public MaterialType Type
    {
        get
        {
            // Integer division keeps the thousands prefix of the base id (for example, 12034 gives
            // 12), which is then compared against the two material prefixes.
            if (mData.id / 1000 == (int)CARD_AND_EQUIP_ID_DEFINE.SUMMON_MATERIAL)
            {
                return MaterialType.SUMMON;
            }
            else if (mData.id / 1000 == (int)CARD_AND_EQUIP_ID_DEFINE.STRENGTH_MATERIAL)
            {
                return MaterialType.ENCHANT;
            }
            else // 先默认为召唤素材
            {
                return MaterialType.SUMMON;
            }
        }
    }

    public CardType UseType
    {
        get
        {
            // Maps table type codes 1, 2, 4 and 5; 3 and any other code give INVALID.
            switch (mData.type)
            {
                case 1:
                    return CardType.UNIT;
                case 2:
                    return CardType.EQUIP;
                case 4:
                    return CardType.MATERIAL;
                case 5:
                    return CardType.TREASURE;
            }
            return CardType.INVALID;
        }
    }

    public int Exp
    {
        get { return mData.experience; }
    }

    public int getPrice()
    {
        return mData.price;
    }
}

public class TreasureCard : UsrCardBase
{
    public const float CARD_PRICE_RATIO = 0.5f;
    private DB_BaseTreasure mData = null;

    private int mId = 0;
    private int mPower = 0;
    /// <summary>
    /// Same steps as the equipment server constructor, but the id goes through ParseIDStr and there
    /// is no status or sub-property handling. If the base row is missing, only a log is written and
    /// mPower stays 0.
    /// </summary>
    public TreasureCard(User_InfoGet.nest_data.nest_treasures data)
    {
        int prefixId;
        PlayerController.ParseIDStr(data.id, out prefixId, out mId);
        if (DBManager.Instance().FindBaseTreasureData(data.cardId, out mData))
        {
            PromotionLev = data.proLevel;
            mPower = calBasePow(mData, Level, PromotionLev);
            InitLvExp(data.starLevel, data.level, data.exp);
        }
        else
        {
            GUIDebug.FormatLog("TreasureCard with id={0} not found in Database", data.cardId);
        }
    }

    public TreasureCard(int id, int baseId, int lv)
    {
        mId = id;
        //从Database中取出卡牌的基本属性
        if (DBManager.Instance().FindBaseTreasureData(baseId, out mData))
        {
            InitLvExp(mData.star_level, lv);
            mPower = calBasePow(mData, lv, PromotionLev);
        }
        else
        {
            GUIDebug.FormatLog("MaterialCard with id={0} not found in Database", baseId);
        }
    }

    /// <summary>
    /// Replaces promotion, exp and power with the upgrade targets; treasures carry no hp.
    /// </summary>
    public void ApplyUpgradeInfo(PlayerModel.CardUpgradeInfo info)
    {
        PromotionLev = info.ProLevelTo;
        CurExp = info.targetExp;

        mPower = info.PowerTo;
    }

    public override void LevelChange(int levelTo)
    {
        int add_hp, add_pow;
        // The hp increment is requested but discarded, because a treasure card carries only power.
        UsrCardBase.getUpgradeHpPowAdd(this.BaseId, this.Level, levelTo - this.Level, PromotionLev, 0, out add_hp, out add_pow);
        mPower += add_pow;
    }

    public DB_BaseTreasure GetDBBaseData()
    {
        return mData;
    }

    public string BaseCard_Treasure_Id
    {
        get { return string.Format("{0}_{1}", mData.id, mId); }
    }

    public int BaseId
    {
        get { return mData.id; }
    }

    public int TreasureId
    {
        get { return mId; }
    }

    public string Name
    {
        get { return mData.name; }
    }

    public string Desc
    {
        get { return mData.desc; }
    }

    public int SkillId
    {
        get { return mData.skill_id; }
    }

    public int Power
    {
        get { return mPower; }
    }

    /// <summary>
    /// Plain flag; nothing in this class sets it, so it starts false.
    /// </summary>
    public bool Equiped
    {
        get;
        set;
    }

    /// <summary>
    /// 7111: 法宝匣中分为两组法宝，此属性标记此法宝所在组
    /// </summary>
    public TreasureType TresType
    {
        // Casts the raw table type without a range check, so an unmapped code yields an undefined
        // enum value rather than an error.
        get { return (TreasureType)(mData.type); }
    }
    public static int calBasePow(DB_BaseTreasure data, int level, int promotionLv)
    {
        // Same linear-growth and promotion formula as the equipment version, starting from
        // base_power.
        return (int)(Math.Floor((data.base_power + (level - 1) * data.grow_power) * (1 + PROMOTION_GROW_RATE * (promotionLv - 1))));
    }
}

#endregion

#region 通行证
public class PropItem
{
    /// <summary>
    /// Values match the table's type codes; only cardPack content is parsed as a list.
    /// </summary>
    public enum PropType
    {
        cardPack = 1,   // 礼包
        energy = 2,   // 体力药剂 原瓶装清泉
        actionPiont = 3, // 行动点药剂 原精力药剂
        pvpToken = 4,   // pvp代币
        storeSlot = 5,   // 卡牌仓库扩展
    }
    private DB_BasePropItem mData;
    /// <summary>
    /// Card entries of a pack. The array is empty for non-pack items and null when the content
    /// string was empty.
    /// </summary>
    private ContentInfo[] mContent;
	/// <summary>
	/// Numeric content of a non-pack item, parsed from the whole content string.
	/// </summary>
	private int mContentValue;

	public PropItem(int bid, int num)
	{
        if (DBManager.Instance().FindBasePropItemData(bid, out mData))
        {
            // Empty content returns before Num is set, leaving Num at 0 and Content null.
            if (string.IsNullOrEmpty(mData.content))
            {
                return;
            }
            List<ContentInfo> lstContent = new List<ContentInfo>();
			if (mData.type == (int)PropType.cardPack)
			{
				// Pack content is a ';'-separated list of "baseId_lv_rate" entries. Entries of two
				// characters or fewer, such as the empty tail after a trailing ';', are skipped.
				string[] singleStrs = mData.content.Split(';');
				foreach (string str in singleStrs)
				{
					if (str != null && str.Length > 2)
						lstContent.Add(new ContentInfo(str));
				}
			}
			else
			{
				// int.Parse throws FormatException on non-numeric content; these items end up with
				// an empty Content array.
				mContentValue = int.Parse(mData.content);
			}
            mContent = lstContent.ToArray();
            Num = num;
        }
        else
        {
            GUIDebug.FormatLog("PropItem init error, BaseId = {0}", bid);
        }
    }
	
    public int BaseId { get { return mData.id; } }
    public int Type { get { return mData.type; } }
    public int StarLv { get { return mData.star_level; } }

    public string Name { get { return mData.name; } }
    public string Desc { get { return mData.desc; } }
    public ContentInfo[] Content { get { return mContent; } }
    public int Num { get; set; }

    public class ContentInfo
    {
        public int CardBaseId;
        public int Lv;
        public int Rate;
        /// <summary>
        /// Needs at least three '_'-separated integers: "30001_1_50" gives base id 30001, level 1
        /// and rate 50. Fewer parts throw IndexOutOfRangeException.
        /// </summary>
        public ContentInfo(string info)
        {
            string[] str = info.Split('_');
            CardBaseId = int.Parse(str[0]);
            Lv = int.Parse(str[1]);
            Rate = int.Parse(str[2]);
        }
    }
}
#endregion
#region 前端数据结构
[Serializable]
public class DropItem
{
    /// <summary>
    /// Raw fields are filled according to the type; read them through the properties, which return
    /// -1 where a field does not apply.
    /// </summary>
    public int mID;
    public int mBaseId;
    public int mNum;
    public int mLv;
    public DropType mType;
    /// <summary>
    /// Leaves every field at 0 and mType at the enum's zero value.
    /// </summary>
    public DropItem()
    {
    }
    public DropItem(DropType type, int idOrNum, int lvOrNum)
    {
        // The meaning of the two ints depends on the type. Amount types use idOrNum as the count,
        // cards use it as a base id with a level, and fragments and property items use it as a
        // base id with a count. For example, (GOLD, 500, 0) sets mNum to 500, and (EQUIP_CARD,
        // 1001, 5) sets base 1001 and level 5. mID is never set here, so cards built this way
        // report Id 0.
        mType = type;
        switch (mType)
        {
            case DropType.GOLD:
            case DropType.REPUTATION:
            case DropType.ENERGY:
            case DropType.PVP_TOKEN:
            case DropType.CRYSTAL:
            case DropType.CARD_STORE_SLOT:
			case DropType.ACTION_POINT:
                mNum = idOrNum;
                break;
            case DropType.UNIT_CARD:
            case DropType.EQUIP_CARD:
            case DropType.MATERIAL_CARD:
            case DropType.TREASURE_CARD:
                mBaseId = idOrNum;
                mLv = lvOrNum;
                break;
            case DropType.CARD_FRAGMENT:
            case DropType.PROPERTY_ITEM:
                mBaseId = idOrNum;
                mNum = lvOrNum;
                break;
        }
    }
    public DropItem(DropType type, string idNumStr, int level)
    {
        mType = type;
        switch (mType)
        {
            case DropType.GOLD:
            case DropType.REPUTATION:
            case DropType.ENERGY:
            case DropType.PVP_TOKEN:
            case DropType.CRYSTAL:
            case DropType.CARD_STORE_SLOT:
			case DropType.ACTION_POINT:
                // A failed parse leaves mNum at 0, which IsValidForObtain treats as not
                // obtainable.
                int.TryParse(idNumStr, out mNum);
                break;
            case DropType.UNIT_CARD:
            case DropType.EQUIP_CARD:
            case DropType.MATERIAL_CARD:
            case DropType.TREASURE_CARD:
                {
                    // Card strings carry a base id and an instance id, which ParseIDStr splits
                    // into mBaseId and mID.
                    PlayerController.ParseIDStr(idNumStr, out mBaseId, out mID);
                    mLv = level;
                }
                break;
            case DropType.CARD_FRAGMENT:
            case DropType.PROPERTY_ITEM:
                {
                    // Fragment and property-item strings carry a base id and a count instead.
                    PlayerController.ParseIDStr(idNumStr, out mBaseId, out mNum);
                }
                break;
        }
    }
    public DropType ItemType { get { return mType; } }
    public int BaseId
    {
        get
        {
            switch (mType)
            {
                case DropType.UNIT_CARD:
                case DropType.EQUIP_CARD:
                case DropType.MATERIAL_CARD:
                case DropType.TREASURE_CARD:
                case DropType.CARD_FRAGMENT:
                case DropType.PROPERTY_ITEM:
                    return mBaseId;
            }
            // Amount-only types have no base id and report -1.
            return -1;
        }
    }
    public int Id
    {
        get
        {
            switch (mType)
            {
                case DropType.UNIT_CARD:
                case DropType.EQUIP_CARD:
                case DropType.MATERIAL_CARD:
                case DropType.TREASURE_CARD:
                    return mID;
            }
            return -1;
        }
    }
    public int Num
    {
        get
        {
            switch (mType)
            {
                case DropType.GOLD:
                case DropType.REPUTATION:
                case DropType.ENERGY:
                case DropType.PVP_TOKEN:
                case DropType.CARD_FRAGMENT:
                case DropType.PROPERTY_ITEM:
                case DropType.CRYSTAL:
                case DropType.CARD_STORE_SLOT:
				case DropType.ACTION_POINT:
                    return mNum;
            }
            return -1;
        }
    }
    /// <summary>
    /// Material cards store mLv in both constructors but are not listed here, so their Level reads
    /// -1.
    /// </summary>
    public int Level
    {
        get
        {
            switch (mType)
            {
                case DropType.UNIT_CARD:
                case DropType.EQUIP_CARD:
                case DropType.TREASURE_CARD:
                    return mLv;
            }
            return -1;
        }
    }
    public bool IsValidForObtain
    {
        get
        {
            // Currency types need a positive amount, cards need a base id and an instance id, and
            // fragments and items need a base id and a count. Types not listed return false.
            switch (mType)
            {
                case DropType.GOLD:
                case DropType.REPUTATION:
                case DropType.ENERGY:
                case DropType.PVP_TOKEN:
                case DropType.CRYSTAL:
                    return Num > 0;
                case DropType.UNIT_CARD:
                case DropType.EQUIP_CARD:
                case DropType.MATERIAL_CARD:
                case DropType.TREASURE_CARD:
                    return BaseId > 0 && Id > 0;
                case DropType.CARD_FRAGMENT:
                case DropType.PROPERTY_ITEM:
                    return BaseId > 0 && Num > 0;
            }
            return false;
        }
    }
    /// <summary>
    /// 返回Card类型所对应的DropType
    /// </summary>
    /// <param name="baseId"></param>
    /// <returns></returns>
    public static DropType GetCardDropType(int baseId)
    {
        // Derives the drop type from the card type encoded in the base id. An unrecognised card
        // type logs and returns INVALID.
        DropType type = DropType.INVALID;
        switch (IDUtil.GetCardType(baseId))
        {
            case CardType.UNIT:
                type = DropType.UNIT_CARD;
                break;
            case CardType.EQUIP:
                type = DropType.EQUIP_CARD;
                break;
            case CardType.MATERIAL:
                type = DropType.MATERIAL_CARD;
                break;
            case CardType.TREASURE:
                type = DropType.TREASURE_CARD;
                break;
            case CardType.PROPERTY:
                type = DropType.PROPERTY_ITEM;
                break;
            case CardType.FRAGMENT:
                type = DropType.CARD_FRAGMENT;
                break;
            default:
                Debug.Log("error");
                break;
        }
        return type;
    }
    public override string ToString()
    {
        // Prints the raw fields, so values the properties hide as -1 appear here as stored.
        return string.Format("Type:{0}, Num:{1}/BaseID:{2}, ID:{3} Lv:{4}", mType, mNum, mBaseId, mID, mLv);
    }
    public string Description
    {
        get
        {
            switch (mType)
            {
                case DropType.GOLD:
                case DropType.REPUTATION:
                case DropType.ENERGY:
                case DropType.PVP_TOKEN:
                case DropType.CARD_FRAGMENT:
                case DropType.PROPERTY_ITEM:
                case DropType.CRYSTAL:
                case DropType.CARD_STORE_SLOT:
				case DropType.ACTION_POINT:
                    // Amount types show their count, level-bearing cards show "Lv.n", and
                    // materials show an empty string.
                    return Num.ToString();
                case DropType.UNIT_CARD:
                case DropType.EQUIP_CARD:
                case DropType.TREASURE_CARD:
                    return string.Format("Lv.{0}", Level);
                case DropType.MATERIAL_CARD:
                    return string.Empty;
                default:
                    return string.Format("ErrorItem,BaseID{0}", mBaseId);
            }
        }
    }
    public string Name
    {
        get
        {
            switch (mType)
            {
                case DropType.GOLD:
                    return Localization.instance.Get("Gold");
                case DropType.CRYSTAL:
                    return Localization.instance.Get("Crystal");
                case DropType.REPUTATION:
                    return Localization.instance.Get("Reputation");
                case DropType.PVP_TOKEN:
                    return Localization.instance.Get("Ticket");
                case DropType.ENERGY:
                    return Localization.instance.Get("Energy");
                case DropType.CARD_STORE_SLOT:
                    return Localization.instance.Get("CardStoreSpace");
				case DropType.ACTION_POINT:
					return Localization.instance.Get("ActionPower");
                case DropType.UNIT_CARD:
                case DropType.EQUIP_CARD:
                case DropType.MATERIAL_CARD:
                case DropType.TREASURE_CARD:
                case DropType.PROPERTY_ITEM:
                    {
                        DB_BaseEquip equip;
                        DB_BaseUnit unit;
                        DB_BaseMaterial mat;
                        DB_BaseTreasure treasure;
                        DB_BasePropItem item;
                        // The table is chosen by the card type IDUtil derives from mBaseId, not by
                        // mType. A failed lookup or an unmatched card type breaks out to the
                        // fallback text below.
                        switch (IDUtil.GetCardType(mBaseId))
                        {
                            case CardType.EQUIP:
                                if (DBManager.Instance().FindBaseEquipData(BaseId, out equip))
                                    return equip.name;
                                else
                                    break;
                            case CardType.UNIT:
                                if (DBManager.Instance().FindBaseUnitData(BaseId, out unit))
                                    return unit.char_name;
                                else
                                    break;
                            case CardType.MATERIAL:
                                if (DBManager.Instance().FindBaseMaterialData(BaseId, out mat))
                                    return mat.name;
                                else
                                    break;
                            case CardType.TREASURE:
                                if (DBManager.Instance().FindBaseTreasureData(BaseId, out treasure))
                                    return treasure.name;
                                else
                                    break;
                            case CardType.PROPERTY:
                                if (DBManager.Instance().FindBasePropItemData(BaseId, out item))
                                    return item.name;
                                else
                                    break;
                        }
                    }
                    // Reached when the nested lookup found nothing; the unknown-item text after
                    // the switch is returned.
                    break;
                case DropType.CARD_FRAGMENT:
                    return Localization.instance.Get("ComposeTicket");
                default:
                    return string.Format("Unknown Item, BaseID:{0}", mBaseId);
            }
            return string.Format("Unknown Item, BaseID:{0}", mBaseId);
        }
    }
    public int StarLevel
    {
        get
        {
            switch (mType)
            {
                case DropType.GOLD:
                case DropType.REPUTATION:
                case DropType.ENERGY:
                case DropType.PVP_TOKEN:
                case DropType.CRYSTAL:
                    // Currency amounts have no star rating and report 0, as do fragments below.
                    return 0;
                case DropType.UNIT_CARD:
                case DropType.EQUIP_CARD:
                case DropType.MATERIAL_CARD:
                case DropType.TREASURE_CARD:
                case DropType.PROPERTY_ITEM:
                    {
                        DB_BaseEquip equip;
                        DB_BaseUnit unit;
                        DB_BaseMaterial mat;
                        DB_BaseTreasure treasure;
                        DB_BasePropItem dbp;
                        // Looks up the same tables as Name; a missing row falls through to 0
                        // below.
                        switch (IDUtil.GetCardType(mBaseId))
                        {
                            case CardType.EQUIP:
                                if (DBManager.Instance().FindBaseEquipData(BaseId, out equip))
                                    return equip.star_level;
                                else
                                    break;
                            case CardType.UNIT:
                                if (DBManager.Instance().FindBaseUnitData(BaseId, out unit))
                                    return unit.star_level;
                                else
                                    break;
                            case CardType.MATERIAL:
                                if (DBManager.Instance().FindBaseMaterialData(BaseId, out mat))
                                    return mat.star_level;
                                else
                                    break;
                            case CardType.TREASURE:
                                if (DBManager.Instance().FindBaseTreasureData(BaseId, out treasure))
                                    return treasure.star_level;
                                else
                                    break;
                            case CardType.PROPERTY:
                                if (DBManager.Instance().FindBasePropItemData(BaseId, out dbp))
                                    return dbp.star_level;
                                else
                                    break;
                        }
                    }
                    break;
                case DropType.CARD_FRAGMENT:
                    return 0;
                default:
                    return 0;
            }
            return 0;
        }
    }
}

#endregion
//------------------------------------------------------
// 以下代码仅用于 AI 部分的牌堆，暂已弃用，不适用于服务器/客户端
public class Poker : IComparable<Poker>
{
	/// <summary>
	/// Indexed by cardType, in the same order as HandCardDef: SWORD 0, BOW 1, MAGIC 2, BOOK 3.
	/// </summary>
	public static readonly string[] TypeStr = new string[] { "Sword", "Bow", "Magic", "Book" };
	public static readonly string[] ValueStr = new string[] { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

	public Poker(int cardType, int cardValue)
	{
		this.cardType = cardType;
		this.cardValue = cardValue;
		igniteTurn = 0;
		freezeTurn = 0;
	}

	public int CardType
	{
		get { return cardType; }
		set { cardType = value; }
	}

	public int CardValue
	{
		get { return cardValue; }
		set { cardValue = value; }
	}

	public byte IgniteTurn
	{
		get { return igniteTurn; }
		set { igniteTurn = value; }
	}

	public byte FreezeTurn
	{
		get { return freezeTurn; }
		set { freezeTurn = value; }
	}

	public static bool IsIgnited(Poker card)
	{
		if (card.igniteTurn > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A card counts as frozen while at least one freeze turn remains, just as ignition checks its
	/// burn turns.
	/// </summary>
	public static bool IsFreezed(Poker card)
	{
		if (card.freezeTurn > 0)
		{
			return true;
		}
		return false;
	}

    public Poker MakeCopy()
    {
        // Copies type and value only; the constructor resets ignite and freeze turns to 0.
        return new Poker(cardType, cardValue);
    }

    public override string ToString()
    {
        // Value first, then type: value 11 with type 0 gives "11-0".
        return string.Format("{0}-{1}", this.cardValue, this.cardType);
    }

	public int CompareTo(Poker rhs)
	{
		// A null argument makes this card sort before it.
		if (rhs == null)
		{
			return -1;
		}

		// Orders by type first, then by value within a type.
		return (CardType == rhs.CardType) ? ((CardValue == rhs.CardValue) ? 0 : ((CardValue > rhs.CardValue) ? 1 : -1)) : ((CardType > rhs.CardType) ? 1 : -1);
	}

	public int CompareToWithState(Poker rhs)
	{
		if (CompareTo(rhs) == 0)
		{
			// Returns 1 when type and value match but ignite or freeze turns differ; otherwise
			// returns the plain CompareTo result.
			if (IgniteTurn == rhs.IgniteTurn && FreezeTurn == rhs.FreezeTurn)
			{
				return 0;
			}
			return 1;
		}
		return CompareTo(rhs);
	}

	public string ValueToString()
	{
		// Face values run from 2 to 14, so 2 maps to index 0 ("2") and 14 to index 12 ("A").
		// Values outside that range throw IndexOutOfRangeException.
		return ValueStr[CardValue - 2];
	}

	private byte igniteTurn;		//被点燃	置0，则非火焰	>0，被火焰持续回合
	private byte freezeTurn;		//被冰冻
	//------------------------------------------------------

	private int cardType;
	private int cardValue;
}

public class CompareByType : Comparer<Poker>
{
	public override int Compare(Poker x, Poker y)
	{
		// Nulls sort after all cards.
		if (x == null && y == null)
		{
			return 0;
		}
		if (x == null)
		{
			return 1;
		}
		if (y == null)
		{
			return -1;
		}
		// Suit first, then face value, the same order as Poker.CompareTo.
		return ((x.CardType == y.CardType) ? ((x.CardValue == y.CardValue) ? 0 : ((x.CardValue > y.CardValue) ? 1 : -1)) : ((x.CardType > y.CardType) ? 1 : -1));
	}
}

public class CompareByValue : Comparer<Poker>
{
	public override int Compare(Poker x, Poker y)
	{
		if (x == null && y == null)
		{
			return 0;
		}
		if (x == null)
		{
			return 1;
		}
		if (y == null)
		{
			return -1;
		}
		// Face value first, then suit, so cards of equal value group together across suits.
		return ((x.CardValue == y.CardValue) ? ((x.CardType == y.CardType) ? 0 : ((x.CardType > y.CardType) ? 1 : -1)) : ((x.CardValue > y.CardValue) ? 1 : -1));
	}
}
