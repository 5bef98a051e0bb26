/*
 * Tracks, for each buff effect type, the values that buffs of that type contribute, so that
 * same-type buffs do not simply add up; the effective value of a list comes from GetMaxValInList.
 * mTypeBuffs maps an effect type to a TypeBuffVal holding a buff count and value lists by
 * category. AddBuffVal returns how much the effective value grows when a value joins, and
 * DelBuffVal how much it shrinks when one leaves; callers apply these deltas to the unit's own
 * totals. AddBuff and DelBuff keep the count, and a type's entry is dropped when its count reaches
 * 0. Effect type 0 bypasses stacking.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Debug = UnityEngine.Debug;
using UnityEngine;
[Serializable]

public class BuffValManager
{
    /// <summary>
    /// Entries are created by AddBuff or AddBuffVal and removed only by DelBuff, when BuffNum
    /// reaches 0.
    /// </summary>
    public Dictionary<int, TypeBuffVal> mTypeBuffs;
    /// <summary>
    /// Selects which list a value goes to. BoolBuff has no list, so both AddBuffVal and DelBuffVal
    /// return its val unchanged.
    /// </summary>
    public enum BuffType
    {
        DefSklRepeat = 1,
        Resist,
        EffectAdd,
        EffectAddIngn,
        ValBuff,
        BoolBuff,
    }
    public class TypeBuffVal
    {
        /// <summary>
        /// Holds the value lists by category for one effect type. Each list has one entry per
        /// contributing buff, duplicates included.
        /// </summary>
        public class MTempBuffMems
        {
            ///*************效果值（减跳减先手，加命中）类
            public List<int>[] EffectAddL;
            public List<int>[] EffectAddIngnoreL;
            ///*************抗性(类型+抗性)=== 计算时取出一个序列中最大的那个
            //物理技能对应13，魔法14
            public Dictionary<int, List<int>> ResistL = new Dictionary<int, List<int>>();

            /// <summary>
            /// 计算true，false
            /// </summary>
            /// <returns></returns>            
            public int[] boolBuffMembL = new int[14];
            /// <summary>
            /// 减跳 {轮数，减跳值}
            /// </summary>
            public Dictionary<int, List<int>> DefSklRepeatL = new Dictionary<int, List<int>>();
            /// <summary>
            /// 全值类加buff 数值buff成员序列，相对简单a1，1，-1，a2
            /// </summary>
            public List<int>[] ValBuffMembL;


            public MTempBuffMems()
            {
                // Six slots per effect list, matching the cap of 5 that removeBuff puts on
                // skill_type; the numeric members get 20 lists, for indices 0 to 19.
                EffectAddL = new List<int>[6];
                for (int i = 0; i <= 5; i++)
                {
                    EffectAddL[i] = new List<int>();
                }
                EffectAddIngnoreL = new List<int>[6];
                for (int i = 0; i <= 5; i++)
                {
                    EffectAddIngnoreL[i] = new List<int>();
                }
                ValBuffMembL = new List<int>[20];
                for (int i = 0; i < 20; i++)
                {
                    ValBuffMembL[i] = new List<int>();
                }
            }
            /// <summary>
            /// 减跳和减先手
            /// </summary>
            /// <param name="type"></param>
            /// <param name="val"></param>
            public void delEffectAddL(int type, int val)
            {
                // Only the first matching value is removed; with [5,
                // 5] only one 5 goes.
                for (var i = 0; i < EffectAddL[type].Count; i++)
                {
                    if (val == EffectAddL[type][i])
                    {
                        EffectAddL[type].RemoveAt(i);
                        break;
                    }
                }
            }
            /// <summary>
            /// Same first-match removal as delEffectAddL, applied to the ignore lists.
            /// </summary>
            public void delEffectAddIngnL(int type, int val)
            {
                for (var i = 0; i < EffectAddIngnoreL[type].Count; i++)
                {
                    if (val == EffectAddIngnoreL[type][i])
                    {
                        EffectAddIngnoreL[type].RemoveAt(i);
                        break;
                    }
                }
            }
            /// <summary>
            /// 添加抗性 抗性类
            /// </summary>
            /// <param name="type"></param>
            /// <param name="value"></param>
            public void addToResistL(int type, int value)
            {
                // A key's list is created the first time that key is used.
                if (ResistL.ContainsKey(type))
                {
                    ResistL[type].Add(value);
                }
                else
                {
                    ResistL.Add(type, new List<int>() { value });
                }
            }
            /// <summary>
            /// 移除抗性 抗性类
            /// </summary>
            /// <param name="type"></param>
            /// <param name="value"></param>
            public void removeFromResistL(int type, int value)
            {
                if (!ResistL.ContainsKey(type))
                {
                    return;
                }
                // Scans from the end, so the last matching entry is removed. A key whose list
                // becomes empty is deleted, and getFromResistL then returns a fresh empty list for
                // it.
                for (var i = ResistL[type].Count - 1; i >= 0; i--)
                {
                    if (ResistL[type][i] == value)
                    {
                        ResistL[type].RemoveAt(i);
                        break;
                    }
                }
                if (ResistL[type].Count == 0)
                {
                    ResistL.Remove(type);
                }
            }
            /// <summary>
            /// Returns the stored list itself when the key exists. GetMaxValInList sorts it in
            /// place, which reorders the stored values.
            /// </summary>
            public List<int> getFromResistL(int type)
            {
                if (ResistL.ContainsKey(type))
                {
                    return ResistL[type];
                }
                return new List<int>();
            }



            /// <summary>
            /// 全值  移除数值buff成员
            /// </summary>
            /// <param name="type"></param>
            /// <param name="val"></param>
            public void delValBuffMem(int type, int val)
            {
                // Same as above: only the first matching value is removed.
                for (var i = 0; i < ValBuffMembL[type].Count; i++)
                {
                    if (val == ValBuffMembL[type][i])
                    {
                        ValBuffMembL[type].RemoveAt(i);
                        break;
                    }
                }
            }
            /// <summary>
            /// Keyed by repeat count, with one ratio per contributing buff.
            /// </summary>
            public void addDefSklRepeatL(int repeatCnt, int ratio)
            {
                if (DefSklRepeatL.ContainsKey(repeatCnt))
                {
                    DefSklRepeatL[repeatCnt].Add(ratio);
                }
                else
                {
                    DefSklRepeatL.Add(repeatCnt, new List<int>() { ratio });
                }
            }
            /// <summary>
            /// 移除减跳单元 根据 （轮数+减跳）
            /// </summary>
            /// <param name="repeatCnt"></param>
            /// <param name="ratio"></param>
            public void removeFromDefSklRepeatL(int repeatCnt, int ratio)
            {
                if (!DefSklRepeatL.ContainsKey(repeatCnt))
                {
                    return;
                }
                // Mirrors removeFromResistL: the last match is removed and an emptied key is
                // deleted.
                for (var i = DefSklRepeatL[repeatCnt].Count - 1; i >= 0; i--)
                {
                    if (DefSklRepeatL[repeatCnt][i] == ratio)
                    {
                        DefSklRepeatL[repeatCnt].RemoveAt(i);
                        break;
                    }
                }
                if (DefSklRepeatL[repeatCnt].Count == 0)
                {
                    DefSklRepeatL.Remove(repeatCnt);
                }
            }
            public List<int> getFromDefSklRepeatL(int repeatCnt)
            {
                if (DefSklRepeatL.ContainsKey(repeatCnt))
                {
                    return DefSklRepeatL[repeatCnt];
                }
                return new List<int>();
            }
        }
        public MTempBuffMems tempBuffMems;
        /// <summary>
        /// 管理同类效果的Buff个数
        /// </summary>
        public int BuffNum;
        public TypeBuffVal()
        {
            tempBuffMems = new MTempBuffMems();
        }
        /// <summary>
        /// Sorts the list in place and combines its extremes. The result is the largest positive
        /// plus the most negative when both exist, otherwise the largest positive, otherwise the
        /// smallest value. For example, [5, -3, 2] sorts to [-3, 2, 5] and gives 2; [4, 1] gives 4;
        /// [-2, -6] gives -6; an empty list gives 0.
        /// </summary>
        public static int GetMaxValInList(List<int> valList)
        {
            int maxVal = 0;
            if (valList.Count>0)
            {
                valList.Sort();
                int temp1 = valList[valList.Count - 1];
                int temp2 = valList[0];
                if (temp1 > 0 && temp2 < 0)
                {
                    maxVal = temp1 + temp2;
                }
                else if (temp1 > 0)
                {
                    maxVal = temp1;
                }
                else
                {
                    maxVal = temp2;
                }
            }
            return maxVal;
        }

        /// <summary>
        /// Measures the effective value before adding val and returns only the part by which val
        /// goes past it in the same direction, then stores val whatever the result. For example,
        /// with a max of 4, val 6 returns 2, while val 3 returns 0 but is still stored.
        /// </summary>
        public int AddBuffVal(BuffType buffType, int type, int val)
        {
            int deltaVal = 0;
            int maxVal = 0;
            switch (buffType)
            {
                case BuffType.DefSklRepeat:
                    maxVal = GetMaxValInList(tempBuffMems.getFromDefSklRepeatL(type));
                    break;
                case BuffType.Resist:
                    maxVal = GetMaxValInList(tempBuffMems.getFromResistL(type));
                    break;
                case BuffType.EffectAdd:
                    maxVal = GetMaxValInList(tempBuffMems.EffectAddL[type]);
                    break;
                case BuffType.EffectAddIngn:
                    maxVal = GetMaxValInList(tempBuffMems.EffectAddIngnoreL[type]);
                    break;
                case BuffType.ValBuff:
                    maxVal = GetMaxValInList(tempBuffMems.ValBuffMembL[type]);
                    break;
            }
            // An existing max of 0 means no value is in effect, so val applies in full.
            if (maxVal < 0)
            {
                if (val < maxVal)
                {
                    // For negatives this is the difference too: max -3 and val -5 give -2.
                    deltaVal = val - maxVal;
                }
            }
            else if (maxVal > 0)
            {
                // With a positive maxVal, a val that is not larger returns 0, negative vals
                // included, though it is still stored below.
                if (val > maxVal)
                {
                    deltaVal = val - maxVal;
                }
            }
            else
            {
                deltaVal = val;
            }
            switch (buffType)
            {
                case BuffType.DefSklRepeat:
                    tempBuffMems.addDefSklRepeatL(type, val);//repeatCnt ratio
                    break;
                case BuffType.Resist:
                    tempBuffMems.addToResistL(type, val);// resist ratio                    
                    break;
                case BuffType.EffectAdd:
                    tempBuffMems.EffectAddL[type].Add(val);//type ratio
                    break;
                case BuffType.EffectAddIngn:
                    tempBuffMems.EffectAddIngnoreL[type].Add(val);//type ratio
                    break;
                case BuffType.ValBuff:
                    tempBuffMems.ValBuffMembL[type].Add(val);//interfereIndex val
                    break;
            }
            return deltaVal;
        }
        /// <summary>
        /// Removes one copy of val first, then compares val with what remains; the return is how
        /// much the effective value falls. For example, with [3, 5], removing 5 leaves a max of 3
        /// and returns 2, removing 3 leaves a max of 5 and returns 0, and removing the only entry
        /// returns the full val.
        /// </summary>
        public int DelBuffVal(BuffType buffType, int type, int val)
        {
            int deltaVal = 0;
            switch (buffType)
            {
                case BuffType.DefSklRepeat:
                    tempBuffMems.removeFromDefSklRepeatL(type, val);//repeatCnt ratio
                    break;
                case BuffType.Resist:
                    tempBuffMems.removeFromResistL(type, val);// resist ratio                    
                    break;
                case BuffType.EffectAdd:
                    tempBuffMems.delEffectAddL(type, val);//type ratio
                    break;
                case BuffType.EffectAddIngn:
                    tempBuffMems.delEffectAddIngnL(type, val);//type ratio
                    break;
                case BuffType.ValBuff:
                    tempBuffMems.delValBuffMem(type, val);//interfereIndex val
                    break;
            }
            int maxVal = 0;
            switch (buffType)
            {
                case BuffType.DefSklRepeat:
                    maxVal = GetMaxValInList(tempBuffMems.getFromDefSklRepeatL(type));
                    break;
                case BuffType.Resist:
                    maxVal = GetMaxValInList(tempBuffMems.getFromResistL(type));
                    break;
                case BuffType.EffectAdd:
                    maxVal = GetMaxValInList(tempBuffMems.EffectAddL[type]);
                    break;
                case BuffType.EffectAddIngn:
                    maxVal = GetMaxValInList(tempBuffMems.EffectAddIngnoreL[type]);
                    break;
                case BuffType.ValBuff:
                    maxVal = GetMaxValInList(tempBuffMems.ValBuffMembL[type]);
                    break;
            }
            if (maxVal < 0)
            {
                if (val < maxVal)
                {
                    deltaVal = val - maxVal;
                }
            }
            else if (maxVal > 0)
            {
                if (val > maxVal)
                {
                    deltaVal = val - maxVal;
                }
            }
            else
            {
                deltaVal = val;
            }
            return deltaVal;
        }
        public int AddBoolBuff(int type,bool val)
        {
            return 0;
        }
    }


    //效果类型对应这个字典mTypeBuffs
    public BuffValManager()
    {
        mTypeBuffs = new Dictionary<int, TypeBuffVal>();
    }
    /// <summary>
    /// 注意0代表没有buff
    /// </summary>
    /// <param name="effectType"></param>
    /// <param name="buffType"></param>
    /// <param name="type">
    /// 减跳：</param>
    /// <param name="val"></param>
    /// <returns></returns>
    public int AddBuffVal(int effectType, BuffType buffType, int type, int val)
    {
        // Effect type 0 is not stacked, so val applies in full; any other type gets an entry on
        // first use.
        if (effectType == 0)
        {
            return val;
        }
        if (!mTypeBuffs.ContainsKey(effectType))
        {
            mTypeBuffs.Add(effectType, new TypeBuffVal());
        }
        return mTypeBuffs[effectType].AddBuffVal(buffType, type, val);
    }
    public int DelBuffVal(int effectType, BuffType buffType, int type, int val)
    {
        if (!mTypeBuffs.ContainsKey(effectType))
        {
            return val;
        }
        else
        {
            // A BuffNum above 1 means other buffs of this type remain, which holds only while
            // DelBuff has not yet been called for the buff being withdrawn. With one buff the full
            // val comes back and the lists stay as they are until DelBuff discards the entry.
            if (mTypeBuffs[effectType].BuffNum > 1)
            {
                return mTypeBuffs[effectType].DelBuffVal(buffType, type, val);
            }
            return val;
        }
    }
    /// <summary>
    /// Counts one more buff of this type; DelBuffVal relies on this count to decide whether
    /// stacking applies.
    /// </summary>
    public void AddBuff(int effectType)
    {
        if (effectType == 0)
        {
            return;
        }
        if (!mTypeBuffs.ContainsKey(effectType))
        {
            mTypeBuffs.Add(effectType, new TypeBuffVal());
        }
        mTypeBuffs[effectType].BuffNum++;
    }
    public void DelBuff(int effectType)
    {
        if (effectType == 0)
        {
            return;
        }        
        // A missing entry is ignored. At a count of 0 the entry and all its stored lists are
        // discarded.
        if (mTypeBuffs.ContainsKey(effectType))
        {
            mTypeBuffs[effectType].BuffNum--;
            if (mTypeBuffs[effectType].BuffNum == 0)
            {
                mTypeBuffs.Remove(effectType);
            }
        }
    }
}
