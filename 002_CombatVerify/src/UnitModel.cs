/*
 * Models one combat unit built from a base card. It loads the unit's base row and type-extra row
 * from DBManager, works out hp and power from level growth and type percentages, keeps its skills
 * in four dictionaries indexed by skill type, and owns a UnitBuff that holds value and flag
 * modifiers. Equipment, upgrades and transformation move maxHp, hp, power and the BaseHP/OriginHp
 * pairs by the same deltas, so these layers stay consistent. Damage runs calHpLoss, then reduceHP,
 * then die, then trgDeathPasSkillAndRevive. Passive skills are either queued by shouldUsePasSkill
 * and drained by castPassSkills, or fired at once by castPassSkill.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[System.Serializable]
public class UnitModel : UsrCardBase
{
    #region static
    public const int MAGIC_HP_GROW_STEP = 15;
    public const int MAGIC_POWER_GROW_STEP = 2;

    public const float CARD_PRICE_RATIO = 1f;

    public const int MAX_ENCHANT_LEV = 999;

    /// <summary>
    /// Gives the experience a consumed card adds. With rate fixed at 1, the result is
    /// floor(eatedCardExp + 0.5), which for an integer is eatedCardExp itself, so 120 gives 120.
    /// </summary>
    public static int ExpValue(int eatedCardExp, int eatedCardType, int eaterCardType)
    {
        int rate = 1;
        return (int)Math.Floor(eatedCardExp * rate + 0.5);
    }

    /// <summary>
    /// Builds a read-only description of a card at a given level without a real battle unit. It
    /// creates a temporary UnitModel, feeds it the database rows, runs the same level, attribute
    /// and skill setup as the full constructor, then copies the figures and the skill rows into the
    /// view.
    /// </summary>
    public static UnitDataView getUnitDataView(int baseCardId, int level)
    {
        UnitDataView view = new UnitDataView();
        // A failed lookup only logs a warning. The method carries on with whatever the out
        // parameter holds.
        if (!DBManager.Instance().FindBaseUnitData(baseCardId, out view.udata))
        {
            UnityEngine.Debug.LogWarning("base card id not found " + baseCardId);
        }

        if (!DBManager.Instance().FindExtraAttrByType(view.udata.char_type, view.udata.sub_type, out view.exUData))
        {
            UnityEngine.Debug.LogWarning(string.Format("cardType: {0}, subType:{1} extra attribute not found", view.udata.char_type, view.udata.sub_type));
        }

        // The temporary model uses the minimal constructor, which does no database lookups. Its
        // data fields are therefore assigned by hand below.
        UnitModel model = new UnitModel(true, new Position(4, 4));
        model.baseCardId = baseCardId;

        //initinal
        model.udata = view.udata;
        model.mExAttrData = view.exUData;
        // InitLvExp must run before initAttribute, because calBaseHp reads Level and PromotionLev.
        model.InitLvExp(view.udata.star_level, level);
        model.initAttribute();

        view.hp = model.BaseHP;
        view.power = model.BasePower;
        view.level = level;
        view.starLevel = model.StarLevel;
        view.exp = model.CurExp;
        view.maxExp = model.MaxExp;
        // initSkill runs after the stat copy. The view then gets the DB_Skill rows of the active,
        // default and passive skills, not the SkillModel objects.
        model.initSkill();
        if (model.ActiveSkill != null)
        {
            view.actSkill = model.ActiveSkill.GetSkillData();
        }
        if (model.DefaultSkill != null)
        {
            view.defSkill = model.DefaultSkill.GetSkillData();
        }
        foreach (KeyValuePair<int, SkillModel> skillModel in model.skills[(int)SKILL_TYPE.PASSIVE])
        {
            view.pasSkill.Add(skillModel.Value.GetSkillData());
        }
        return view;
    }

    /// <summary>
    /// Same lookups as getUnitDataView, but only the formula result of calBaseHp is returned. No
    /// model is built.
    /// </summary>
    public static int getBaseHpByBaseId(int baseCardId, int level, int promotionLev)
    {
        DB_BaseUnit data;
        if (!DBManager.Instance().FindBaseUnitData(baseCardId, out data))
        {
            UnityEngine.Debug.LogWarning("base card id not found " + baseCardId);
        }
        DB_BaseUnitTypeAttribute extData;
        if (!DBManager.Instance().FindExtraAttrByType(data.char_type, data.sub_type, out extData))
        {
            UnityEngine.Debug.LogWarning(string.Format("cardType: {0}, subType:{1} extra attribute not found", data.char_type, data.sub_type));
        }

        return calBaseHp(data, extData, level, promotionLev);
    }

    /// <summary>
    /// Power counterpart of getBaseHpByBaseId, going through calBasePow.
    /// </summary>
    public static int getBasePowByBaseId(int baseCardId, int level, int promotionLev)
    {
        DB_BaseUnit data;
        if (!DBManager.Instance().FindBaseUnitData(baseCardId, out data))
        {
            UnityEngine.Debug.LogWarning("base card id not found " + baseCardId);
        }
        DB_BaseUnitTypeAttribute extData;
        if (!DBManager.Instance().FindExtraAttrByType(data.char_type, data.sub_type, out extData))
        {
            UnityEngine.Debug.LogWarning(string.Format("cardType: {0}, subType:{1} extra attribute not found", data.char_type, data.sub_type));
        }

        return calBasePow(data, extData, level, promotionLev);
    }

    /// <summary>
    /// Sums base-plus-growth hp and power at the current Level, without the type-extra percentage,
    /// plus 5 per enchant level. For example, base_HP 100, grow_HP 10 at level 3 gives 120;
    /// base_power 20, grow_power 2 gives 24; enchant 4 adds 20; the total is 164.
    /// </summary>
    public int GetFightPower()
    {
        return (int)(udata.base_HP + (Level - 1) * udata.grow_HP) + (int)(udata.base_power + (Level - 1) * udata.grow_power)
              + EnchantLevel * 5;
    }
    #endregion

    /// <summary>
    /// Base unit row for baseCardId. It is not serialized and is reloaded in OnDeserializedMethod.
    /// </summary>
    [System.NonSerialized]
    DB_BaseUnit udata;

    /// <summary>
    /// Type-extra row for cardType/subType, also reloaded after deserialization. Code that reads it
    /// checks for null and falls back to 0 percent.
    /// </summary>
    [System.NonSerialized]
    DB_BaseUnitTypeAttribute mExAttrData;
    /// <summary>
    /// Snapshot for display filled by getUnitView. Its skill fields refer to the unit's live
    /// SkillModel objects and passive dictionary.
    /// </summary>
    public class UnitView
    {
        public int hp;
        public int power;
        public int level;
        public int starLevel;
        public int exp;
        public int maxExp;
        public int magicExp;
        public int magicLevel;
        public int magicExpSlot;
        public SkillModel actSkill;
        public SkillModel defSkill;
        public Dictionary<int, SkillModel> pasSkill;
    }

    /// <summary>
    /// Database-row view filled by the static getUnitDataView. pasSkill starts as an empty list, so
    /// callers can add to it directly.
    /// </summary>
    public class UnitDataView
    {
        public int hp;
        public int power;
        public int level;
        public int starLevel;
        public int exp;
        public int maxExp;
        public int magicExp;
        public int magicLevel;
        public int magicExpSlot;
        public DB_BaseUnit udata;
        public DB_BaseUnitTypeAttribute exUData;
        public DB_Skill actSkill;
        public DB_Skill defSkill;
        public List<DB_Skill> pasSkill = new List<DB_Skill>();
    }

    public DB_BaseUnitTypeAttribute getExAttrData()
    {
        return mExAttrData;
    }

    /// <summary>
    /// Clamps only from above: a value over 999 is stored as 999, and lower values, including
    /// negatives, are kept as given.
    /// </summary>
    public int EnchantLevel
    {
        get { return mEnchantLevel; }
        set
        {
            mEnchantLevel = value;
            if (mEnchantLevel > MAX_ENCHANT_LEV)
            {
                mEnchantLevel = MAX_ENCHANT_LEV;
            }
        }
    }

    public UnitType UType
    {
        get;
        set;
    }

    [System.NonSerialized]
    public AvatarController mAvatarCrtl;
    public AvatarController AvatarCrtl
    {
        get
        {
            return mAvatarCrtl;
        }
        set
        {
            mAvatarCrtl = value;
        }
    }

    /// <summary>
    /// A unit counts as sober unless it is Confused or Controled. die uses this to decide whether
    /// the damage-transfer buffs are stripped.
    /// </summary>
    public bool CheckCharSober()
    {
        if (Confused || Controled )
        {
            return false;
        }
        return true;
    }
    
    public UnitBuff GetUnitBuff()
    {
        return unitBuff;
    }

    /// <summary>
    /// Set by initSkill or ReplaceSkill. The active slot holds whichever ACTIVE or CARD skill was
    /// added last.
    /// </summary>
    SkillModel mDefaultSkill = null;
    SkillModel mActiveSkill = null;
    public SkillModel ActiveSkill
    {
        get
        {
            return mActiveSkill;
        }
    }
    public SkillModel DefaultSkill
    {
        get
        {
            return mDefaultSkill;
        }
    }

    //枚举器遍历效率不如数组下标
    Dictionary<int, SkillModel>[] skills;
    /// <summary>
    /// For DEFAULT, it returns the id of the first default skill, in dictionary enumeration order,
    /// whose SkillType equals defaultSkillType. This applies only when that argument is 0 to 3. For
    /// ACTIVE, it returns the first active skill's id. Anything else, or no match, yields -1.
    /// </summary>
    public int GetSkillId(SKILL_TYPE skillType,int defaultSkillType)
    { 
        if( SKILL_TYPE.DEFAULT == skillType)
        {
            if(defaultSkillType >= 0 && defaultSkillType <= 3)
            { 
                var _enum = skills[(int)SKILL_TYPE.DEFAULT].GetEnumerator();
                while (_enum.MoveNext())
                {
                    if (_enum.Current.Value.SkillType == defaultSkillType)
                        return _enum.Current.Value.SkillId;
                }
            }
        }
        else if (SKILL_TYPE.ACTIVE == skillType)
        {
            var _enum = skills[(int)SKILL_TYPE.ACTIVE].GetEnumerator();
            if (_enum.MoveNext())
                return _enum.Current.Value.SkillId;
        }

        return -1;
    }
    /// <summary>
    /// Return values follow the Comparison&lt;T&gt; convention, so List.Sort with this comparer
    /// orders units by ascending Hp.
    /// </summary>
    public static int CompareByHpValue(UnitModel x, UnitModel y)
    {
        if (x.Hp == y.Hp)
        {
            return 0;
        }
        else if (x.Hp > y.Hp)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Orders by Hp divided by MaxHp, ascending. Equal ratios compare as 0.
    /// </summary>
    public static int CompareByHpRatio(UnitModel x, UnitModel y)
    {
        float xHpRatio = x.HpRatio;
        float yHpRatio = y.HpRatio;
        if (xHpRatio == yHpRatio)
        {
            return 0;
        }
        else if (xHpRatio > yHpRatio)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Orders by Power, ascending.
    /// </summary>
    public static int CompareByPower(UnitModel x, UnitModel y)
    {
        if (x.Power == y.Power)
        {
            return 0;
        }
        else if (x.Power > y.Power)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Queue of passive skills filled by shouldUsePasSkill and emptied from the end by
    /// castPassSkills.
    /// </summary>
    List<SkillModel> shouldUsePasSkills;
    /// <summary>
    /// Snapshot from setPropBak. transForm takes a fresh one and reads its Morale back when
    /// isRecovery is set.
    /// </summary>
    public UnitPropBak PropBak;
    /// <summary>
    /// Four equipment slots indexed by (int)EquipSlot. EquipItem and UnloadItem keep hp and power
    /// in step with what is stored here.
    /// </summary>
    EquipCard[] mEquiItems = new EquipCard[4];
    public List<KeyValuePair<int, int>> PostPoneSkills = new List<KeyValuePair<int, int>>();
    bool isPlayer;
    Position position;
    #region 构造
    /// <summary>
    /// Minimal constructor with no database access. udata, mExAttrData and the stats stay unset
    /// until the caller assigns them, as getUnitDataView does.
    /// </summary>
    public UnitModel(bool isPlayer, Position position)
    {
        IsPlayer = isPlayer;
        this.Position = position;
        // One dictionary per skill type, keyed by skill id. Every method that indexes skills by
        // (int)SKILL_TYPE relies on these four entries existing.
        skills = new Dictionary<int, SkillModel>[4];
        for (int i = 0; i < 4; ++i)
        {
            skills[i] = new Dictionary<int, SkillModel>();
        }
        shouldUsePasSkills = new List<SkillModel>();
        // The buff container takes this unit as owner. setPropBak then records the id, level and
        // position, which are still default values here.
        unitBuff = new UnitBuff(this);
        setPropBak();
    }

    /// <summary>
    /// Full constructor that loads the base and type-extra rows, computes stats and builds the
    /// skills. Steps run in a fixed order: data lookups, then InitLvExp and initAttribute, then the
    /// skill dictionaries and initSkill, then the buffs and the property snapshot.
    /// </summary>
    public UnitModel(int unitId, int baseCardId, int level, Position position, bool isPlayer)
    {
        this.unitId = unitId;
        this.baseCardId = baseCardId;
        this.position = position;
        this.isPlayer = isPlayer;

        //初始化信息 
        if (!DBManager.Instance().FindBaseUnitData(baseCardId, out udata))
        {
            GUIDebug.LogWarnning("baseUnitData base card id not found " + baseCardId);
            return;
        }
        cardType = udata.char_type;
        subType = udata.sub_type;
        if (!DBManager.Instance().FindExtraAttrByType(cardType, subType, out mExAttrData))
        {
            GUIDebug.LogWarnning(string.Format("cardType: {0}, subType:{1} extra attribute not found", cardType, subType));
        }

        // Level and experience must be set before initAttribute, because the hp and power formulas
        // read Level.
        InitLvExp(udata.star_level, level);
        initAttribute();

        //技能初始化 
        skills = new Dictionary<int, SkillModel>[4];
        for (int i = 0; i < 4; ++i)
        {
            skills[i] = new Dictionary<int, SkillModel>();
        }
        
        shouldUsePasSkills = new List<SkillModel>();
        // initSkill must follow the creation of the skill dictionaries and shouldUsePasSkills.
        // setPropBak comes afterwards so that it can read the active skill's morale.
        initSkill();
        unitBuff = new UnitBuff(this);
        setPropBak();
    }

    /// <summary>
    /// The four serialization callbacks below only write debug log lines. The last one also
    /// restores the non-serialized data rows.
    /// </summary>
    [OnSerializing()]
    internal void OnSerializingMethod(StreamingContext context)
    {
        UnityEngine.Debug.Log("This value went into the data file during serialization.");
    }

    [OnSerialized()]
    internal void OnSerializedMethod(StreamingContext context)
    {
        UnityEngine.Debug.Log("This value was reset after serialization.");
    }

    [OnDeserializing()]
    internal void OnDeserializingMethod(StreamingContext context)
    {
        UnityEngine.Debug.Log("This value was set during deserialization");
    }

    /// <summary>
    /// udata and mExAttrData are NonSerialized, so after deserialization they are fetched again
    /// from DBManager using the serialized baseCardId, cardType and subType.
    /// </summary>
    [OnDeserialized()]
    internal void OnDeserializedMethod(StreamingContext context)
    {
        UnityEngine.Debug.Log("This value was set after deserialization.");
        if (!DBManager.Instance().FindBaseUnitData(baseCardId, out udata))
        {
            UnityEngine.Debug.LogWarning("base card id not found " + baseCardId);
        }

        if (!DBManager.Instance().FindExtraAttrByType(cardType, subType, out mExAttrData))
        {
            UnityEngine.Debug.LogWarning(string.Format("cardType: {0}, subType:{1} extra attribute not found", cardType, subType));
        }
    }
    #endregion

    UnitBuff unitBuff;

    #region role base attr handle
    /// <summary>
    /// Computes floor((base_HP + (level - 1) * grow_HP) * (1 + extra hp / 100)). For example, base
    /// 100, growth 10, level 5 and extra 20 give floor(140 * 1.2) = 168. A null extData counts as 0
    /// percent.
    /// </summary>
    public static int calBaseHp(DB_BaseUnit data, DB_BaseUnitTypeAttribute extData, int unitlev, int promotionLev)
    {
        return (int)Math.Floor((data.base_HP + (unitlev - 1) * data.grow_HP)
            * (1 + (extData != null ? extData.hp : 0) / 100.0));
    }

    /// <summary>
    /// Power formula matching calBaseHp. For example, base 50, growth 5, level 3 and extra 10 give
    /// floor(60 * 1.1) = 66.
    /// </summary>
    public static int calBasePow(DB_BaseUnit data, DB_BaseUnitTypeAttribute extData, int unitlev, int promotionLev)
    {
        return (int)Math.Floor((data.base_power + (unitlev - 1) * data.grow_power)
            * (1 + (extData != null ? extData.power : 0) / 100.0));
    }

    /// <summary>
    /// Resets every hp and power layer to the pure formula value, so any equipment or upgrade
    /// deltas added earlier are dropped. Name comes from the base row.
    /// </summary>
    public void initAttribute()
    {
        this.Hp = calBaseHp(udata, mExAttrData, Level, PromotionLev);
        this.Power = calBasePow(udata, mExAttrData, Level, PromotionLev);
        this.MaxHp = this.Hp;
        this.OriginHp = this.BaseHP = this.Hp;
        this.OriginPower = this.BasePower = this.Power;
        this.Name = udata.char_name;
    }

    /// <summary>
    /// Multiplies the current Hp and Power by the stored type-extra percentages, truncating to int.
    /// The values are taken from mExAttrData, not looked up again.
    /// </summary>
    public void addCharExtraHpPow(int cardType, int subType){
       
        int xHp = 0;
        int xPow = 0;
        if (null != mExAttrData)
        {
            xHp = mExAttrData.hp;
            xPow = mExAttrData.power;
        }

        Hp = (int)(Hp * (1 + xHp / 100.0f));
        Power = (int)(Power * (1 + xPow / 100.0f));
    }
    /// <summary>
    /// Divides by the same factors that addCharExtraHpPow multiplies by. Because both steps
    /// truncate, a round trip can end lower: Hp 105 with 10 percent becomes 115, and 115 / 1.1
    /// becomes 104.
    /// </summary>
    public void delCharExtraHpPow(int cardType, int subType)
    {
        int xHp = 0;
        int xPow = 0;
        if (null != mExAttrData)
        {
            xHp = mExAttrData.hp;
            xPow = mExAttrData.power;
        }
        Hp = (int)(Hp / (1 + xHp / 100.0f));
        Power = (int)(Power / (1 + xPow / 100.0f));
    }

    /// <summary>
    /// Applies a server-computed upgrade by taking the difference between the target base stats and
    /// the current BaseHP/BasePower. It adds that same delta to maxHp, OriginHp and BaseHP, which
    /// keeps any equipment share already in maxHp. For example, BaseHP 500 and HpTo 560 add 60,
    /// taking maxHp from 700 to 760 and refilling hp to 760.
    /// </summary>
    public void ApplyUpgradeInfo(PlayerModel.CardUpgradeInfo info)
    {
        PromotionLev += info.addProLevel;
        CurExp = info.targetExp;
        EnchantLevel += info.addMagicLevel;

        //需要先根据data和exdata，先计算出BaseHP原始值
        //LevelUpgrdae 会增加这个值，接下来用项尾法计算HPChange,
        //同理，power也是一样（这里需要注意origin hp基础上减去MaxHp后可直接赋值为MaxHp,由于MaH会随市勋章变多变大)
        int HpChange = info.HpTo - BaseHP;
        int PowerChange = info.PowerTo - BasePower;
        maxHp += HpChange;
        hp = maxHp;
        BaseHP += HpChange;
        OriginHp += HpChange;
        power += PowerChange;
        BasePower += PowerChange;
        OriginPower += PowerChange;
    }

    /// <summary>
    /// getUpgradeHpPowAdd supplies the hp and power gained going from the current Level up by
    /// (levelTo - Level) steps. As with ApplyUpgradeInfo, the gain is added to every layer and hp
    /// is refilled to the new maximum.
    /// </summary>
    public override void LevelChange(int levelTo)
    {
        int addHp;
        int addPower;
        getUpgradeHpPowAdd(this.baseCardId, this.Level, levelTo - this.Level,
            this.PromotionLev, 0, out addHp, out addPower);

        maxHp += addHp;
        hp = maxHp;
        BaseHP += addHp;
        OriginHp += addHp;
        power += addPower;
        BasePower += addPower;
        OriginPower += addPower;
    }
    #endregion

    #region buff handle
    /// <summary>
    /// Loads the type-extra row for the given type pair and adds each non-zero field to the
    /// matching buff value. resist_99 goes to the resist-all entry. If the row is missing, nothing
    /// is added.
    /// </summary>
    public void initCharExtraAttribute(int cardType, int subType)
    {
        DB_BaseUnitTypeAttribute extData;
        if (!DBManager.Instance().FindExtraAttrByType(cardType, subType, out extData))
        {
            UnityEngine.Debug.LogWarning(string.Format("cardType: {0}, subType:{1} extra attribute not found", cardType, subType));
            return;
        }

        if (extData.morale_each_round != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.moraleEachRound, extData.morale_each_round);
        }
        if (extData.morale_from_hurt != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.moraleFromHurt, extData.morale_from_hurt);
        }
        if (extData.phy_resist != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.phyResist, extData.phy_resist);
        }
        if (extData.spell_resist != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.spellResist, extData.spell_resist);
        }
        if (extData.crit != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.crit, extData.crit);
        }
        if (extData.avoidIgnore != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.avoidIngnore, extData.avoidIgnore);
        }
        if (extData.avoid != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.avoid, extData.avoid);
        }
        if (extData.critIgnore != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.critIngnore, extData.critIgnore);
        }
        if (extData.resist_99 != 0)
        {
            GetUnitBuff().addToResist((int)EffectTypeEnum.RESIST_ALL, extData.resist_99);
        }
    }

    /// <summary>
    /// Undoes initCharExtraAttribute by adding the negated values and removing the resist-all
    /// amount. It only cancels cleanly when called with the same cardType/subType that was applied.
    /// </summary>
    public void removeCharExtraAttr(int cardType, int subType)
    {
        DB_BaseUnitTypeAttribute extData;
        if (!DBManager.Instance().FindExtraAttrByType(cardType, subType, out extData))
        {
            UnityEngine.Debug.LogWarning(string.Format("cardType: {0}, subType:{1} extra attribute not found", cardType, subType));
            return;
        }

        //取消阵营时，还是有可能出现：调用该函数后属性数值小于0, 需要addval时移除对应的val buff 
        if (extData.morale_each_round != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.moraleEachRound, -extData.morale_each_round);
        }
        if (extData.morale_from_hurt != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.moraleFromHurt, -extData.morale_from_hurt);
        }
        if (extData.phy_resist != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.phyResist, -extData.phy_resist);
        }
        if (extData.spell_resist != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.spellResist, -extData.spell_resist);
        }
        if (extData.crit != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.crit, -extData.crit);
        }
        if (extData.avoidIgnore != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.avoidIngnore, -extData.avoidIgnore);
        }
        if (extData.avoid != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.avoid, -extData.avoid);
        }
        if (extData.critIgnore != 0)
        {
            GetUnitBuff().AddValBuff(BUFF_MEMBERS.critIngnore, -extData.critIgnore);
        }
        if (extData.resist_99 != 0)
        {
            GetUnitBuff().removeFromResist((int)EffectTypeEnum.RESIST_ALL, extData.resist_99);
        }
    }
    #endregion

    #region Equips
    /// <summary>
    /// Applies the sub-properties of one piece of equipment by matching the name of each property's
    /// database row. Flat hp and power additions apply only to player units. Most other names
    /// become buff values, and resist and effect_add use mParam as an index. Unknown ids are logged
    /// and skipped.
    /// </summary>
    public void InitSubAttribute(EquipCard.SubPropInfo[] subPropInfoes)
    {
        foreach (var subPropInfo in subPropInfoes)
        {
            int id = subPropInfo.mPropId;
            int param = subPropInfo.mParam;
            int value = subPropInfo.mNum;

            DB_EquipSubAttribute subAttri;
            if (!DBManager.Instance().FindEquipSubProp(id, out subAttri))
            {
                GUIDebug.LogError(string.Format("equip enhanceData id:{0} not exist", id));
                continue;
            }
            string name = subAttri.name;

            // MaxHp and OriginHp grow together; current Hp is left as it is.
            if (isPlayer && name.Equals("hp_add_point"))
            {
                OriginHp = MaxHp += value;
            }
            if (isPlayer && name.Equals("power_add_point"))
            {
                OriginPower = Power += value;
            }
            if (name.Equals("crit"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.crit, value);
            }
            if (name.Equals("avoid"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.avoid, value);
            }
            if (name.Equals("defence"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.defence, value);
            }
            if (name.Equals("suck_blood"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.suckBlood, value);
            }
            if (name.Equals("avoid_die"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.avoidDie, value);
            }
            if (name.Equals("alter_award"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.alterAward, value);
            }
            if (name.Equals("morale_from_hurt"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.moraleFromHurt, value);
            }
            if (name.Equals("morale_point_from_hurt"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.moralePointFromHurt, value);
            }
            // Morale is added to the active skill's current Morale, and only when an active skill
            // exists.
            if (name.Equals("morale") && mActiveSkill != null)
            {
                mActiveSkill.Morale += value;
            }
            if (name.Equals("resist") && param != 0)
            {
                GetUnitBuff().addToResist(param, value);
            }
            if (name.Equals("effect_add"))
            {
                // The index is capped at 5 and then checked against the length of EffectAdd. So 7
                // becomes 5 and is used only if EffectAdd has at least 6 entries.
                param = param > 5 ? 5 : param;
                if (param < GetUnitBuff().EffectAdd.Length)
                {
                    GetUnitBuff().EffectAdd[param] += value;
                }
                else
                {
                    GUIDebug.LogError(string.Format("enchantprop effect_add index:{0} not exist", param));
                }
            }
            if (name.Equals("critIgnore"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.critIngnore, value);
            }
            if (name.Equals("avoidIgnore"))
            {
                GetUnitBuff().AddValBuff(BUFF_MEMBERS.avoidIngnore, value);
            }
        }
    }

    /// <summary>
    /// Replaces PropBak with a new snapshot. It is called at construction and at the start of
    /// transForm, so a later recovery restores the morale from just before the transform.
    /// </summary>
    public void setPropBak()
    {
        PropBak = new UnitPropBak();
        PropBak.UnitId = unitId;
        PropBak.BaseCardId = BaseCardId;
        PropBak.Level = Level;
        PropBak.Position = this.Position;
        if (mActiveSkill != null)
        {
            PropBak.Morale = mActiveSkill.Morale;
        }
    }

    /// <summary>
    /// Clears all buffs first, then re-adds the type extras and every equipped item's
    /// sub-properties. Buff values are rebuilt from scratch rather than stacked on the previous
    /// battle's.
    /// </summary>
    public void BattleInit()
    {
        GetUnitBuff().removeAllBuff();
        initCharExtraAttribute(cardType, subType);
        foreach (EquipCard equip in mEquiItems)
        {
            if (equip != null && equip.SubProp != null)
            {
                InitSubAttribute(equip.SubProp);
            }
        }
    }

    /// <summary>
    /// Computes (starLevel + 5) * magicLevel in integer arithmetic, so the rounding leaves it
    /// unchanged. For example, star 3 and magic level 2 give 16.
    /// </summary>
    public int getMagicExpSlotByLevel(int starLevel, int magicLevel)
    {
        int slot = (int)Math.Round((double)((starLevel + 5) * magicLevel), 0, MidpointRounding.AwayFromZero);
        return slot;
    }

    /// <summary>
    /// Returns the item only for the Weapon, Armor and Medal slots; any other slot gives null.
    /// </summary>
    public EquipCard GetEquipBySlot(EquipSlot slot)
    {
        if (slot == EquipSlot.Weapon || slot == EquipSlot.Armor || slot == EquipSlot.Medal)
            return mEquiItems[(int)slot];

        return null;
    }

    /// <summary>
    /// Equips an item only if all three conditions hold: it is not already equipped somewhere, its
    /// type restriction is absent or matches CardType, and its EquipType matches the slot.
    /// Otherwise it returns null and changes nothing. The item's hp and power are scaled by the
    /// type-extra percentage before being added. For example, item Hp 100 with extra 20 adds 120 to
    /// maxHp.
    /// </summary>
    public EquipCard EquipItem(EquipCard equip, EquipSlot slot)
    {
        EquipCard oldEquip = null;
        if (equip.IsEquiped == false)
        {
            if ((equip.IsTypeRestrict && equip.RequireType == CardType) ||
                equip.IsTypeRestrict == false)
            {
                if ((equip.Type == EquipType.Weapon && slot == EquipSlot.Weapon) ||
                    (equip.Type == EquipType.Armor && slot == EquipSlot.Armor) ||
                    (equip.Type == EquipType.Medal && slot == EquipSlot.Medal))
                {
                    int xHp = 0;
                    int xPower = 0;
                    if (null != mExAttrData)
                    {
                        xHp = mExAttrData.hp;
                        xPower = mExAttrData.power;
                    }
                    // An occupied slot is emptied first. The old item's scaled stats are
                    // subtracted and the item is returned to the caller, so the caller owns it
                    // again.
                    if (this.mEquiItems[(int)slot] != null)
                    {
                        oldEquip = this.mEquiItems[(int)slot];
                        oldEquip.EquipToUnit(false, this.unitId);
                        maxHp -= (int)Math.Floor(oldEquip.Hp * (1 + xHp/100.0f));
                        hp = OriginHp = maxHp;
                        power -= (int)Math.Floor(oldEquip.Power * (1 + xPower / 100.0f));
                        OriginPower = power;
                    }
                    equip.EquipToUnit(true, this.unitId);
                    this.mEquiItems[(int)slot] = equip;

                    maxHp += (int)Math.Floor((float)equip.Hp * (1 + xHp / 100.0f));
                    // Equipping refills hp to the new maxHp and resets OriginHp and OriginPower to
                    // the equipped totals.
                    hp = OriginHp = maxHp;
                    power += (int)Math.Floor((float)equip.Power * (1 + xPower / 100.0f));
                    OriginPower = power;
                }
            }
        }
        return oldEquip;
    }

    /// <summary>
    /// Reverses EquipItem for one slot with the same scaling, refills hp to the reduced maxHp, and
    /// returns the removed item. An empty slot gives null.
    /// </summary>
    public EquipCard UnloadItem(EquipSlot slot)
    {
        EquipCard oldEquip = null;
        if (this.mEquiItems[(int)slot] != null)
        {
            oldEquip = this.mEquiItems[(int)slot];
            oldEquip.EquipToUnit(false, this.unitId);
            this.mEquiItems[(int)slot] = null;

            int xHp = 0;
            int xPower = 0;
            if (null != mExAttrData)
            {
                xHp = mExAttrData.hp;
                xPower = mExAttrData.power;
            }

            maxHp -= (int)Math.Floor(oldEquip.Hp * (1 + xHp / 100.0f));
            hp = OriginHp = maxHp;
            power -= (int)Math.Floor(oldEquip.Power * (1 + xPower / 100.0f));
            OriginPower = power;
        }

        return oldEquip;
    }
    #endregion

    /// <summary>
    /// Builds a fresh unit from the database using the same id, card, level, position and side. Hp
    /// changes, equipment and buffs of this instance are not carried over.
    /// </summary>
    public UnitModel MakeCopy()
    {
        return new UnitModel(unitId, baseCardId, Level, position, isPlayer);
    }

    /// <summary>
    /// Rebuilds the skill dictionaries from the unit's skill list in the database. Skill ids
    /// without a skill row are logged and skipped. Types at or beyond TREASURE are rejected.
    /// </summary>
    private void initSkill()
    {
        foreach (var skillDict in skills)
        {
            skillDict.Clear();
        }

        List<DB_UnitSkillInfo> dbSkills;
        if (!DBManager.Instance().FindUnitSkillData(baseCardId, out dbSkills))
        {
            UnityEngine.Debug.LogWarning(string.Format("{0} have no skill data", baseCardId));
            return;
        }

        // Both skill slots are cleared before the list is walked. If several skills share a slot,
        // the last one in the list wins.
        mDefaultSkill = mActiveSkill = null;
        DB_Skill skillData;
        foreach (DB_UnitSkillInfo dbSkill in dbSkills)
        {
            if(dbSkill != null && DBManager.Instance().FindSkillData(dbSkill.skill_id, out skillData))
            {
                if(skillData.type >= (int)SKILL_TYPE.TREASURE)
                {
                    GUIDebug.LogWarnning(string.Format("skill {0} skillType wrong", skillData.id));
                    continue;
                }
                SkillModel _skillModel = new SkillModel(dbSkill.skill_id, this);
                addSkill(_skillModel);

                // ACTIVE and CARD both fill the active slot, and their morale is initialised at
                // once. Passive skills are stored only in the dictionary.
                switch ((SKILL_TYPE)_skillModel.SkillType)
                {
                    case SKILL_TYPE.ACTIVE:
                    case SKILL_TYPE.CARD:
                        {
                            mActiveSkill = _skillModel;
                            mActiveSkill.InitMorale(false);
                        }
                        break;

                    case SKILL_TYPE.DEFAULT:
                        {
                            mDefaultSkill = _skillModel;
                        }
                        break;

                    case SKILL_TYPE.PASSIVE:
                        break;

                    case SKILL_TYPE.TREASURE:
                        break;
                }
            }
            else if (dbSkill != null)
            {
                UnityEngine.Debug.LogWarning(string.Format("unit skill {0} have no skilldata", dbSkill.skill_id));
            }
        }
    }

    /// <summary>
    /// Replaces all skills from explicit ids. defSkillId must have at least four entries; the first
    /// non-zero one becomes the default skill. actSkillId 0 means no active skill. pasSkillIds is a
    /// comma-separated list where "0" means none, and entries that fail to parse or are not
    /// positive are skipped, so "101,x,102" adds 101 and 102.
    /// </summary>
    public void ReplaceSkill(int[] defSkillId, int actSkillId, string pasSkillIds)
    {
        skills[0].Clear();
        skills[1].Clear();
        skills[2].Clear();
        skills[3].Clear();
        mActiveSkill = null;

        for (int i = 0; i < 4; ++i)
        {
            if (defSkillId[i] != 0)
            {
                mDefaultSkill = new SkillModel(defSkillId[i], this);
                addSkill(mDefaultSkill);
                break;
            }
        }

        if (actSkillId != 0)
        {
            mActiveSkill = new SkillModel(actSkillId, this);
            mActiveSkill.InitMorale(false);
            addSkill(mActiveSkill);
        }

        if (pasSkillIds != "0")
        {
            String[] arrayPas = pasSkillIds.Split(',');
            int pasSkillId = 0;
            foreach (String strId in arrayPas)
            {
                int.TryParse(strId, out pasSkillId);
                if (pasSkillId > 0)
                {
                    SkillModel _pasSkillModel = new SkillModel(pasSkillId, this);
                    addSkill(_pasSkillModel);
                }
            }
        }
    }

    /// <summary>
    /// Files the skill under its own SkillType. A second skill with the same id in that type is
    /// logged and dropped, so the first one is kept.
    /// </summary>
    public void addSkill(SkillModel skillModel)
    {
        if (!skills[skillModel.SkillType].ContainsKey(skillModel.SkillId))
        {
            skills[skillModel.SkillType].Add(skillModel.SkillId, skillModel);
        }
        else
        {
            GUIDebug.FormatLog("{0} already has this skill {1}", BaseCard_Unit_Id, skillModel.SkillId);
        }
    }

    /// <summary>
    /// Switches the unit to another base card while keeping its relative state. The bonus above the
    /// old formula base (equipment, upgrades) is carried onto the new base, and current hp keeps
    /// its ratio to OriginHp. For example, OriginHp 1200 over a base of 1000 keeps +200; a new base
    /// of 1500 gives 1700, and hp 600 of 1200 becomes 850. It returns the hp change as a skill
    /// result.
    /// </summary>
    public List<SkillTargetInfo> transForm(int newBaseCardId, bool isRecovery)
    {
        int preHp = Hp;
        List<SkillTargetInfo> skillTargetInfos = new List<SkillTargetInfo>();
        setPropBak();

        // The ratio is taken before any field changes, against OriginHp rather than MaxHp.
        float hpRatio = (float)hp / OriginHp;
        DB_BaseUnit newUdata = null;
        if (!DBManager.Instance().FindBaseUnitData(newBaseCardId, out newUdata))
        {
            UnityEngine.Debug.LogWarning("base card id not found " + newBaseCardId);
            return skillTargetInfos;
        }
        DB_BaseUnit preUdata = udata;
        udata = newUdata;

        DB_BaseUnitTypeAttribute newEExdata = null;
        if (!DBManager.Instance().FindExtraAttrByType(newUdata.char_type, newUdata.sub_type, out newEExdata))
        {
            UnityEngine.Debug.LogWarning(string.Format("cardType: {0}, subType:{1} extra attribute not found", newUdata.char_type, newUdata.sub_type));
        }
        DB_BaseUnitTypeAttribute preEdata = mExAttrData;
        mExAttrData = newEExdata;

        // The deltas use the old rows and the unchanged Level, so only the part not produced by
        // the formula is carried across.
        int deltaHp = OriginHp - calBaseHp(preUdata, preEdata, Level, PromotionLev);
        int deltaPower = OriginPower - calBasePow(preUdata, preEdata, Level, PromotionLev);

        BaseHP = calBaseHp(newUdata, newEExdata, Level, PromotionLev);
        BasePower = calBasePow(newUdata, newEExdata, Level, PromotionLev);

        OriginHp = MaxHp = BaseHP + deltaHp;
        Power = OriginPower = BasePower + deltaPower;
        hp = (int)(MaxHp * hpRatio);

        int hpChanged = Hp - preHp;
        skillTargetInfos.Add(new SkillTargetInfo(IsPlayer, Position,
            SKILL_RESULT_TYPE.HP, hpChanged));

        BaseCardId = newUdata.char_id;
        cardType = newUdata.char_type;

        // Skills are rebuilt for the new card, which replaces the active skill and resets its
        // morale.
        initSkill();

        if (isRecovery)
        {
            if (mActiveSkill != null)
            {
                mActiveSkill.Morale = PropBak.Morale;
            }
        }
        return skillTargetInfos;
    }

    /// <summary>
    /// Handles a unit reaching death. It resets the active skill's cooldown and marks dead only
    /// when hp is 0. It tops up the self-revive value from temporary buffs, removes halo, regular,
    /// transform and mark buffs, logs the death, and returns every resulting skill target entry. It
    /// does not trigger death passives; trgDeathPasSkillAndRevive does.
    /// </summary>
    public List<SkillTargetInfo> die()
    {
        List<SkillTargetInfo> skillTargetInfos = new List<SkillTargetInfo>();
        if (mActiveSkill != null)
        {
            mActiveSkill.ResetCD();
        }

        if (hp == 0)
        {
            dead = true;
        }

        // The self-revive chance is raised to the best temporary buff value if that is higher, so
        // it survives the buff clearing below.
        int preBuffRevivePoint = GetUnitBuff().GetValBuff(BUFF_MEMBERS.reviveOneself);
        int maxBuffPoint = UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.reviveOneself]);
        if (preBuffRevivePoint < maxBuffPoint)
        {
            GetUnitBuff().SetValBuff(BUFF_MEMBERS.reviveOneself, maxBuffPoint);
        }

        List<NewLog.RemoveBuffLog> cleanLog;
        // Halo buffs this unit gives to others are cleaned before its own buffs are removed.
        skillTargetInfos.AddRange(unitBuff.cleanHeloBuffToOther(out cleanLog));
        skillTargetInfos.AddRange(unitBuff.removeAllBuff());

        if (Summoned)
        {
            Summoned = false;
        }

        // Transform buffs are removed with recovery so the unit's pre-transform state is restored,
        // and their value entries are deleted from buffValManager.
        if (transformed)
        {
            foreach (BuffModel buffunit in unitBuff.Buffs[(int)BuffGroup.IS_TRANSFOR_O_SKILL])
            {
                List<NewLog.AttributeChanged> recoveryLog;
                skillTargetInfos.AddRange(buffunit.removeBuff(true, out recoveryLog));
                GetUnitBuff().buffValManager.DelBuff(buffunit.GetBuffData().effect_type);
            }
            unitBuff.Buffs[(int)BuffGroup.IS_TRANSFOR_O_SKILL].Clear();
        }

        if (unitBuff.checkIsBeMarked())
        {
            unitBuff.SetBoolBuff(BOOL_BUFF_MEM.mark, false);
            unitBuff.TempBuffProp.boolBuffMembL[BOOL_BUFF_MEM.mark] = 0;
            foreach (BuffModel buffunit in unitBuff.Buffs[(int)BuffGroup.ON_BE_SIGNAL])
            {
                List<NewLog.AttributeChanged> recoveryLog;
                skillTargetInfos.AddRange(buffunit.removeBuff(true, out recoveryLog));
            }
            unitBuff.Buffs[(int)BuffGroup.ON_BE_SIGNAL].Clear();
        }

        // Walks ATTRI_UP backwards so RemoveAt does not skip the entry that shifts into index i.
        if (CheckCharSober())
        {
            for (int i = unitBuff.Buffs[(int)BuffGroup.ATTRI_UP].Count - 1; i >= 0; --i)
            {
                BuffModel buffunit = unitBuff.Buffs[(int)BuffGroup.ATTRI_UP][i];
                if (buffunit.GetBuffData().effect_type == (int)EffectTypeEnum.DAMAGE_HURT_TRANSFOR_CP
                    || buffunit.GetBuffData().effect_type == (int)EffectTypeEnum.DAMAGE_ATTACKER_TRANSFOR_HP)
                {
                    buffunit = unitBuff.Buffs[(int)BuffGroup.ATTRI_UP][i];
                    List<NewLog.AttributeChanged> recoveryLog;
                    skillTargetInfos.AddRange(buffunit.removeBuff(true, out recoveryLog));
                    GetUnitBuff().buffValManager.DelBuff(buffunit.GetBuffData().effect_type);
                    unitBuff.Buffs[(int)BuffGroup.ATTRI_UP].RemoveAt(i);
                }
            }
        }

        // The death goes to both the verification log and the returned results.
        CombatVerify.DieLog combatLog = new CombatVerify.DieLog(CombatVerify.LogManager.ConvertPos(position, isPlayer));
        CombatVerify.LogManager.Instance.AddDieLog(combatLog);

        skillTargetInfos.Add(new SkillTargetInfo(IsPlayer, Position, SKILL_RESULT_TYPE.DIE, 1));
        return skillTargetInfos;
    }

    /// <summary>
    /// Runs the death trigger at most once per buff lifetime, guarded by deadPasSklCasted. Morale
    /// is zeroed even when the trigger has already run.
    /// </summary>
    public void trgDeathPasSkillAndRevive()
    {
        if (mActiveSkill != null)
        {
            mActiveSkill.Morale = 0;
        }

        if (unitBuff.deadPasSklCasted)
        {
            return;
        }

        unitBuff.deadPasSklCasted = true;
        // dead is cleared before the BE_DEAD passives run. It is set again at the end only if hp
        // is still 0 after a possible revive.
        dead = false;

        castPassSkill("BE_DEAD");
        CombatLogManager.Instance().NewSkillLog(0);

        // Self-revive needs hp 0, a revivable unit (not Leave) and a positive reviveOneself value,
        // which is used as the percent of maxHp restored.
        if (Hp == 0 && CheckCanRevive() &&
            GetUnitBuff().GetValBuff(BUFF_MEMBERS.reviveOneself) > 0)
        {
            int reviveBuffId = 20185;
            NewLog.NewLogManager.Instance.CreateNewLog(NewLog.LogActionType.SpBuffAffect, NewLog.NewLogManager.Pos2Idx(position, isPlayer), BaseCardId, reviveBuffId);
            CombatLogManager.Instance().AddSkillTargetInfo(new SkillTargetInfo(IsPlayer, Position,
                SKILL_RESULT_TYPE.REVIVE, (int)BattleReportType.CATION_PASSSKILL));

            int hpResume;
            CombatLogManager.Instance().AddSkillTargetInfoes(revive(GetUnitBuff().GetValBuff(BUFF_MEMBERS.reviveOneself), out hpResume));
            NewLog.NewLogManager.Instance.CurSpecialBuffLog.AttriChanged = new NewLog.AttributeChanged[] { new NewLog.AttributeChanged(NewLog.AttributeName.Hp, hpResume) };

            CombatVerify.LogManager.Instance.CreateNewLog(CombatVerify.LogType.ReviveLog);
            CombatVerify.LogManager.Instance.CurReviveLog.Init(CombatVerify.LogManager.ConvertPos(position, IsPlayer), hpResume);
            CombatVerify.LogManager.Instance.EndCurLog();
            NewLog.NewLogManager.Instance.EndCurLog();
        }

        // A unit that stays at 0 hp is marked dead, and the callback results from its buffs are
        // recorded.
        if (hp == 0)
        {
            dead = true;
            CombatLogManager.Instance().AddSkillTargetInfoes(GetUnitBuff().callbackUnit());
        }

        CombatLogManager.Instance().EndSkillLog();
    }

    /// <summary>
    /// Restores hp to newHpRatio percent of maxHp, truncated. For example, maxHp 800 and 50 give
    /// 400. reviveOneself is set to 0, so the revive is spent.
    /// </summary>
    public List<SkillTargetInfo> revive(int newHpRatio, out int hpResume)
    {
        List<SkillTargetInfo> skillTargetInfos = new List<SkillTargetInfo>();
        Hp = (int)(maxHp * newHpRatio / 100f);
        skillTargetInfos.Add(new SkillTargetInfo(IsPlayer, Position, SKILL_RESULT_TYPE.HP, Hp));
        hpResume = Hp;
        GetUnitBuff().SetValBuff(BUFF_MEMBERS.reviveOneself, 0);
        Dead = false;
        return skillTargetInfos;
    }

    /// <summary>
    /// Refills hp and clears the dead flag without touching buffs or skills.
    /// </summary>
    public void resetHp()
    {
        hp = maxHp;
        dead = false;
    }

    /// <summary>
    /// Resets active and card skill cooldowns to their maximum and drops all buffs.
    /// </summary>
    public void resetSkill()
    {
        resetActSkillCd();
        unitBuff.removeAllBuff();
    }

    /// <summary>
    /// Dead units skip the per-round buff update.
    /// </summary>
    public void roundFlush(bool isMyRound)
    {
        if (dead)
        {
            return;
        }
        unitBuff.roundFlushBuff(isMyRound);
    }
    #region attribute calc
    /// <summary>
    /// Alive means not dead, not absent and hp above 0. Invincibility is not considered here,
    /// unlike checkCharCanBeAttack.
    /// </summary>
    public bool CheckCharAlive()
    {
        if (!Dead && !Leave && Hp > 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// attackVal should be negative
    /// </summary>
    /// <param name="attackVal"></param>
    /// <param name="skillAttackType"></param>
    /// <param name="withBounce"></param>
    /// <returns></returns>
    public List<SkillTargetInfo> calHpLoss(float attackVal, int skillAttackType, DefenceIngnore defenceIngnore, bool withBounce, bool isCritical, out HPLossInfo hpLossInfo, out LogInfo logInfo)
    {
        // Damage is applied in this order: sign normalisation, invincibility, shield absorption,
        // flat defence, percentage resist, a cap at current Hp, then reduceHP. The bounce share
        // returned to the attacker is bounce percent times (shield absorbed + hp lost). For
        // example, bounce 20 with 30 absorbed and 50 lost gives 6 + 10 = 16.
        if (attackVal < 0)
        {
            attackVal = -attackVal;
        }
        logInfo = new LogInfo();

        List<SkillTargetInfo> skillTargetInfos = new List<SkillTargetInfo>();
        // While invincible is set the unit takes no damage at all: nothing is logged, no
        // shield is spent and hpLossInfo reports zero for both sides.
        if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.invincible))
        {
            hpLossInfo = new HPLossInfo(0, 0);
            return skillTargetInfos;
        }

        int lossSelf = 0;
        int lossValue = 0;

        int attribute;

        // Bounce is the base value plus the best temporary buff, clamped by checkLimit, and only
        // when withBounce is set.
        int lossBaseBounce = 0;
        if (withBounce)
        {
            lossBaseBounce = GetUnitBuff().GetValBuff(BUFF_MEMBERS.bounceVal) +
                                UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.bounceVal]);
            lossBaseBounce = AttributeDef.checkLimit(BUFF_MEMBERS.bounceVal, lossBaseBounce);
        }

        // Value buff 15 acts as a shield and soaks damage before defence and resist
        // apply. With shield 30 and a physical hit of 50, the shield drops to 0 and 20 goes on to
        // the next steps.
        int shield = GetUnitBuff().GetValBuff(BUFF_MEMBERS.shield);
        int shieldLost = 0;
        if (shield > 0)
        {
            switch (skillAttackType)
            {
                case SkillModel.ATTACK_TYPE_PHYSICAL:
                    // With noPhyhurt set, physical damage is cancelled entirely, so
                    // the shield is not spent.
                    if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.noPhyhurt))
                    {
                        attackVal = shieldLost = 0;
                    }
                    else if (attackVal >= shield)
                    {
                        attackVal -= shield;
                        GetUnitBuff().SetValBuff(BUFF_MEMBERS.shield, 0);
                        shieldLost = shield;
                    }
                    else
                    {
                        GetUnitBuff().AddValBuff(BUFF_MEMBERS.shield, -(int)attackVal);
                        shieldLost = (int)attackVal;
                        attackVal = 0;
                    }
                    break;
                case SkillModel.ATTACK_TYPE_MAGIC:
                    if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.noSpellHurt))
                    {
                        attackVal = shieldLost = 0;
                    }
                    else if (attackVal >= shield)
                    {
                        attackVal -= shield;
                        GetUnitBuff().SetValBuff(BUFF_MEMBERS.shield, 0);
                        shieldLost = shield;
                    }
                    else
                    {
                        GetUnitBuff().AddValBuff(BUFF_MEMBERS.shield, -(int)attackVal);
                        shieldLost = (int)attackVal;
                        attackVal = 0;
                    }
                    break;
                case SkillModel.ATTACK_TYPE_MIX:
                    {
                        int attackPhy = 0;
                        int attackSpell = 0;
                        // The mixed attack is split evenly with truncation, so 51 becomes 25 + 25.
                        // The physical half meets the shield first.
                        attackPhy = attackSpell = (int)(attackVal / 2);
                        if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.noPhyhurt))
                        {
                            attackPhy = 0;
                        }
                        else if (attackPhy >= shield)
                        {
                            attackPhy -= shield;
                            GetUnitBuff().SetValBuff(BUFF_MEMBERS.shield, 0);
                            shieldLost += shield;
                            shield = 0;
                        }
                        else
                        {
                            GetUnitBuff().AddValBuff(BUFF_MEMBERS.shield, -attackPhy);
                            shieldLost += attackPhy;
                            // The shield is reduced by the physical half before the spell half
                            // below is checked.
                            shield -= attackPhy;
                            attackPhy = 0;
                        }

                        if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.noSpellHurt))
                        {
                            attackSpell = 0;
                        }
                        else if (attackSpell >= shield)
                        {
                            attackSpell -= shield;
                            GetUnitBuff().SetValBuff(BUFF_MEMBERS.shield, 0);
                            shieldLost += shield;
                            shield = 0;
                        }
                        else
                        {
                            GetUnitBuff().AddValBuff(BUFF_MEMBERS.shield, -attackSpell);
                            shieldLost += attackSpell;
                            attackSpell = 0;
                            shield -= attackSpell;
                        }

                        attackVal = attackPhy + attackSpell;
                    }
                    break;
            }
            skillTargetInfos.Add(new SkillTargetInfo(IsPlayer, Position, SKILL_RESULT_TYPE.LOST_SHIELD, -shieldLost));
            logInfo.shieldLost = shieldLost;
        }

        // Bounce from shield absorption is computed before defence runs. The hp share is added
        // once lossValue is known.
        lossSelf = (int)(shieldLost * lossBaseBounce / 100.0f);

        // Defence is a flat subtraction. For example, 100 damage against defence 20 leaves 80, and
        // a result of 0 or less skips the resist step.
        if (attackVal > 0)
        {
            attribute = GetUnitBuff().GetValBuff(BUFF_MEMBERS.defence) +
                               UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.defence]);
            attackVal -= attribute;
        }

        // Resist is a percentage after defenceIngnore is subtracted and checkLimit clamps it. For
        // example, 80 damage with phyResist 25 gives 60. Unknown attack types keep the
        // post-defence value.
        if (attackVal > 0)
        {
            switch (skillAttackType)
            {
                case SkillModel.ATTACK_TYPE_PHYSICAL:
                    if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.noPhyhurt))
                    {
                        attackVal = 0;
                    }
                    else
                    {
                        attribute = GetUnitBuff().GetValBuff(BUFF_MEMBERS.phyResist) +
                                       UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.phyResist]) - defenceIngnore.phyResist;
                        attribute = AttributeDef.checkLimit(BUFF_MEMBERS.phyResist, attribute);
                        attackVal = (int)((1 - attribute / 100f) * attackVal);
                    }
                    logInfo.damagePhysics = (int)attackVal;
                    break;
                case SkillModel.ATTACK_TYPE_MAGIC:
                    if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.noSpellHurt))
                    {
                        attackVal = 0;
                    }
                    else
                    {
                        attribute = GetUnitBuff().GetValBuff(BUFF_MEMBERS.spellResist) +
                                UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.spellResist]) - defenceIngnore.spellResist;
                        attribute = AttributeDef.checkLimit(BUFF_MEMBERS.spellResist, attribute);
                        attackVal = (int)((1 - attribute / 100f) * attackVal);
                    }
                    logInfo.DamageMagic = (int)attackVal;
                    break;
                case SkillModel.ATTACK_TYPE_MIX:
                    {
                        int attackPhy = 0;
                        int attackSpell = 0;

                        if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.noPhyhurt))
                        {
                            attackPhy = 0;
                        }
                        else
                        {
                            attribute = GetUnitBuff().GetValBuff(BUFF_MEMBERS.phyResist) +
                                     UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.phyResist]) - defenceIngnore.phyResist;
                            attribute = AttributeDef.checkLimit(BUFF_MEMBERS.phyResist, attribute);
                            // Each half of the post-defence value is scaled by its own resist. For
                            // example, 80 with 25 physical and 50 spell resist gives 30 + 20.
                            attackPhy = (int)((1 - attribute / 100f) * attackVal / 2);
                        }
                        logInfo.damagePhysics = attackPhy;
                        if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.noSpellHurt))
                        {
                            attackSpell = 0;
                        }
                        else
                        {
                            attribute = GetUnitBuff().GetValBuff(BUFF_MEMBERS.spellResist) +
                                    UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.spellResist]) - defenceIngnore.spellResist;
                            attribute = AttributeDef.checkLimit(BUFF_MEMBERS.spellResist, attribute);
                            attackSpell = (int)((1 - attribute / 100f) * attackVal / 2);
                        }
                        logInfo.DamageMagic = attackSpell;

                        attackVal = attackPhy + attackSpell;
                    }
                    break;
                default:
                    break;
            }
        }

        if (attackVal > 0)
        {
            // Damage is capped at current Hp, so bounce is based on hp actually lost.
            lossValue = attackVal > Hp ? Hp : (int)attackVal;
            lossSelf += (int)(lossValue * lossBaseBounce / 100.0f);
        }

        // reduceHP runs even when no damage is left, so hpLossInfo still carries the shield-based
        // bounce.
        skillTargetInfos.AddRange(reduceHP(lossValue, lossSelf, isCritical, out hpLossInfo));
        return skillTargetInfos;
    }

    /// <summary>
    /// print lose hp
    /// </summary>
    /// <param name="hpLost"></param>
    /// <param name="attackerLost"></param>
    /// <returns></returns>
    public List<SkillTargetInfo> reduceHP(int hpLost, int attackerLost, bool isCritical, out HPLossInfo hpLossInfo)
    {
        // Applies a final hp loss and reports it. Lethal loss can be survived at 1 hp by an
        // avoid-die roll. The HP result entry is left out for critical hits.
        if (hpLost < 0)
        {
            hpLost = -hpLost;
        }

        List<SkillTargetInfo> skillTargetInfos = new List<SkillTargetInfo>();
        // Invincibility also blocks direct callers that skip calHpLoss.
        if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.invincible))
        {
            hpLossInfo = new HPLossInfo(0, 0);
            return skillTargetInfos;
        }

        if (hpLost > 0)
        {
            int nowHp = Hp;
            if (hpLost >= nowHp)
            {
                int avoidDieChance = GetUnitBuff().GetValBuff(BUFF_MEMBERS.avoidDie) +
                                            UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.avoidDie]);
                // avoidDieChance is a percent compared with a roll of 0–99. With chance 30, rolls
                // 0–29 leave the unit at 1 hp, and hpLost becomes the hp it had minus one.
                if (avoidDieChance > 0 && avoidDieChance > RandomMaker.SkillRand.Next(100))
                {
                    hpLost = nowHp - 1;
                    Hp = 1;
                }
                else
                {
                    hpLost = nowHp;
                    Hp = 0;
                    skillTargetInfos.AddRange(die());
                }
            }
            else
            {
                Hp -= hpLost;
            }

            // The HP result entry is left out when isCritical is set; hp is still reduced.
            if (!isCritical)
            {
                skillTargetInfos.Add(new SkillTargetInfo(IsPlayer, Position, SKILL_RESULT_TYPE.HP, -hpLost));
            }
            // A unit whose MaxHp is 0 is forced to 0 hp and put through die.
            if (this.MaxHp == 0)
            {
                Hp = 0;
                skillTargetInfos.AddRange(die());
            }
        }
        // attrLoss carries the damage bounced back to the attacker; defLoss carries the hp this
        // unit lost.
        hpLossInfo = new HPLossInfo(attackerLost, hpLost);
        return skillTargetInfos;
    }

    /// <summary>
    /// Runs the full calHpLoss pipeline with no bounce, no resist ignore and no critical flag.
    /// </summary>
    public List<SkillTargetInfo> lossLifeWithoutBounce(int attackPower, int skillAttackType, out HPLossInfo hpLossInfo, out LogInfo logInfo)
    {
        List<SkillTargetInfo> skillTargetInfos = new List<SkillTargetInfo>();
        skillTargetInfos.AddRange(calHpLoss(attackPower, skillAttackType, new DefenceIngnore(), false, false, out hpLossInfo, out logInfo));
        return skillTargetInfos;
    }

    /// <summary>
    /// Skips shield, defence and bounce. Only the clamped spell resist scales the value before
    /// reduceHP, and the attacker takes no bounce.
    /// </summary>
    public List<SkillTargetInfo> LossLifeWithoutDefence(float attackVal, out HPLossInfo hpLossInfo)
    {
        List<SkillTargetInfo> skillTargetInfos = new List<SkillTargetInfo>();
        if (!GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.noSpellHurt))
        {
            int attribute = GetUnitBuff().GetValBuff(BUFF_MEMBERS.spellResist) +
                                       UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.spellResist]);
            attribute = AttributeDef.checkLimit(BUFF_MEMBERS.spellResist, attribute);
            attackVal = (1 - attribute / 100f) * attackVal;
        }

        skillTargetInfos.AddRange(reduceHP((int)attackVal, 0, false, out hpLossInfo));
        return skillTargetInfos;
    }

    /// <summary>
    /// Heals, capped at MaxHp, and reports the real change. For example, Hp 90, MaxHp 100 and
    /// addVal 30 give hpChange 10.
    /// </summary>
    public List<SkillTargetInfo> addHp(int addVal, out int hpChange)
    {
        List<SkillTargetInfo> skillTargetInfos = new List<SkillTargetInfo>();
        if ((Hp + addVal) > MaxHp)
        {
            skillTargetInfos.Add(new SkillTargetInfo(IsPlayer, Position, SKILL_RESULT_TYPE.HP, (MaxHp - Hp)));
            hpChange = (MaxHp - Hp);
            Hp = MaxHp;
        }
        else
        {
            skillTargetInfos.Add(new SkillTargetInfo(IsPlayer, Position, SKILL_RESULT_TYPE.HP, addVal));
            hpChange = addVal;
            Hp += addVal;
        }
        return skillTargetInfos;
    }
    #endregion
    
    #region cast skil
    /// <summary>
    /// Passive skills are always allowed. Other skills are blocked for dead, absent, blind,
    /// confused or spore-marked units, or while cancelSkill is set. Default skills are also blocked
    /// by cancelDefSkill.
    /// </summary>
    public bool checkCanCastSkill(int skillType)
    {
        if ((int)SKILL_TYPE.PASSIVE == skillType) return true;

        //防卡牌不能施放任何类型技能
        if (dead || Leave || unitBuff.CheckBoolBuffMem(BOOL_BUFF_MEM.blind) ||
            Confused || unitBuff.CheckBoolBuffMem((int)AdditionalTypeEnum.IS_SPORE))
        {
            return false;
        }

        //判断没有控制卡牌的技能
        if (unitBuff.cancelSkill)
        {
            return false;
        }

        //攻击卡牌可以施放攻击技和主动技能
        if ((int)SKILL_TYPE.DEFAULT == skillType && unitBuff.cancelDefSkill)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Merges permanent and temporary default-skill repeat entries by key, where each value is a
    /// percent chance. Then it rolls once per key and adds the key for each success. For example,
    /// {1:40, 2:10} with rolls 25 and 50 gives 1 extra repeat.
    /// </summary>
    private int computeDefSklRepeatTime()
    {
        int result = 0;
        Dictionary<int, int> repeatTimesForDiffType = new Dictionary<int, int>();
        foreach (KeyValuePair<int, int> repMap in unitBuff.DefSklRepeat)
        {
            if(repeatTimesForDiffType.ContainsKey(repMap.Key))
            {
                repeatTimesForDiffType[repMap.Key] += repMap.Value;
            }
            else
            {
                repeatTimesForDiffType.Add(repMap.Key, repMap.Value);
            }
        }

        foreach (KeyValuePair<int, List<int>> bufMap in unitBuff.TempBuffProp.DefSklRepeat)
        {
            if (repeatTimesForDiffType.ContainsKey(bufMap.Key))
            {
                repeatTimesForDiffType[bufMap.Key] += UnitBuff.getMaxPropAddByBuff(bufMap.Value);
            }
            else
            {
                repeatTimesForDiffType.Add(bufMap.Key, UnitBuff.getMaxPropAddByBuff(bufMap.Value));
            }
        }

        foreach (KeyValuePair<int, int> map in repeatTimesForDiffType)
        {
            if (map.Value > RandomMaker.SkillRand.Next(100))
            {
                result += map.Key;
            }
        }
        return result;
    }

    //选择攻击技能的时候，技能是否能发动要在前一步判断
    public void castDefaultSkill(UnitModel[,] selfBoard, UnitModel[,] enemyBoard, int handCardType, float damageEnhance)
    {
        // Casts every default skill whose default type matches the played hand card type. The
        // extra repeats from computeDefSklRepeatTime apply only when that type also equals this
        // unit's cardType. For example, repeat 1 plus 2 extra gives 3 casts.
        if (!checkCanCastSkill((int)SKILL_TYPE.DEFAULT))
        {
            return;
        }

        int repeatTimes = computeDefSklRepeatTime();
        foreach (KeyValuePair<int, SkillModel> skillModel in skills[(int)SKILL_TYPE.DEFAULT])
        {
            if (skillModel.Value.getDefSkillType() == handCardType)
            {
                // attack + matched card skill
                if (skillModel.Value.getDefSkillType() == cardType)
                {
                    for (int i = 0; i < skillModel.Value.GetSkillData().repeat + repeatTimes; ++i)
                        skillModel.Value.castSkill(selfBoard, enemyBoard, damageEnhance);
                }
                else
                {
                    for (int i = 0; i < skillModel.Value.GetSkillData().repeat; ++i)
                        skillModel.Value.castSkill(selfBoard, enemyBoard, damageEnhance);
                }
            }
        }
    }

    //选择技能的时候，技能是否能发动要在前一步判断
    /// <param name="selfBoard"></param>
    /// <param name="enemyBoard"></param>
    /// <param name="damageEnhance"></param>
    /// <returns>return -1 if can't cast skill
    /// return 0 if cast active skill sucessfully
    /// return 1 if cast morale skill sucessfully</returns>
    public int castActiveSkill(UnitModel[,] selfBoard, UnitModel[,] enemyBoard, float damageEnhance)
    {
        // For a CARD-type active skill, it only resets the cooldown and raises MaxMorale, then
        // returns 1 without casting. Otherwise it casts repeat times and applies the cooldown and
        // morale step, which defaults to 50 when the type row is missing or its morale_step is not
        // positive.
        if (!checkCanCastSkill((int)SKILL_TYPE.ACTIVE))
        {
            return -1;
        }

        if (mActiveSkill != null)
        {
            if (mActiveSkill.checkCanCast())
            {
                if (mActiveSkill.GetSkillData().cancel_def_skill > 0)
                {
                    unitBuff.cancelDefSkill = true;
                }

                if (mActiveSkill.SkillType == (int)SKILL_TYPE.CARD)
                {
                    mActiveSkill.ResetCD();
                    int addMoral = 50;
                    if (null != mExAttrData)
                    {
                        addMoral = mExAttrData.morale_step > 0 ? mExAttrData.morale_step : 50;
                    }

                    mActiveSkill.MaxMorale += addMoral;
                    return 1;
                }

                int skillExceuteRtn = 0; ;
                // mActiveSkill is checked again on every iteration of the repeat loop.
                for (int i = 0; mActiveSkill != null && i < mActiveSkill.GetSkillData().repeat; ++i)
                {
                    skillExceuteRtn = mActiveSkill.castSkill(selfBoard, enemyBoard, damageEnhance);
                }
                // When the last cast returns -2, cancelDefSkill is cleared and 0 is returned
                // before the cooldown reset and the MaxMorale increase.
                if (skillExceuteRtn == -2)
                {
                    unitBuff.cancelDefSkill = false;
                    return 0;
                }
                mActiveSkill.ResetCD();
            
                int addMorale = 50;
                if (null != mExAttrData)
                {
                    addMorale = mExAttrData.morale_step > 0 ? mExAttrData.morale_step : 50;
                }

                mActiveSkill.MaxMorale += addMorale;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// Casts a named skill by type and id. Only type indices 1 and 2 pass the range check, because
    /// skills always holds four entries. A skill that cannot be cast is logged as CANT_CAST_SKILL.
    /// </summary>
    public bool castSkill(UnitModel[,] selfBoard, UnitModel[,] enemyBoard, int skillId, int skillType)
    {
        if (!checkCanCastSkill(skillType))
        {
            return false;
        }

        if (skillType > 0 && skillType < skills.Length - 1)
        {
            if (skills[skillType].ContainsKey(skillId))
            {
                SkillModel _skillModel = skills[skillType][skillId];
                if (!_skillModel.checkCanCast())//can't cast this skill
                {
                    CombatLogManager.Instance().CreateSkillLog(skillId, IsPlayer, Position, new SkillTargetInfo(IsPlayer, Position,
                        SKILL_RESULT_TYPE.CANT_CAST_SKILL, 1));
                    return false;
                }

                _skillModel.castSkill(selfBoard, enemyBoard, 0.0f);
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }
    #endregion

    #region round handle
    /// <summary>
    /// Each active and card skill receives the same per-round morale: the base moraleEachRound plus
    /// the best temporary buff. Every addition is logged.
    /// </summary>
    public void roundAddMorale(bool isMyRound)
    {
        //死亡士气不加，添加过士气的技能不要添加
        if (!isMyRound || this.Dead)
        {
            return;
        }
        //触法技能
        int addMorale;
        foreach (KeyValuePair<int, SkillModel> skillMap in skills[(int)SKILL_TYPE.ACTIVE])
        {
            addMorale = GetUnitBuff().GetValBuff(BUFF_MEMBERS.moraleEachRound) +
                UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.moraleEachRound]);
            skillMap.Value.addMorale(addMorale, 1);
            NewLog.NewLogManager.Instance.addMoraleLog(NewLog.NewLogManager.Pos2Idx(this.position, this.isPlayer), this.BaseCardId, addMorale);
        }

        //卡牌士气技能
        foreach (KeyValuePair<int, SkillModel> skillMap in skills[(int)SKILL_TYPE.CARD])
        {
            addMorale = GetUnitBuff().GetValBuff(BUFF_MEMBERS.moraleEachRound) +
                UnitBuff.getMaxPropAddByBuff(GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.moraleEachRound]);
            skillMap.Value.addMorale(addMorale, 1);
            NewLog.NewLogManager.Instance.addMoraleLog(NewLog.NewLogManager.Pos2Idx(this.position, this.isPlayer), this.BaseCardId, addMorale);
        }
    }

    /// <summary>
    /// Fires round-start passives in a fixed order: the CARD_99 trigger, then the trigger for this
    /// unit's cardType 0–3, then ROUND_BEGIN. Nothing fires on the opponent's round or while the
    /// leave flag is set.
    /// </summary>
    public void roundFlushPasSkill(bool isMyRound)
    {
        if (!isMyRound)
        {
            return;
        }

        if (GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.leave))
        {
            return;
        }

        castPassSkill("CARD_99");
        switch (cardType)
        {
            case 0:
                castPassSkill("CARD_0");
                break;
            case 1:
                castPassSkill("CARD_1");
                break;
            case 2:
                castPassSkill("CARD_2");
                break;
            case 3:
                castPassSkill("CARD_3");
                break;
        }

        castPassSkill("ROUND_BEGIN");        
    }

    /// <summary>
    /// Puts each active and card skill back at its full cooldown.
    /// </summary>
    public void resetActSkillCd()
    {
        foreach (KeyValuePair<int, SkillModel> skill in skills[(int)SKILL_TYPE.ACTIVE])
        {
            skill.Value.CdTime = skill.Value.MaxCd;
        }
        foreach (KeyValuePair<int, SkillModel> skill in skills[(int)SKILL_TYPE.CARD])
        {
            skill.Value.CdTime = skill.Value.MaxCd;
        }
    }
    #endregion

    #region check status
    /// <summary>
    /// Attackable means alive, present, not invincible and with hp above 0.
    /// </summary>
    public bool checkCharCanBeAttack()
    {
        if (!Dead && !Leave && !unitBuff.CheckBoolBuffMem(BOOL_BUFF_MEM.invincible) && Hp > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Revivable means hp is 0 or the unit is dead, and it is not absent.
    /// </summary>
    public bool CheckCanRevive()
    {
        if (Hp == 0 || Dead)
        {
            if (!Leave)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Queues passive skills whose conditions include the trigger's id, for castPassSkills to run
    /// later. Nothing is queued when the trigger is unknown, the unit is dead, it has no passives,
    /// or the attacking skill was itself passive, so passives do not chain off passives.
    /// </summary>
    public bool shouldUsePasSkill(string triggerName, int skillType)
    {//判断不要杂乱写在castPas中
        DB_PasSkillTrigger trigerData;
        if (!DBManager.Instance().FindPasSkilTrigData(triggerName, out trigerData))
        {
            return false;
        }
        int trigerDataId = trigerData.id;
        if (dead || skills[(int)SKILL_TYPE.PASSIVE].Count == 0 || skillType == (int)SKILL_TYPE.PASSIVE)
        {
            return false;
        }

        foreach (KeyValuePair<int, SkillModel> skillEntry in skills[(int)SKILL_TYPE.PASSIVE])
        {
            if (skillEntry.Value.PasSkillCondition.Contains(trigerDataId))
            {
                shouldUsePasSkills.Add(skillEntry.Value);
            }
        }

        // Returns true once the checks pass, even if no skill matched. A skill matching several
        // calls is queued once per call.
        return true;
    }

    /// <summary>
    /// Drains the queue from the end. Each skill rolls its success rate. A success casts it repeat
    /// times on the boards from BattleController, with own side first according to isPlayer. A
    /// failure writes a cast log with the roll values.
    /// </summary>
    public void castPassSkills()
    {
        if (!checkCanCastSkill((int)SKILL_TYPE.PASSIVE) || shouldUsePasSkills.Count == 0)
        {
            return;
        }

        while (shouldUsePasSkills.Count > 0)
        {
            SkillModel skillModel = shouldUsePasSkills[shouldUsePasSkills.Count - 1];
            shouldUsePasSkills.RemoveAt(shouldUsePasSkills.Count - 1);
             int succ, succRnd;
             if (skillModel.checkSucRate(out succ, out succRnd))
             {
                 for (int i = 0; i < skillModel.GetSkillData().repeat; ++i)
                 {
                     if (isPlayer)
                     {
                         skillModel.castSkill(BattleController.Instance.PlayerUnits,
                         BattleController.Instance.EnemyUnits, 0);
                     }
                     else
                     {
                         skillModel.castSkill(BattleController.Instance.EnemyUnits,
                        BattleController.Instance.PlayerUnits, 0);
                     }
                 }
             }
            else
            {
                 NewLog.NewLogManager.Instance.CreateNewLog(NewLog.LogActionType.CastSkill, 
                     NewLog.NewLogManager.Pos2Idx(Position, IsPlayer), BaseCardId, IsPlayer, skillModel.SkillId, NewLog.SpecialBuffType.None);
                 NewLog.NewLogManager.Instance.CurSkillLog.Succ = succ;
                 NewLog.NewLogManager.Instance.CurSkillLog.SuccRnd = succRnd;
                 NewLog.NewLogManager.Instance.EndCurLog();
            }
        }
    }

    /// <summary>
    /// Immediate counterpart of castPassSkills: every passive that matches the trigger rolls and
    /// casts right away, with nothing queued.
    /// </summary>
    public void castPassSkill(string triggerName)
    {
        DB_PasSkillTrigger trigerData;
        if (!DBManager.Instance().FindPasSkilTrigData(triggerName, out trigerData))
        {
            return;
        }
        int trigerDataId = trigerData.id;
        if (dead || skills[(int)SKILL_TYPE.PASSIVE].Count != 0)
        {
            foreach (KeyValuePair<int, SkillModel> skillEntry in skills[(int)SKILL_TYPE.PASSIVE])
            {
                if (skillEntry.Value.PasSkillCondition.Contains(trigerDataId))
                {
                    int succ, succRnd;
                    if (skillEntry.Value.checkSucRate(out succ, out succRnd))
                    {
                        for (int i = 0; i < skillEntry.Value.GetSkillData().repeat; ++i)
                        {
                            if (isPlayer)
                            {
                                skillEntry.Value.castSkill(BattleController.Instance.PlayerUnits,
                                BattleController.Instance.EnemyUnits, 0);
                            }
                            else
                            {
                                skillEntry.Value.castSkill(BattleController.Instance.EnemyUnits,
                               BattleController.Instance.PlayerUnits, 0);
                            }
                        }
                    }
                    else
                    {
                        NewLog.NewLogManager.Instance.CreateNewLog(NewLog.LogActionType.CastSkill, NewLog.NewLogManager.Pos2Idx(Position, IsPlayer),
                            BaseCardId, IsPlayer, skillEntry.Value.SkillId, NewLog.SpecialBuffType.None);
                        NewLog.NewLogManager.Instance.CurSkillLog.Succ = succ;
                        NewLog.NewLogManager.Instance.CurSkillLog.SuccRnd = succRnd;
                        NewLog.NewLogManager.Instance.EndCurLog();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queues reaction passives for a living unit hit by an active or default skill, plus a trigger
    /// for the attacker's card type 0–3. The skills cast later, when castPassSkills runs.
    /// </summary>
    public void CheckBeAttackPasSkill(int attackerCardType, int attackSkillType)
    {
        if (!Dead)//!IsDead current combat log should end only if target be killed
        {
            //被主动技攻击
            if ((int)SKILL_TYPE.ACTIVE == attackSkillType)
            {
                shouldUsePasSkill("ATTACK_BY_ACTIVE_SKILL", attackSkillType);
            }
            else if ((int)SKILL_TYPE.DEFAULT == attackSkillType)
            {
                shouldUsePasSkill("ATTACK_BY_DEF_SKILL", attackSkillType);
            }

            // Attacks made by passive skills do not queue attacker-type triggers, matching the
            // passive check in shouldUsePasSkill.
            if ((int)SKILL_TYPE.PASSIVE != attackSkillType)
            {
                switch (attackerCardType)
                {
                    case 0:
                        shouldUsePasSkill("ATTACK_BY_0_CHAR", attackSkillType);
                        break;
                    case 1:
                        shouldUsePasSkill("ATTACK_BY_1_CHAR", attackSkillType);
                        break;
                    case 2:
                        shouldUsePasSkill("ATTACK_BY_2_CHAR", attackSkillType);
                        break;
                    case 3:
                        shouldUsePasSkill("ATTACK_BY_3_CHAR", attackSkillType);
                        break;
                }
            }
        }
    }

    #region locals

    /// <summary>
    /// Stored value behind EnchantLevel, always at most MAX_ENCHANT_LEV when set through the
    /// property.
    /// </summary>
    int mEnchantLevel;
    int cardType;
    int subType;
    int unitId;
    int baseCardId;

    /// <summary>
    /// Current power and hp. hp never exceeds maxHp through addHp, and reduceHP never takes it
    /// below 0.
    /// </summary>
    int power;
    int hp;

    int maxHp;
    public int BaseHP;//<--ui
    public int BasePower;
    public int OriginHp;//base on boss and special combat location and unit LeftHp<--battle
    public int OriginPower;

    public int status;

    /// <summary>
    /// Set by die and trgDeathPasSkillAndRevive only when hp is 0; cleared by revive and resetHp.
    /// </summary>
    bool dead;
    public int HpCorrect;
    public int PowerCorrect; 
    public bool Leave;//if this guy is absent
    public bool Confused;
    public bool Controled;//this status use for deal spell interupt sys
    public bool Summoned;//此人是召唤的
    public bool transformed;
    public UnitModel deadBody;

    #endregion

    public bool InUsed { get; set; }
    public bool IsPlayer { get { return isPlayer; } set { isPlayer = value; } }
    public int CardType { get { return cardType; } }
    public int SubType { get { return subType; } }
    /// <summary>
    /// Joins the card id and the unit id with an underscore, so 1001 and 7 give "1001_7".
    /// Duplicate-skill logs use it.
    /// </summary>
    public string BaseCard_Unit_Id { get { return string.Format("{0}_{1}", baseCardId, unitId); } }
    public int BaseCardId { get { return baseCardId; } set { baseCardId = value; } }
    public int UnitId { get { return unitId; } }
    public int Power { get { return power; } set { power = value; } }
    public int Hp { get { return hp; } set { hp = value; } }
    public int MaxHp { get { return maxHp; } set { maxHp = value; } }
    /// <summary>
    /// Current hp as a fraction of maxHp, with no guard for maxHp 0.
    /// </summary>
    public float HpRatio { get { return (float)hp / maxHp; } }
    public bool Dead { get { return dead; } set { dead = value; } }
    public Position Position { get { return position; } set { position = value; } }

    public DB_BaseUnit getUnitData()
    {
        return udata;
    }

    public void getBaseInfo(out int hp, out int power)
    {
        hp = BaseHP;
        power = BasePower;
    }

    public void getWithEquipInfo(out int hp, out int power)
    {
        hp = OriginHp;
        power = OriginPower;
    }

    public void getPromoteEffect(out int hpAdd, out int powerAdd)
    {
        hpAdd = powerAdd = 0;
    }

    /// <summary>
    /// Reports how far BaseHP and BasePower sit above the plain level formula, after subtracting
    /// the promote effect, which getPromoteEffect sets to 0. For example, BaseHP 200 against a
    /// formula value of 168 gives 32.
    /// </summary>
    public void getEnChantEffect(out int hpAdd, out int powerAdd)
    {
        int xHp = 0;
        int xPow = 0;
        if (null != mExAttrData)
        {
            xHp = mExAttrData.hp;
            xPow = mExAttrData.power;
        }

        int promoteHpAdd, promotePowAdd;
        getPromoteEffect(out promoteHpAdd, out promotePowAdd);
        hpAdd = BaseHP - (int)((udata.base_HP + (Level - 1) * udata.grow_HP) * (1 + xHp / 100.0f))
            - promoteHpAdd;
        powerAdd = BasePower - (int)((udata.base_power + (Level - 1) * udata.grow_power) * (1 + xPow / 100.0f))
            - promotePowAdd;
    }

    public string Name { get; private set; }

    #region ui use
    /// <summary>
    /// Builds a display view of the live unit. pasSkill is the unit's own passive dictionary, so
    /// changes to it show through the view.
    /// </summary>
    public UnitView getUnitView()
    {
        UnitView view = new UnitView();
        view.hp = BaseHP;
        view.power = BasePower;
        view.level = Level;
        view.starLevel = StarLevel;
        view.exp = CurExp;
        view.maxExp = MaxExp;
        view.magicLevel = EnchantLevel;
        view.actSkill = ActiveSkill;
        view.defSkill = DefaultSkill;
        view.pasSkill = skills[(int)SKILL_TYPE.PASSIVE];
        return view;
    }
    #endregion

    /// <summary>
    /// Promotion is allowed while PromotionLev is below 5.
    /// </summary>
    public bool CanPromote
    {
        get
        {
            if (PromotionLev >= 5)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Resist points an attacker ignores. calHpLoss subtracts them from the target's resist before
    /// checkLimit clamps it.
    /// </summary>
    public struct DefenceIngnore
    {
        public int phyResist;
        public int spellResist;

        public DefenceIngnore(int phyResist, int spellResist)
        {
            this.phyResist = phyResist;
            this.spellResist = spellResist;
        }
    }

    //直接扣血
    public class HPLossInfo
    {
        /// <summary>
        /// attrLoss is the bounce damage sent back to the attacker; defLoss is the hp this unit
        /// lost. Both are 0 under invincibility.
        /// </summary>
        public int attrLoss;
        public int defLoss;
        public HPLossInfo(int attrLoss, int defLoss)
        {
            this.attrLoss = attrLoss;
            this.defLoss = defLoss;
        }
    }

    /// <summary>
    /// Filled by calHpLoss: shield absorbed, then the physical and magic damage after resist.
    /// </summary>
    public class LogInfo
    {
        public int shieldLost;
        public int damagePhysics;
        public int DamageMagic;
    }
}
