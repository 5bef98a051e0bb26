/*
 * Defines the integer attribute codes used by the buff and skill log entries, and a record of one
 * attribute change that renders itself as a log line. The codes sit in contiguous ranges: base
 * values 0–2, ordinary buffs 3–6, buffs that change attributes directly 7–13, regular rates 14–21,
 * on/off flags 22–34 and sub-typed effects 35–38. Marker constants give each range's bounds.
 * AttributeChanged.PrintLog picks its format by testing those bounds and looks up a display name
 * in BuffName. A new code must therefore go inside a range, move the markers if it extends one,
 * and get a BuffName entry.
 */
using System.Collections.Generic;

namespace NewLog
{
    public class AttributeName
    {
        public const int Hp = 0;   //血量
        public const int Morale = 1;   //士气
        public const int Power = 2;    //力量

        /// <summary>
        /// Range markers reuse the value of their first or last member instead of taking a slot of
        /// their own (buffStart and defence are both 3), so attrLen counts real codes only.
        /// </summary>
        public const int buffStart = 3;
        #region 一般buff
        /// <summary>
        /// 如果通过一般buff修改下列属性，则暂时保存在加成属性中
        /// 每回合出牌阶段开始时清空加成属性
        /// log记录通过buff加成的属性变化,每次刷新buff都要记录一次，即使没有加成效果
        /// buff里的加成属性不可以是基础属性
        /// </summary>
        public const int defence = 3;
        public const int alterAward = 4;
        public const int shield = 5;
        public const int ReviveSelf = 6;  //1表示可以复活
        #endregion

        #region ignBuff    
        /// <summary>
        /// 需要忽略buff直接修改角色属性的buff, log记录加成或者修改的属性, 这类buff没有回合数，只在移除buff时进行文字记录
        /// </summary>
        public const int noIngnBuff = 7;   
        public const int recoverAdd = 7;   //用于回复类buff
        public const int bounceVal = 8;    //反弹，暂时只给固定值反弹，不根据攻击力计算反弹，所以给的是固定值
        public const int suckBlood = 9;
        public const int avoidDie = 10;
        public const int moraleEachRound = 11;
        public const int moraleFromHurt = 12;  //受害者士气增长为百分比
        public const int moralePointFromHurt = 13;  //受害者士气增长为点数
        /// <summary>
        /// Inclusive upper bound: this range runs from noIngnBuff 7 through moralePointFromHurt 13.
        /// </summary>
        public const int noIngnBuffEnd = 13;
        #endregion
        #region RegularBuff
        public const int regularBuff = 14;
        public const int avoid = 14;
        public const int crit = 15;
        public const int phyResist = 16;
        public const int spellResist = 17;
        public const int regularBuffIngnore = 18;   //必须加在非忽略的属性值后面
        /// <summary>
        /// Each ignore code is its base code plus 4 (avoid 14 → avoidIngnore 18, spellResist 17 →
        /// spellResistIngnore 21); keeping both halves the same length and order preserves that
        /// offset.
        /// </summary>
        public const int avoidIngnore = 18;
        public const int critIngnore = 19;
        public const int phyResistIngnore = 20;
        public const int spellResistIngnore = 21;
        public const int regularBuffEnd = 21;
        #endregion
        #region BoolBuff
        /// <summary>
        /// PrintLog treats every code from boolBuffStart to boolBuffEnd inclusive as a flag: a
        /// positive Val prints as set, while zero or negative prints as removed.
        /// </summary>
        public const int boolBuffStart = 22;
        public const int invincible = 22;   //无敌，免疫一切debuff
        public const int immune = 23;       //有害buff免疫
        public const int no_magic = 24;     //有益buff免疫
        public const int no_remedy = 25;    //设置无法被治疗
        public const int no_award = 26;     //设置无法出牌奖励
        public const int no_morale = 27;    //设置无法获得士气
        public const int blind = 28;        //禁止instance和涂装技能
        public const int irremove = 29;      //一个角色无法移动
        public const int no_avoid = 30;      //一个角色无法闪避
        public const int noSpellHurt = 31;   //不受魔法伤害
        public const int noPhyhurt = 32;     //不受物理伤害
        public const int exile = 33;         //自然放逐
        public const int mark = 34;           //标记
        public const int boolBuffEnd = 34;
        #endregion
        #region 子类型
        /// <summary>
        /// Codes 35–38 carry a SubType alongside Val, and PrintLog prints both.
        /// </summary>
        public const int SubTypeStart = 35;
        public const int EffectAdd = 35;     //技能效果加成
        public const int EffectAddIng = 36;  //技能效果加成无视
        public const int Resist = 37;        //技能效果抵抗
        public const int DefSklRepeat = 38;
        public const int SubTypeEnd = 38;
        #endregion


