/*
 * Integer indices for buff attributes, grouped in ranges. Marker constants share a value with the
 * first or last member of their range; for example regularBuff and avoid are both 7, and start
 * equals noIngnBuff, which is 0. BOOL_BUFF_MEM numbers flag buffs from 0 to 13, with Len as their
 * count.
 */
using UnityEngine;

public class BUFF_MEMBERS
{
    //order by buff application priority;
    public const int start = BUFF_MEMBERS.noIngnBuff;

    public const int noIngnBuff = 0;
    public const int recoverAdd = 0;
    public const int bounceVal = 1;
    public const int suckBlood = 2;
    public const int avoidDie = 3;
    public const int moraleEachRound = 4;
    public const int moraleFromHurt = 5;
    public const int moralePointFromHurt = 6;
    public const int noIngnBuffEnd = 6;

    public const int regularBuff = 7;
    public const int avoid = 7;
    public const int crit = 8;
    public const int phyResist = 9;
    public const int spellResist = 10;
    /// <summary>
    /// The four ignore indices (11 to 14) follow avoid, crit, phyResist and spellResist (7 to 10)
    /// in the same order, so each ignore index is its attribute's index plus 4.
    /// </summary>
    public const int regularBuffIngnore = 11;
    public const int avoidIngnore = 11;
    public const int critIngnore = 12;
    public const int phyResistIngnore = 13;
    public const int spellResistIngnore = 14;
    public const int regularBuffEnd = 14;

    public const int unRegularBuff = 15;
    public const int shield = 15;
    public const int alterAward = 16;
    public const int powerAdd = 17;
    public const int defence = 18;
    public const int reviveOneself = 19;
    /// <summary>
    /// ValBuffLen is 20, so it counts indices 0 to 19. unReal, resist and effectAdd (20 to 22) lie
    /// at or past it, and end is the last index, 22.
    /// </summary>
    public const int ValBuffLen = 20;
    public const int unReal = 20;
    public const int resist = 21;
    public const int effectAdd = 22;
    public const int end = 22;
};

public class BOOL_BUFF_MEM
{
    public const int invincible = 0;
    public const int immune = 1;
    public const int no_magic = 2;
    public const int no_remedy = 3;
    public const int no_award = 4;
    public const int no_morale = 5;
    public const int blind = 6;
    public const int irremove = 7;
    public const int no_avoid = 8;
    public const int noSpellHurt = 9;
    public const int noPhyhurt = 10;
    public const int exile = 11;
    public const int delayMoraleSkill = 12;
    public const int regBuffEnd = 12;
    public const int mark = 12;
    public const int leave = 13;
    public const int Len = 14;
};
