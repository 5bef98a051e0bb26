/*
 * Clamps buff attribute values to per-index bounds. The static constructor fills attrLimits with
 * keys made from a BUFF_MEMBERS index plus "_max" or "_min", and checkLimit rebuilds the same keys
 * to look them up. BuffName2Index maps attribute names to those same indices.
 */
using System.Collections.Generic;

public class AttributeDef
{
    public static Dictionary<string, int> attrLimits;

    public static int checkLimit(int buffIndex, int propVal)
    {
        // Keys are the decimal index plus a suffix, so for crit (8) they are "8_max" and "8_min".
        string maxKey = buffIndex.ToString() + "_max";
        string minKey = buffIndex.ToString() + "_min";
        // The upper bound is checked first, and the lower only if the upper did not apply. An
        // index with no entry for a side leaves that side open. Example: phyResist 90 becomes 75,
        // and -200 becomes -150.
        if (attrLimits.ContainsKey(maxKey) && propVal > attrLimits[maxKey])
            propVal = attrLimits[maxKey];
        else if (attrLimits.ContainsKey(minKey) && propVal < attrLimits[minKey])
            propVal = attrLimits[minKey];

        return propVal;
    }

    static AttributeDef()
    {
        // Limits are keyed by number, not name, so each one applies to every constant that shares
        // that number.
        attrLimits = new Dictionary<string, int>()
        {
            {BUFF_MEMBERS.shield.ToString() + "_min", 0},
            {BUFF_MEMBERS.moraleEachRound.ToString() + "_min", 0},
            {BUFF_MEMBERS.phyResist.ToString() + "_min", -150},
            {BUFF_MEMBERS.phyResist.ToString() + "_max", 75},
            {BUFF_MEMBERS.spellResist.ToString() + "_min", -150},
            {BUFF_MEMBERS.spellResist.ToString() + "_max", 75},
            {BUFF_MEMBERS.avoid.ToString() + "_max", 75},
            {BUFF_MEMBERS.avoid.ToString() + "_min", 0},

            {BUFF_MEMBERS.recoverAdd.ToString() + "_max", 150},
            {BUFF_MEMBERS.recoverAdd.ToString() + "_min", -75},
            {BUFF_MEMBERS.bounceVal.ToString() + "_max", 75},
            {BUFF_MEMBERS.bounceVal.ToString() + "_min", 0},

            {BUFF_MEMBERS.alterAward.ToString() + "_min", -100},

            {BUFF_MEMBERS.crit.ToString() + "_max", 100},
            {BUFF_MEMBERS.crit.ToString() + "_min", 0},

            {BUFF_MEMBERS.powerAdd.ToString() + "_max", 150},
            {BUFF_MEMBERS.powerAdd.ToString() + "_min", -75},

            {BUFF_MEMBERS.effectAdd.ToString() + "_max", 150},
            {BUFF_MEMBERS.effectAdd.ToString() + "_min", -75},

            {BUFF_MEMBERS.suckBlood.ToString() + "_max", 100},
            {BUFF_MEMBERS.suckBlood.ToString() + "_min", 0},
        };
    }

    /// <summary>
    /// Covers nine names, which reuse the index constants that key attrLimits.
    /// </summary>
    public static Dictionary<string, int> BuffName2Index = new Dictionary<string, int>() {
        {"avoid", BUFF_MEMBERS.avoid},
        {"recoverAdd", BUFF_MEMBERS.recoverAdd},
        {"defence", BUFF_MEMBERS.defence},
        {"crit", BUFF_MEMBERS.crit},
        {"bounceVal", BUFF_MEMBERS.bounceVal},
        {"suckBlood", BUFF_MEMBERS.suckBlood},
        {"avoidDie", BUFF_MEMBERS.avoidDie},
        {"avoidIngnore", BUFF_MEMBERS.avoidIngnore},
        {"critIngnore", BUFF_MEMBERS.critIngnore},
    };
};