        /// <summary>
        /// One past the highest code, DefSklRepeat 38, so it equals the number of codes 0–38.
        /// </summary>
        public const int attrLen = 39;

        public string[] ResistTypeName = new string[] { };
        public static string[] EffAddTypeName = new string[] { "默认技能", "主动技能", "被动技能", "卡牌技能", "宝物技能", "所有类型" };

        /// <summary>
        /// Display names keyed by attribute code, covering 0 through 37. DefSklRepeat has no entry
        /// because PrintLog formats it without a lookup. The indexer throws KeyNotFoundException
        /// for any missing code, so every new printable code needs a row here.
        /// </summary>
        public static Dictionary<int, string> BuffName = new Dictionary<int, string>()
        {
            {0,"加血"},{1,"加士气"},{2,"power值"},{Resist,"抵抗"},
            {EffectAdd,"技能效果加成"},{EffectAddIng,"技能效果加成无视"},
            {3,"defence防御"},{34,"标记"},{4,"出牌奖励"},{5,"护盾"},
            {6,"重生"},{7,"恢复能力"},{8,"反弹"},
            {9,"吸血"},{avoidDie,"免死"},{moraleEachRound,"每回合加士气"},
            {moraleFromHurt,"受害士气增长百分比"},{13,"受害士气增长点数"},
            {14,"闪避"},{crit,"暴击"},{phyResist,"物攻抵抗"},{spellResist,"法攻抵抗"},
            {18,"闪避忽视"},{critIngnore,"暴击忽视"},{phyResistIngnore,"物攻抵抗忽视"},{21,"法攻抵抗忽视" },
            {22,"无敌" },{immune,"有害buff免疫"} ,{no_magic,"有益buff免疫" },{no_remedy,"无法被治疗" } ,
            {no_award,"无出牌奖励" },{no_morale,"无法获得士气"} ,{blind,"致盲" } ,{irremove,"无法移动" },
            {no_avoid,"无法闪避" } ,{noSpellHurt,"不受魔法伤害"} ,{noPhyhurt,"不受物理伤害" } ,{ exile,"放逐"}, 
        };
    }


    /// <summary>
    /// One attribute delta attached to a buff target, a buff removal or a special buff log entry;
    /// AttriName holds a code from AttributeName.
    /// </summary>
    public class AttributeChanged
    {
        public int AttriName;
        public int SubType;
        public int Val;

        /// <summary>
        /// With this overload SubType stays 0; use the three-argument form for codes 35–38.
        /// </summary>
        public AttributeChanged(int attrName, int v)
        {
            AttriName = attrName;
            Val = v;
        }

        public AttributeChanged(int attrName, int subType, int v)
        {
            AttriName = attrName;
            SubType = subType;
            Val = v;
        }

        public string PrintLog()
        {
            // Example: AttriName 28 (blind) with Val 1 prints just the name; with Val 0 it prints
            // the name plus the removal marker.
            if(AttriName >= AttributeName.boolBuffStart && AttriName <= AttributeName.boolBuffEnd)
            {
                if(Val > 0)
                {
                    return AttributeName.BuffName[AttriName];
                }
                else
                {
                    return AttributeName.BuffName[AttriName] + " 移除";
                }
            }
            else if(AttriName >= AttributeName.SubTypeStart && AttriName <= AttributeName.SubTypeEnd)
            {
                // DefSklRepeat reads SubType as the repeat count and Val as the probability,
                // matching its labels.
                if(AttriName == AttributeName.DefSklRepeat)
                {
                    return "默认技能重复次数：" + SubType + "概率：" + Val;
                }
                return AttributeName.BuffName[AttriName] + " 子类型：" + SubType + "值：" + Val;
            }
            else
            {
                // Plain codes append Val with no separator, so crit with Val 20 prints the crit
                // name directly followed by 20.
                return AttributeName.BuffName[AttriName] + Val;
            }
        }
    }
}
