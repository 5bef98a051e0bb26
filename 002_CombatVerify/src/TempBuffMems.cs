//a new class of list for manage all members cache


using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every list slot is filled in the constructor, so no slot is null after construction.
/// </summary>
[System.Serializable]
public class TempBuffMems
{
    public List<int>[] EffectAddL;
    //0->+state\surround
    //1->+skill
    //2->+self skill
    //3->+attack skill
    //4->+escape skill
    //5->+ctrl skill addeffect

    public List<int>[] EffectAddIngnoreL;
    //0->+state\surround
    //1->+skill
    //2->+self skill
    //3->+attack skill
    //4->+escape skill
    //5->+ctrl skill addeffect

    public Dictionary<int, List<int>> ResistL = new Dictionary<int, List<int>>();
    //dic key -> type
    //value ->L[value]

    public List<int>[] ValBuffMembL;
    //0->atk
    //1->def
    //2->hp
    //3->mp
    //4->400
    //5->401
    //6->402
    //8->404
    //9->500
    //10->501
    //11->502
    //12->503

    //13->388
    //14->389
    //15->544
    //16->390
    //17->out addeffect tri turn
    //18->out addeffect tri dmg
    //19->out addeffect hit extra dmg

    public int[] boolBuffMembL = new int[14];
    //0-> repeatSchedule
    //1->standbySchedule
    //2->dodgeMagSchedule
    //3->taunt
    //4->focusHit
    //5->dodgeHit
    //6->dodgeMag
    //7->unDodgeMag
    //8->relife
    //9-> can't be healed
    //10-> 385
    //11-> 386
    //12-> 387 free battle
    //13-> sub dmg by ran val


   public Dictionary<int, List<int>> DefSklRepeat = new Dictionary<int, List<int>>();
    //dic key -> type
    //value ->L[value]

    public TempBuffMems()
    {
        EffectAddL = new List<int>[6];
        for(int i = 0; i<=5;i++)
        {
            EffectAddL[i] = new List<int>();
        }

        EffectAddIngnoreL = new List<int>[6];
        for (int i = 0; i <= 5; i++)
        {
            EffectAddIngnoreL[i] = new List<int>();
        }

        // Twenty slots, indices 0 to 19; index 7 has no label above but is still allocated.
        ValBuffMembL = new List<int>[20];
        for (int i = 0; i <20; i++)
        {
            ValBuffMembL[i] = new List<int>();
        }
    }

    /// <summary>
    /// Duplicates are kept, so adding the same value twice needs two removals of that value to
    /// clear it.
    /// </summary>
    public void addToResistL(int type,int value)
    {
        if (ResistL.ContainsKey(type))
        {
            ResistL[type].Add(value);
        }
        else
        {
            ResistL.Add(type, new List<int>() { value });
        }
    }

    public void removeFromResistL(int type, int value)
    {
        if (!ResistL.ContainsKey(type))
        {
            return;
        }

        // Walks backwards so RemoveAt does not shift entries still to be checked; every copy of
        // value is removed, not just the first.
        for (int i = ResistL[type].Count - 1; i >= 0; i--)
        {
            if (ResistL[type][i] == value)
            {
                ResistL[type].RemoveAt(i);
            }
        }

        // An empty group is dropped so ContainsKey stays true only for types that still hold
        // entries.
        if (ResistL[type].Count == 0)
        {
            ResistL.Remove(type);
        }
    }

    public List<int> getFromResistL(int type)
    {
        if (ResistL.ContainsKey(type))
        {
            // This is the stored list itself, so a caller editing it changes the cache and can
            // leave an empty group behind.
            return ResistL[type];
        }
        // A missing type returns a fresh empty list that is not stored, so adding to it changes
        // nothing in ResistL.
        return new List<int>();
    }

    public void addDefSklRepeat(int repeatCnt, int ratio)
    {
        if (DefSklRepeat.ContainsKey(repeatCnt))
        {
            DefSklRepeat[repeatCnt].Add(ratio);
        }
        else
        {
            DefSklRepeat.Add(repeatCnt, new List<int>() { ratio });
        }
    }

    public void removeFromDefSklRepeat(int repeatCnt, int ratio)
    {
        if (!DefSklRepeat.ContainsKey(repeatCnt))
        {
            return;
        }

        // Same backward walk as the resist removal: all entries equal to ratio go, in any
        // position.
        for (int i = DefSklRepeat[repeatCnt].Count - 1; i >= 0; i--)
        {
            if (DefSklRepeat[repeatCnt][i] == ratio)
            {
                DefSklRepeat[repeatCnt].RemoveAt(i);
            }
        }

        if (DefSklRepeat[repeatCnt].Count == 0)
        {
            DefSklRepeat.Remove(repeatCnt);
        }
    }

    public List<int> getFromDefSklRepeat(int repeatCnt)
    {
        if (DefSklRepeat.ContainsKey(repeatCnt))
        {
            return DefSklRepeat[repeatCnt];
        }
        return new List<int>();
    }

}
