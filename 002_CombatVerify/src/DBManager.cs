/*
 * Loads static game tables from one BinaryFormatter blob into in-memory lookups and answers
 * queries about sections, chapters, cards, skills, shops and rewards. Initialize is the entry
 * point: it deserializes the blob, fills the keyed dictionaries and lists, then calls
 * InitHelperDataStructure to group sections by chapter. Runtime data arrives later through
 * InitSectionLimitInfo (entry counts and stars), UpdateActivityInfo (activity sections merged into
 * the same limit map), and the mall update methods. InitSectionLimitInfo clears the limit map, so
 * it must run before UpdateActivityInfo or the activity merge is lost. All access goes through the
 * lazily created singleton returned by Instance.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Singleton store; the private constructor means the only instance is the one Instance creates,
/// and every method here reads or fills that one object's tables.
/// </summary>
public class DBManager
{
    private static DBManager instance;
    public static readonly byte[] CRYPT_KEYS = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    /// <summary>
    /// 有序存放章节数据
    /// </summary>
    List<DB_SectionInfo[]> mSectionEachChapter;

	/// <summary>
	/// Caches for the revivePayFunction and extendPayFunction properties; each stays null until its
	/// property is first read.
	/// </summary>
	mc_pay_function mRevivePayFunction, mExtendPayFunction;

    #region 推荐卡与副本章节段数关系
    /// <summary>
    /// 推荐卡出现在副本章节段
    /// </summary>
    public static Dictionary<StepOpenItem, int> StepOpenData = new Dictionary<StepOpenItem, int>
    {
        {StepOpenItem.ConfCard,101},{StepOpenItem.ConfEquip,102},{StepOpenItem.DrawCard,101},
        {StepOpenItem.Upgrade,103 },{StepOpenItem.AddFriend,201},{StepOpenItem.Spread,204 },
        {StepOpenItem.Activity,207},{StepOpenItem.Arena,301    },{StepOpenItem.MagicBox,307},
        {StepOpenItem.Compose,411 }
    };
    /// <summary>
    /// Keys for StepOpenData; the enum and the dictionary must be kept in step by hand, since a
    /// member with no entry throws KeyNotFoundException on indexing.
    /// </summary>
    public enum StepOpenItem
    {
        ConfCard,           ConfEquip,      DrawCard,   Upgrade 
            , AddFriend,    Spread,         Activity,   Arena   
                            , MagicBox,     Compose

    }
    #endregion


    /// <summary>
    /// Set to true only at the very end of Initialize, so a failed deserialize leaves it false and
    /// a later Initialize call tries again.
    /// </summary>
    public bool HasInitialized { get; set; }
    #region 数据库
    /// <summary>
    /// A SortedDictionary enumerates in ascending key order; GetChapterList returns chapters in id
    /// order because of this.
    /// </summary>
    SortedDictionary<int,DB_ChapterInfo> mChapter = new SortedDictionary<int,DB_ChapterInfo>();
    /// <summary>
    /// Sorted by section_id, which InitHelperDataStructure depends on to see all sections of one
    /// chapter as a consecutive run.
    /// </summary>
    SortedDictionary<int, DB_SectionInfo> mSection = new SortedDictionary<int, DB_SectionInfo>();
    /// <summary>
    /// Not filled by Initialize; built by InitSectionLimitInfo from server data and then patched by
    /// UpdateActivityInfo.
    /// </summary>
    Dictionary<int, SectionLimitInfo> mSectionLimitInfo = new Dictionary<int, SectionLimitInfo>();
    Dictionary<int, DB_BaseUnit> mBaseUnit = new Dictionary<int, DB_BaseUnit>();
    Dictionary<int, DB_BaseEquip> mBaseEquip = new Dictionary<int, DB_BaseEquip>();
    Dictionary<int, DB_BaseMaterial> mBaseMaterial = new Dictionary<int, DB_BaseMaterial>();
    Dictionary<int, DB_BaseTreasure> mBaseTreasure = new Dictionary<int, DB_BaseTreasure>();
    Dictionary<int, DB_FragDropSecId> mFragDropSecId = new Dictionary<int, DB_FragDropSecId>();
    /// <summary>
    /// One list per char_id, since a character can own several skill rows; rows keep their table
    /// order.
    /// </summary>
    Dictionary<int, List<DB_UnitSkillInfo>> mUnitSkill = new Dictionary<int, List<DB_UnitSkillInfo>>();
    Dictionary<int, DB_Skill> mSkill = new Dictionary<int, DB_Skill>();
    Dictionary<int, DB_CardSkill> mCardSkill = new Dictionary<int, DB_CardSkill>();
    Dictionary<int, DB_Buff> mBuff = new Dictionary<int, DB_Buff>();
    Dictionary<int, DB_EquipSubAttribute> mEquipSubProp = new Dictionary<int, DB_EquipSubAttribute>();
    /// <summary>
    /// Keyed by trigger name rather than id; a repeated name in the table makes Initialize throw.
    /// </summary>
    Dictionary<string, DB_PasSkillTrigger> mPasSkilTrig = new Dictionary<string, DB_PasSkillTrigger>();
    List<DB_BaseUnitTypeAttribute> mUnitExtraAttr = new List<DB_BaseUnitTypeAttribute>();
    List<mc_invite_reward> mInviteReward = new List<mc_invite_reward>();
    //0:odd 1:even
    List<mc_continual_login_award>[] mLoginReward = new List<mc_continual_login_award>[]{
        new List<mc_continual_login_award>(),new List<mc_continual_login_award>()
    };
    /// <summary>
    /// Plain lists searched linearly by GetSNSInfoById and GetSNSMsgById; each returns the first
    /// row with a matching id.
    /// </summary>
    List<mc_sns_list> mSNSList = new List<mc_sns_list>();
    List<mc_sns_message> mSNSMessage = new List<mc_sns_message>();
    List<mc_pay_draw_cards> mMallDrawCards = new List<mc_pay_draw_cards>();
    List<Mall_CardPackage> mMallCardPackage = new List<Mall_CardPackage>();
    /// <summary>
    /// Searched by FindPayFuncById, FindPayFuncByType and the two lazy pay-function properties.
    /// </summary>
    List<mc_pay_function> mMallPayFunction = new List<mc_pay_function>();
    Dictionary<int, Mall_PropItemInfo> mMallPropItem = new Dictionary<int, Mall_PropItemInfo>();
    List<mc_level_break_by_promotion> mCardMaxLevel = new List<mc_level_break_by_promotion>();
    /// <summary>
    /// Scanned in table order by GetPvpMallOpenLev, so the table's row order decides which pvp
    /// level a shop position maps to.
    /// </summary>
    List<mc_pvp_mall> mPvpMall = new List<mc_pvp_mall>();
    List<mc_pvp_level_defined_data> mPvpLevDefData = new List<mc_pvp_level_defined_data>();
    /// <summary>
    /// Grouped by chapter_id; within a chapter, GetCardCultivateExp returns the first row whose
    /// star level matches.
    /// </summary>
    Dictionary<int, List<mc_card_cultivate_exp>> mCardCultivateExp = new Dictionary<int, List<mc_card_cultivate_exp>>();
    List<mc_card_cultivate_time> mCardCultivateTime = new List<mc_card_cultivate_time>();
    Dictionary<int, mc_user_level_defined_data> mUsrLevDefData = new Dictionary<int, mc_user_level_defined_data>();

    /// <summary>
    /// Filled in formula order during Initialize, one entry per formula, so ids repeat if several
    /// formulas share a core material.
    /// </summary>
    List<int> mComposeCoreMatIds = new List<int>();
    public List<int> ComposeCoreMatIds { get { return mComposeCoreMatIds; } }
    List<int> mComposeTargetIds = new List<int>();
    public List<int> ComposeTargetIds { get { return mComposeTargetIds; } }
    Dictionary<int, ComposeInfo> mComposeFormula = new Dictionary<int, ComposeInfo>();
    /// <summary>
    /// One parsed compose formula; elementId and number are parallel lists, and index i of each
    /// describes the same ingredient.
    /// </summary>
    public class ComposeInfo
    {
        public int id, goalId, coreMatId;
        public int unlock, price;
        public string desc;
        public List<int> elementId = new List<int>();
        public List<int> number = new List<int>();
    }
    #endregion

    //----------------------------------------------
    // 从后台拉取数据得到的活动数据
    // 副本类活动的数据
    List<ActivitySectionData> mActivitySectionList = new List<ActivitySectionData>();
    /// <summary>
    /// Public and rebuilt on each UpdateActivityInfo call, so references held across that call see
    /// the cleared and refilled list.
    /// </summary>
    public List<ActivityChapterData> mActivityChapterList = new List<ActivityChapterData>();
    //----------------------------------------------

//构造函数
    DBManager() { }


    /// <summary>
    /// 章节列表
    /// </summary>
    public SortedDictionary<int, DB_ChapterInfo>.ValueCollection GetChapterList() { return mChapter.Values; }
    /// <summary>
    /// 关卡列表
    /// </summary>
    public SortedDictionary<int, DB_SectionInfo>.ValueCollection GetSectionList() { return mSection.Values; }
    /// <summary>
    /// 人物列表
    /// </summary>
    public Dictionary<int, DB_BaseUnit>.ValueCollection GetBaseUnitList() { return mBaseUnit.Values; }
    /// <summary>
    /// 装备列表
    /// </summary>
    public Dictionary<int, DB_BaseEquip>.ValueCollection GetBaseEquipList() { return mBaseEquip.Values; }
    /// <summary>
    /// 宝物列表
    /// </summary>
    public Dictionary<int, DB_BaseTreasure>.ValueCollection GetBaseTreasureList() { return mBaseTreasure.Values; }
    /// <summary>
    /// 材料列表
    /// </summary>
    public Dictionary<int, DB_BaseMaterial>.ValueCollection GetBaseMaterialList() { return mBaseMaterial.Values; }
    /// <summary>
    /// 商城道具列表
    /// </summary>
    public Dictionary<int, Mall_PropItemInfo>.ValueCollection GetMallPropList() { return mMallPropItem.Values; }


    /// <summary>
    /// 通用逻辑
    /// </summary>
    /// <param name="fragmentId"></param>
    /// <param name="sectionId"></param>
    /// <returns></returns>
    public bool FindFragmentDropSectionId(int fragmentId, out int sectionId)
    {
        DB_FragDropSecId frag;
        if (mFragDropSecId.TryGetValue(fragmentId, out frag))
        {
            // The fragment row carries the section where the fragment drops; sectionId is 0 with a
            // false return when the id is unknown.
            sectionId = frag.section_id;
            return true;
        }
        else
        {
            sectionId = 0;
            return false;
        }
    }

    /// <summary>
    /// These getters hand out the live collections, not copies, so changes made by callers change
    /// what every other lookup sees.
    /// </summary>
    public Dictionary<int, DB_Buff> GetBuffMap() { return mBuff; }
    public Dictionary<int, DB_CardSkill> GetCardSkillMap() { return mCardSkill; }
    public Dictionary<int, DB_Skill> GetSkillMap() { return mSkill; }
    public List<mc_invite_reward> GetInviteRewardList() { return mInviteReward; }
    /// <summary>
    /// Even month values pick index 0 and odd ones index 1; for example month 3 gives 3 % 2 = 1 and
    /// returns mLoginReward[1].
    /// </summary>
    public List<mc_continual_login_award> GetLoginRewardList(int month) { int i = (0 == month % 2) ? 0 : 1; return mLoginReward[i]; }

    public Dictionary<int, Mall_PropItemInfo>.ValueCollection GetBasePropItemList()
    {
        return mMallPropItem.Values;
    }


    #region 社交----------------------------
    public mc_sns_list GetSNSInfoById(int id)
    {
        // Linear scan; the first row with a matching id wins and null means no match.
        foreach (mc_sns_list tuple in mSNSList)
        {
            if (tuple.id == id)
                return tuple;
        }
        return null;
    }

    public mc_sns_message GetSNSMsgById(int id)
    {
        foreach (mc_sns_message tuple in mSNSMessage)
        {
            if (tuple.id == id)
                return tuple;
        }
        return null;
    }
    #endregion

    /// <summary>
    /// 根据ID查询章节信息
    /// </summary>
    public bool FindChapterData(int id, out DB_ChapterInfo output) { output = mChapter.ContainsKey(id) ? mChapter[id] : null; return null != output; }
    /// <summary>
    /// 得到整章通关奖励
    /// </summary>
    /// <param name="chapterId"></param>
    /// <param name="output"></param>
    /// <returns></returns>
    public bool GetChapterReward(int chapterId, out DropItem output)
    {
        DB_ChapterInfo chapInfo;
        // Only the first ';'-separated part of chapter_drop is parsed as the chapter reward; any
        // later parts are ignored here.
        if (FindChapterData(chapterId, out chapInfo))
        {
            output = null;
            string[] splitArr = chapInfo.chapter_drop.Split(';');
            // ParseCoreRewardStr sets output itself, so on a parse failure output is already null
            // when control reaches the false return.
            if (ParseCoreRewardStr(splitArr[0], out output))
            {
                return true;
            }
        }
        output = null;
        return false;
    }

    /// <summary>
    /// 根据ID查询关卡信息
    /// </summary>
    public bool FindSectionData(int id, out DB_SectionInfo output) { output = mSection.ContainsKey(id) ? mSection[id] : null; return null != output; }
    public DB_SectionInfo[] GetSectionListByChapterId(int chapter_id) 
    {
        // Unknown chapter ids return null straight away, which also covers the case where
        // Initialize has not yet built mSectionEachChapter.
        if (mChapter.ContainsKey(chapter_id))
        {
            // Fast path: index chapter_id - 1 holds the right group when chapters are numbered
            // from 1 with no gaps, as InitHelperDataStructure builds groups in ascending section
            // order.
            if (chapter_id < mSectionEachChapter.Count)
            {
                return mSectionEachChapter[chapter_id - 1];
            }

            // Fallback scan matching each group's first section, since every section in a group
            // shares the same chapter_id.
            foreach (DB_SectionInfo[] _sections in mSectionEachChapter)
            {
                if (_sections[0].chapter_id == chapter_id)
                {
                    return _sections;
                }
            }
        }
        return null;         
    }
    public SectionLimitInfo GetSectionLimitInfo(int secId) { return mSectionLimitInfo.ContainsKey(secId) ? mSectionLimitInfo[secId] : null; }
    /// <summary>
    /// 查询当前战斗关卡是否已获得三星
    /// </summary>
    /// <returns></returns>
    public bool IsSection3Star(int secId)
    {
        // Reads the limit record of the section CombatState marks as current; the result is true
        // only when that record exists with StarLv exactly 3.
        SectionLimitInfo _sectionLim = Instance().GetSectionLimitInfo(CombatState.Instance.CurSecID);
        if (_sectionLim == null || _sectionLim.StarLv != 3)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// 前一关卡的关卡ID
    /// </summary>
    /// <param name="curSecId"></param>
    /// <returns></returns>
    public int GetPrevSectionId(int curSecId)
    {
        int prevSecID = 0;
        // Section ids are read as chapter * 100 + position; any section whose position is not 1
        // has the id one lower as its predecessor, e.g. 205 gives 204.
        if ((curSecId % 100) != 1)
        {
            prevSecID = curSecId - 1;
        }
        else if ((curSecId % 100) == 1 && (curSecId / 100) != 1)
        {
            int prevSecIDIndex = curSecId / 100 - 1;
            DB_ChapterInfo chapter;
            if (Instance().FindChapterData(prevSecIDIndex, out chapter))
            {
                prevSecID = prevSecIDIndex * 100 + chapter.section_num;
            }
        }
        // Stays 0 for section 101 and when the previous chapter has no data, so 0 means there is
        // no predecessor.
        return prevSecID;
    }

    /// <summary>
    /// 章评分：章内所有基础关卡的最低分
    /// </summary>
    public int GetChapterStarLevel(int chapterId)
    {
        // Starts at the maximum of 3 and keeps the lowest star level found; sections with no limit
        // record do not lower it, e.g. stars 3, 2 and none give 2.
        int chapterStar = 3;
        DB_SectionInfo[] sectionList = Instance().GetSectionListByChapterId(chapterId);
        foreach (DB_SectionInfo info in sectionList)
        {
            SectionLimitInfo _sectionLim = Instance().GetSectionLimitInfo(info.section_id);
            if (_sectionLim != null && _sectionLim.StarLv < chapterStar)
            {
                chapterStar = _sectionLim.StarLv;
            }
        }
        return chapterStar;
    }
    /// <summary>
    /// 统计章内所有基础关卡获得的总分
    /// </summary>
    public void GetChapterStarNum(int chapterId,out int starNum, out int starSum)
    {
        starNum = 0;
        DB_SectionInfo[] sectionList = Instance().GetSectionListByChapterId(chapterId);
        // Maximum possible is 3 stars per section, so a chapter of 5 sections gives starSum 15;
        // starNum adds only sections that have a limit record.
        starSum = sectionList.Length * 3;
        foreach (DB_SectionInfo info in sectionList)
        {
            SectionLimitInfo _sectionLim = Instance().GetSectionLimitInfo(info.section_id);
            if (_sectionLim != null)
                starNum += _sectionLim.StarLv;
        }
    }

    /// <summary>
    /// 查询人物血量法力值
    /// </summary>
    public bool GetCardBaseHpPower(int baseId, out int hp, out int power)
    {
        hp = 0;
        power = 0;

        // Tables are tried in order unit, equip, treasure, and the first one holding the id
        // supplies the values.
        if (mBaseUnit.ContainsKey(baseId))
        {
            hp = (int)mBaseUnit[baseId].base_HP;
            power = (int)mBaseUnit[baseId].base_power;
            return true;
        }
        else if (mBaseEquip.ContainsKey(baseId))
        {
            hp = (int)mBaseEquip[baseId].hp;
            power = (int)mBaseEquip[baseId].power;
            return true;
        }
        else if (mBaseTreasure.ContainsKey(baseId))
        {
            // Treasure rows give power only; hp stays 0 yet the call still returns true.
            hp = 0;
            power = (int)mBaseTreasure[baseId].base_power;
            return true;
        }
        return false;
    }
    public bool FindBaseEquipData(int id, out DB_BaseEquip output) { output = mBaseEquip.ContainsKey(id) ? mBaseEquip[id] : null; return null != output; }
    public bool FindBaseMaterialData(int id, out DB_BaseMaterial output) { output = mBaseMaterial.ContainsKey(id) ? mBaseMaterial[id] : null; return null != output; }
    public bool FindBaseUnitData(int id, out DB_BaseUnit output) { output = mBaseUnit.ContainsKey(id) ? mBaseUnit[id] : null; return null != output; }
    public bool FindBaseTreasureData(int id, out DB_BaseTreasure output) { output = mBaseTreasure.ContainsKey(id) ? mBaseTreasure[id] : null; return null != output; }
    /// <summary>
    /// Prop items live in the mall wrapper map, so this returns the wrapped BaseItem rather than
    /// the wrapper.
    /// </summary>
    public bool FindBasePropItemData(int id, out DB_BasePropItem output) { output = mMallPropItem.ContainsKey(id) ? mMallPropItem[id].BaseItem : null; return null != output; }
    public bool FindPropItemInfo(int id, out Mall_PropItemInfo output) { output = mMallPropItem.ContainsKey(id) ? mMallPropItem[id] : null; return null != output; }
    public bool FindFragmentInfo(int id, out DB_FragDropSecId output) { output = mFragDropSecId.ContainsKey(id) ? mFragDropSecId[id] : null; return null != output; }
    public bool FindUnitSkillData(int id, out List<DB_UnitSkillInfo> output) { output = mUnitSkill.ContainsKey(id) ? mUnitSkill[id] : null; return null != output; }
    /// <summary>
    /// 通过BaseId查找卡片数据
    /// </summary>
    /// <param name="id"></param>
    /// <param name="output"></param>
    /// <returns></returns>
    public CardType FindCardDataByBaseID(int id, out System.Object output)
    {
        // Tried in order unit, equip, material; an id present only in the treasure table comes
        // back as CardType.INVALID with null output.
        if (mBaseUnit.ContainsKey(id))
        {
            output = mBaseUnit[id];
            return CardType.UNIT;
        }
        else if (mBaseEquip.ContainsKey(id))
        {
            output = mBaseEquip[id];
            return CardType.EQUIP;
        }
        else if (mBaseMaterial.ContainsKey(id))
        {
            output = mBaseMaterial[id];
            return CardType.MATERIAL;
        }
        else
        {
            output = null;
            return CardType.INVALID;
        }

    }
    public bool FindSkillData(int id, out DB_Skill output) { output = mSkill.ContainsKey(id) ? mSkill[id] : null; return null != output; }
    public bool FindBuffData(int id, out DB_Buff output) { output = mBuff.ContainsKey(id) ? mBuff[id] : null; return null != output; }
    public bool FindCardSkillData(int id, out DB_CardSkill output) { output = mCardSkill.ContainsKey(id) ? mCardSkill[id] : null; return null != output; }
    public bool FindEquipSubProp(int id, out DB_EquipSubAttribute output) { output = mEquipSubProp.ContainsKey(id) ? mEquipSubProp[id] : null; return null != output; }
    public bool FindComposeFormula(int targetId, out ComposeInfo output) { output = mComposeFormula.ContainsKey(targetId) ? mComposeFormula[targetId] : null; return null != output; }
    /// <summary>
    /// 被动技能触发器
    /// </summary>
    /// <returns></returns>
    public bool FindPasSkilTrigData(string trigName, out DB_PasSkillTrigger output) { output = mPasSkilTrig.ContainsKey(trigName) ? mPasSkilTrig[trigName] : null; return null != output; }

    /// <summary>
    /// 查找可收费功能
    /// </summary>
    /// <returns></returns>
    public bool FindPayFuncById(int id, out mc_pay_function output)
    {
        output = null;
        // The loop does not break, so with duplicate ids the last matching row is the one
        // returned.
        foreach (mc_pay_function temp in mMallPayFunction)
        {
            if (temp.id == id)
                output = temp;
        }
        return null != output;
    }
    public bool FindPayFuncByType(PayFuncType type, out List<mc_pay_function> output)
    {
        // Collects every row of the requested type in table order; an empty result is turned into
        // null output with a false return.
        List<mc_pay_function> tempOutput = new List<mc_pay_function>();
        foreach (mc_pay_function temp in mMallPayFunction)
        {
            if (temp.type == (int)type)
                tempOutput.Add(temp);
        }
        output = tempOutput.Count > 0 ? tempOutput : null;
        return null != output;
    }

    /// <summary>
    /// Lazily caches the first REVIVE pay function on first read; an error is logged when none is
    /// found or more than one exists.
    /// </summary>
    public mc_pay_function revivePayFunction
    {
        get
        {
            if (mRevivePayFunction == null)
            {
                List<mc_pay_function> payFuncs;
                if (!DBManager.Instance().FindPayFuncByType(PayFuncType.REVIVE, out payFuncs))
                {
                    UnityEngine.Debug.LogError("error");
                }
                if (payFuncs.Count != 1)
                {
                    UnityEngine.Debug.LogError("error");
                }
                // Only the first matching row is kept, so with several REVIVE rows the later ones
                // are never used here.
                mRevivePayFunction = payFuncs[0];
            }
            return mRevivePayFunction;
        }
    }

    /// <summary>
    /// Same lazy pattern as revivePayFunction, for the EXTEND_CARD_STORE type.
    /// </summary>
    public mc_pay_function extendPayFunction
    {
        get
        {
            if (mExtendPayFunction == null)
            {
                List<mc_pay_function> payFuncs;
                if (!DBManager.Instance().FindPayFuncByType(PayFuncType.EXTEND_CARD_STORE, out payFuncs))
                {
                    UnityEngine.Debug.LogError("error");
                }
                if (payFuncs.Count != 1)
                {
                    UnityEngine.Debug.LogError("error");
                }
                mExtendPayFunction = payFuncs[0];
            }
            return mExtendPayFunction;
        }
    }

    /// <summary>
    /// 迭代器
    /// </summary>
    public List<Mall_CardPackage>.Enumerator MallPackageEnumerator { get { return mMallCardPackage.GetEnumerator(); } }
    /// <summary>
    /// 查询可购买物品
    /// </summary>
    /// <param name="id"></param>
    /// <param name="output"></param>
    /// <returns></returns>
    public bool FindMallPackageById(int id, out Mall_CardPackage output) 
    { 
        output = null;
        // No break, so the last package with the id wins when ids repeat.
        foreach (Mall_CardPackage temp in mMallCardPackage)
        {
            if (temp.id == id)
                output = temp;
        }
        return null != output; 
    }

    /// <summary>
    /// 迭代器
    /// </summary>
    public List<mc_pay_draw_cards>.Enumerator PayDrawCardEnumerator { get { return mMallDrawCards.GetEnumerator(); } }

    /// <summary>
    /// 查询额外属性加成
    /// </summary>
    public bool FindExtraAttrByType(int charType, int subType, out DB_BaseUnitTypeAttribute output)
    {
        output = null;
        // Both the type and the sub type must match; the first row that matches is returned.
        foreach (DB_BaseUnitTypeAttribute temp in mUnitExtraAttr)
        {
            if (temp.type == charType && temp.sub_type == subType)
            {
                output = temp;
                break;
            }
        }
        return null != output;
    }

    /// <summary>
    /// 查询卡片的最高上限等级
    /// </summary>
    public bool GetCardMaxLevel(int starLevel, out mc_level_break_by_promotion output)
    {
        output = null;
        foreach (mc_level_break_by_promotion temp in mCardMaxLevel)
        {
            if (temp.star_level == starLevel)
            {
                output = temp;
                break;
            }
        }
        return null != output;
    }
    /// <summary>
    /// 查询商店对应的pvp解锁位数
    /// </summary>
    public int GetPvpMallOpenLev(int shopItemPos)
    {
        // Returns the pvp_level of the first row whose pos_num is at least the position, so rows
        // are read as ascending thresholds; with rows (pos_num 4, level 1) and (pos_num 8, level
        // 3), position 6 gives 3 and position 9 gives -1.
        for (int i = 0; i < mPvpMall.Count; i++)
        {
            if (shopItemPos <= mPvpMall[i].pos_num)
            {
                return mPvpMall[i].pvp_level;
            }
        }
        return -1;
    }

    /// <summary>
    /// 查询pvp等级声望上限
    /// </summary>
    public int GetMaxPvpReputation(int pvpLevel)
    {
        // -1 signals an undefined pvp level, since no row matched.
        foreach (mc_pvp_level_defined_data lvData in mPvpLevDefData)
        {
            if (pvpLevel == lvData.pvp_level)
            {
                return lvData.max_rpt;
            }
        }
        return -1;
    }

    /// <summary>
    /// 角色养成：养成获得经验
    /// </summary>
    public int GetCardCultivateExp(int chapterId, int starLev)
    {
        // -1 is returned both for an unknown chapter and for a star level that chapter has no row
        // for.
        if (mCardCultivateExp.ContainsKey(chapterId))
        {
            foreach (mc_card_cultivate_exp cardCultiExp in mCardCultivateExp[chapterId])
            {
                if (starLev == cardCultiExp.star_level)
                    return cardCultiExp.get_exp;
            }
        }
        return -1;
    }

    /// <summary>
    /// 角色养成：养成花费时间
    /// </summary>
    public int GetCardCultivateTime(int starLev)
    {
        // -1 signals no row for this star level.
        foreach (mc_card_cultivate_time cardCultiTime in mCardCultivateTime)
        {
            if (starLev == cardCultiTime.star_level)
                return cardCultiTime.time;
        }
        return -1;
    }

    /// <summary>
    /// 查询玩家等级数值
    /// </summary>
    /// <param name="usrLev"></param>
    /// <param name="output"></param>
    /// <returns></returns>
    public bool FindUsrLevDefineData(int usrLev, out mc_user_level_defined_data output)
    {
        output = null;
        if (mUsrLevDefData.ContainsKey(usrLev))
        {
            output = mUsrLevDefData[usrLev];
        }
        return null != output;
    }

    /// <summary>
    /// 获取指定副本的核心奖励
    /// </summary>
    public bool FindSectionCoreReward(int sectionId, out DropItem output)
    {
        output = null;
        DB_SectionInfo sec;
        if (FindSectionData(sectionId, out sec))
        {
            // The boolean result is ignored here; success is read back from whether output was
            // set.
            ParseCoreRewardStr(sec.section_draw_core_award, out output);
        }
        return null != output;
    }
    public bool ParseCoreRewardStr(string rewardStr, out DropItem output)
    {
        output = null;
        // 4_25_1
        if (rewardStr != null && rewardStr.Length > 3)
        {
            string[] _ss = rewardStr.Split('_');
            int dropType, id, num;
            // All three fields must parse as integers; "4_25_1" becomes new DropItem((DropType)4,
            // 25, 1), and any failure leaves output null.
            if (int.TryParse(_ss[0], out dropType) && int.TryParse(_ss[1], out id) && int.TryParse(_ss[2], out num))
            {
                output = new DropItem((DropType)dropType, id, num);
            }
        }
        return null != output;
    }

    public void Initialize(byte[] bytes)
    {
        // Repeat calls after a successful load return at once, so tables are never filled twice.
        if(HasInitialized)
        {
            return;
        }

        BackYard_fetchMysqlSample queryResult = null;
        try
        {
            using (MemoryStream memStream = new MemoryStream(bytes))
            {
                BinaryFormatter binFormatter = new BinaryFormatter();//创建二进制序列化器
                // The as cast yields null when the blob holds some other type, and the table loops
                // below then dereference queryResult.
                queryResult = binFormatter.Deserialize(memStream) as BackYard_fetchMysqlSample;
            }
        }
        catch (System.Exception ex)
        {
            // A corrupt blob is logged and the method returns with every table still empty and
            // HasInitialized false.
            GUIDebug.Log("ParseDB Exception:" + ex.Message);
            return;
        }

        // create dictionaries
        // 包含策划配置数据
        foreach (DB_Buff _buff in queryResult.mc_buff)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, so a repeated id in any
            // keyed table aborts Initialize with the tables partly filled and HasInitialized
            // false.
            mBuff.Add(_buff.id, _buff);
        }

        foreach (DB_Skill _skill in queryResult.mc_skills)
        {
            mSkill.Add(_skill.id, _skill);
        }

        foreach (DB_CardSkill _cardskill in queryResult.mc_card_skill1)
        {
            mCardSkill.Add(_cardskill.id, _cardskill);
        }

        foreach (DB_UnitSkillInfo _unitSkill in queryResult.mc_char_skill)
        {
            // Creates the per-character list on the first skill row for that char_id and appends
            // later rows to it.
            if (!mUnitSkill.ContainsKey(_unitSkill.char_id))
            {
                mUnitSkill.Add(_unitSkill.char_id, new List<DB_UnitSkillInfo>());
            }
            mUnitSkill[_unitSkill.char_id].Add(_unitSkill);
        }
        foreach (DB_BaseUnit temp in queryResult.mc_base_char_cards)
        {
            mBaseUnit.Add(temp.char_id, temp);
        }

        foreach (DB_BaseEquip temp in queryResult.mc_base_equip_cards)
        {
            mBaseEquip.Add(temp.id, temp);
        }

        foreach (DB_BaseMaterial temp in queryResult.mc_base_material_cards)
        {
            mBaseMaterial.Add(temp.id, temp);
        }

        foreach (DB_BaseTreasure temp in queryResult.mc_base_treasure_cards)
        {
            mBaseTreasure.Add(temp.id, temp);
        }
        foreach (DB_FragDropSecId temp in queryResult.mc_base_fragment_cards)
        {
            mFragDropSecId.Add(temp.id, temp);
        }
        foreach (DB_ChapterInfo temp in queryResult.mc_chapters)
        {
            mChapter.Add(temp.id, temp);
        }
        foreach (DB_SectionInfo temp in queryResult.mc_sections)
        {
            mSection.Add(temp.section_id, temp);
        }

        foreach (DB_EquipSubAttribute temp in queryResult.mc_base_sub_attribute)
        {
            mEquipSubProp.Add(temp.id, temp);
        }
        foreach (mc_invite_reward temp in queryResult.mc_invite_reward)
        {
            // Rows with invite_num of 0 or less are dropped and never reach GetInviteRewardList.
            if (temp.invite_num > 0)
                mInviteReward.Add(temp);
        }

        foreach (mc_continual_login_award temp in queryResult.mc_continual_login_award)
        {
            // is_even_month is used directly as the index, so it must be 0 or 1; any other value
            // throws IndexOutOfRangeException.
            mLoginReward[temp.is_even_month].Add(temp);
        }

        foreach (DB_PasSkillTrigger temp in queryResult.mc_trigger)
        {
        	mPasSkilTrig.Add(temp.name,temp);
        }

        foreach (DB_BasePropItem temp in queryResult.mc_property_cards)
        {
            // Each prop row is wrapped in a Mall_PropItemInfo; UpdateMallPropItemInfo later sets
            // prices only on wrappers created here.
            mMallPropItem.Add(temp.id, new Mall_PropItemInfo(temp));
        }
        foreach (mc_pay_function temp in queryResult.mc_pay_function)
        {
            mMallPayFunction.Add(temp);
        }
        // 合成
        foreach (DB_ComposeFormula temp in queryResult.mc_compose_formula)
        {
            ComposeInfo composeInfo = new ComposeInfo();
            composeInfo.id = temp.id;
            composeInfo.goalId = temp.goal_id;
            composeInfo.desc = temp.desc;
            composeInfo.price = temp.price;
            composeInfo.unlock = temp.unlock;
            // formula: 1070008_0_1_1008_1;1003006_8_1;1003005_1;1003004_1
            string formula = temp.formula;
            // Tracing the sample: splitSec[0] is "1070008_0_1_1008_1", so coreMatId becomes
            // 1070008.
            string[] splitSec = formula.Split(';');
            composeInfo.coreMatId = int.Parse(splitSec[0].Split('_')[0]);
            mComposeCoreMatIds.Add(composeInfo.coreMatId);
            mComposeTargetIds.Add(composeInfo.goalId);
            // Each non-empty segment adds its first field as an element id and its second as a
            // count, giving (1070008, 0), (1003006, 8), (1003005, 1) and (1003004, 1); the core
            // material is therefore also element 0, and fields past the second are not read.
            foreach (string splitThird in splitSec)
            {
                // Skips empty segments such as the one a trailing ';' produces; int.Parse throws
                // FormatException on a non-numeric field.
                if (splitThird != string.Empty)
                {
                    string[] splitFour = splitThird.Split('_');
                    composeInfo.elementId.Add(int.Parse(splitFour[0]));
                    composeInfo.number.Add(int.Parse(splitFour[1]));
                }
            }
            // Keyed by goal_id, so FindComposeFormula looks a formula up by its result; two
            // formulas with the same goal make Add throw.
            mComposeFormula.Add(temp.goal_id, composeInfo);
        }

        foreach (mc_sns_list temp in queryResult.mc_sns_list)
        {
            mSNSList.Add(temp);
        }
        foreach (mc_sns_message temp in queryResult.mc_sns_message)
        {
            mSNSMessage.Add(temp);
        }
        foreach (mc_pay_draw_cards temp in queryResult.mc_pay_draw_cards)
        {
            mMallDrawCards.Add(temp);
        }
        foreach (DB_BaseUnitTypeAttribute temp in queryResult.mc_char_extra_attribute)
        {
            mUnitExtraAttr.Add(temp);
        }
        foreach (mc_level_break_by_promotion temp in queryResult.mc_level_break_by_promotion)
        {
            mCardMaxLevel.Add(temp);
        }
        foreach (mc_pvp_mall temp in queryResult.mc_pvp_mall)
        {
            mPvpMall.Add(temp);
        }
        foreach (mc_pvp_level_defined_data temp in queryResult.mc_pvp_level_defined_data)
        {
            mPvpLevDefData.Add(temp);
        }
        foreach (mc_card_cultivate_exp temp in queryResult.mc_card_cultivate_exp)
        {
            // Rows are grouped by chapter_id, keeping their table order within each chapter.
            if (mCardCultivateExp.ContainsKey(temp.chapter_id))
                mCardCultivateExp[temp.chapter_id].Add(temp);
            else
                mCardCultivateExp.Add(temp.chapter_id, 
                    new List<mc_card_cultivate_exp>() { temp });
        }
        foreach (mc_card_cultivate_time temp in queryResult.mc_card_cultivate_time)
        {
            mCardCultivateTime.Add(temp);
        }
        foreach (mc_user_level_defined_data temp in queryResult.mc_user_level_defined_data)
        {
            mUsrLevDefData.Add(temp.level, temp);
        }

        // Must run after mSection and mChapter are filled, since it groups the sorted sections
        // into mSectionEachChapter.
        InitHelperDataStructure();
        HasInitialized = true;
    }

    public int GetComposeTargetId(int coreMatId)
    {
        // Returns the goal of the first formula with this core material in dictionary enumeration
        // order, or 0 when none uses it.
        foreach (ComposeInfo info in mComposeFormula.Values)
        {
            if (info.coreMatId == coreMatId)
                return info.goalId;
        }
        return 0;
    }

    /// <summary>
    /// A time-limited chapter built from server data; startTime is filled from the server's
    /// showTime field.
    /// </summary>
    public class ActivityChapterData
    {
        public string name;
        public int chapterId;
        public int startTime;
        public int endTime;
        public int sceneId;
        public ActivityChapterData(string name, int chapterId, int startTime, int endTime, int sceneId)
        {
            this.name = name;
            this.chapterId = chapterId;
            this.startTime = startTime;
            this.endTime = endTime;
            this.sceneId = sceneId;
        }
    }
    public class ActivitySectionData
    {
        public int sectionId;
        public int limit;      // 允许进入次数
        public int exePowerNeeded; // 消耗体力
        public string name;
        public string coreAward;
        public ActivitySectionData(int sid, int maxEnterNum, int ap, string name, string reward)
        {
            sectionId = sid;
            limit = maxEnterNum;
            exePowerNeeded = ap;
            this.name = name;
            this.coreAward = reward;
        }
        /// <summary>
        /// Derives the chapter from the section id, e.g. section 1203 gives 1203 / 100 = 12;
        /// GetActivityChapterSectionList filters on it.
        /// </summary>
        public int chaperId
        {
            get { return sectionId / 100; }
        }
    }
    
    public void UpdateActivityInfo(Activity_SectionListGet.nest_data.nest_chapterList[] chapterList, Activity_SectionListGet.nest_data.nest_sectionList[] sectionList)
    {
        // Both lists are cleared before rebuilding, so each call fully replaces the previous
        // activity data.
        mActivityChapterList.Clear();
        mActivitySectionList.Clear();
        foreach (Activity_SectionListGet.nest_data.nest_sectionList _section in sectionList)
        {
            mActivitySectionList.Add(new ActivitySectionData(_section.sectionId, _section.limit, _section.exePowerNeeded, _section.name, _section.coreAward));
        }
        foreach (Activity_SectionListGet.nest_data.nest_chapterList _chapter in chapterList)
        {
            mActivityChapterList.Add(new ActivityChapterData(_chapter.name, _chapter.chapterId, _chapter.showTime, _chapter.endTime, _chapter.scene));
        }

        // 将活动开启的合并入副本limitInfo字典
        foreach (ActivitySectionData _sectionData in mActivitySectionList)
        {
            // Sections already in the limit map get their energy cost and entry cap overwritten by
            // the activity values; their entry count and stars are kept.
            if(mSectionLimitInfo.ContainsKey(_sectionData.sectionId))
            {
                SectionLimitInfo _limitInfo = mSectionLimitInfo[_sectionData.sectionId];
                _limitInfo.EnergyCost = _sectionData.exePowerNeeded;
                _limitInfo.MaxEnterCnt = _sectionData.limit;
            }
            else
            {
                // Activity sections not yet known get a new record built from the activity's
                // energy cost and entry cap.
                mSectionLimitInfo.Add(_sectionData.sectionId, 
                    new SectionLimitInfo(_sectionData.sectionId, 0, _sectionData.exePowerNeeded, 0, _sectionData.limit));
            }
        }
    }
    // 获取特定活动章节信息
    public bool FindActivityChapterData(int chapterId, out ActivityChapterData data)
    {
        data = null;
        // Linear scan returning the first chapter with a matching id; data stays null on a miss.
        foreach (ActivityChapterData _data in mActivityChapterList)
        {
            if(_data.chapterId == chapterId)
            {
                data = _data;
                return true;
            }
        }
        return false;
    }
    public bool FindActivitySectionData(int sectionId, out ActivitySectionData data)
    {
        data = null;
        foreach (ActivitySectionData _data in mActivitySectionList)
        {
            if (_data.sectionId == sectionId)
            {
                data = _data;
                return true;
            }
        }
        return false;
    }
    public List<ActivitySectionData> GetActivityChapterSectionList(int activityChapterId)
    {
        // Always returns a new list, empty rather than null when the chapter has no sections.
        List<ActivitySectionData> list = new List<ActivitySectionData>();
        foreach (ActivitySectionData _sectionData in mActivitySectionList)
        {
            if(_sectionData.chaperId == activityChapterId)
            {
                list.Add(_sectionData);
            }
        }
        return list;
    }
    //==========================================================//

    void InitHelperDataStructure() 
    {
        // mSection enumerates in ascending section_id, so each chapter's sections form one
        // consecutive run; for 101, 102, 103, 201, 202 this builds [[101, 102, 103], [201, 202]].
        mSectionEachChapter = new List<DB_SectionInfo[]>(mChapter.Count);
        List<DB_SectionInfo> threeSec = new List<DB_SectionInfo>(6);
        foreach (DB_SectionInfo section in mSection.Values)
        {
            if (threeSec.Count > 0)
            {
                // A change of chapter_id closes the current run into an array and starts a new one
                // with this section.
                if (threeSec[0].chapter_id == section.chapter_id)
                {
                    threeSec.Add(section);
                }
                else
                {
                    mSectionEachChapter.Add(threeSec.ToArray());
                    threeSec.Clear();
                    threeSec.Add(section);
                }
            }
            else
            {
                threeSec.Add(section);
            }
        }
        // The last run is never closed inside the loop, so it is added here; an empty section
        // table adds nothing.
        if (0 < threeSec.Count)
        {
            mSectionEachChapter.Add(threeSec.ToArray());
        }
    }

    public void UpdateMallCardPackageInfo(Mall_InfoGet.nest_data.nest_cardPackage[] package)
    {
        // The list is cleared before the null check, so passing null leaves the mall with no card
        // packages.
        mMallCardPackage.Clear();
        if (package != null)
        {
            foreach (Mall_InfoGet.nest_data.nest_cardPackage cardPackage in package)
            {
                mMallCardPackage.Add(new Mall_CardPackage(cardPackage));
            }
        }
    }

    public void UpdateMallPropItemInfo(Ret_PropItemInfoList[] infoList)
    {
        if (infoList != null)
        {
            foreach (Ret_PropItemInfoList _item in infoList)
            {
                // Updates only items loaded by Initialize; ids the local table does not have are
                // ignored, and items absent from infoList keep their old values.
                if (mMallPropItem.ContainsKey(_item.id))
                {
                    mMallPropItem[_item.id].SetInfo(true, _item.price, _item.pay_type);
                }
            }
        }
    }

    public void InitSectionLimitInfo(int[] cntSectionEnter, int[] starLv)
    {
        // Clears first, so a null argument leaves every section without a limit record, and any
        // activity merge from UpdateActivityInfo is dropped.
        mSectionLimitInfo.Clear();
        if (cntSectionEnter != null && starLv != null)
        {
            // Seeds one record per known section with its table energy and entry limit before the
            // server values are applied.
            foreach (DB_SectionInfo section in mSection.Values)
            {
                mSectionLimitInfo.Add(section.section_id,
                    new SectionLimitInfo(section.section_id, 0, section.energy_needed, 0
                        , section.limit));
            }
            // The array holds pairs of section id and entry count; {101, 2, 205, 1} sets section
            // 101 to 2 entries and 205 to 1, and ids not in the section table get new records.
            for (int i = 0; i < cntSectionEnter.Length; i += 2)
            {
                if (mSectionLimitInfo.ContainsKey(cntSectionEnter[i]))
                    mSectionLimitInfo[cntSectionEnter[i]].HasEnterCnt = cntSectionEnter[i + 1];
                else
                    mSectionLimitInfo.Add(cntSectionEnter[i],
                        new SectionLimitInfo(cntSectionEnter[i], 0, 0, cntSectionEnter[i + 1], 0));
            }
            // Same pair layout for star levels; {101, 3} sets the StarLv of section 101 to 3.
            for (int i = 0; i < starLv.Length; i += 2)
            {
                if (mSectionLimitInfo.ContainsKey(starLv[i]))
                        mSectionLimitInfo[starLv[i]].StarLv = starLv[i + 1];
                    else
                        mSectionLimitInfo.Add(starLv[i],
                            new SectionLimitInfo(starLv[i], starLv[i + 1], 0, 0, 0));
            }
        }


    }

    //=================================================
    //装备的附加属性
    //"13001_10000_700;13002_700_7000;13003_-5000_-80000;13004_26_-90000
    public EquipCard.SubPropInfo[] ParseSubProp(string enStr) 
    {
        EquipCard.SubPropInfo[]  subProp=null;
        // Null or strings of 2 characters or fewer return null; otherwise the array has one slot
        // per ';' segment.
        if(enStr!=null&&enStr.Length>2){
            string[] splitText = enStr.Split(';');
            subProp = new EquipCard.SubPropInfo[splitText.Length];
            
            int propId,param,num;
            for (int i = 0; i < splitText.Length; i++)
            {
                string[] arr = splitText[i].Split('_');
                // "13001_10000_700" becomes SubPropInfo(13001, 10000, 700); negative fields such
                // as -5000 parse too, and a segment that fails to parse leaves its slot null.
                if (int.TryParse(arr[0], out propId) && int.TryParse(arr[1], out param) && int.TryParse(arr[2], out num))
                {
                    subProp[i] = new EquipCard.SubPropInfo(propId, param, num);
                }
            }
        }

        return subProp;
    }






    public static DBManager Instance()
    {
        // Created on first call and reused afterwards, so all callers share one set of tables.
        if (instance == null)
        {
            instance = new DBManager();
        }
        return instance;
    }
}
