/*
 * Builds the record for buff effects on one unit: the type id, the effecter position from Init,
 * then for each buff either three values from AddBuffData or two staged values flushed by
 * EndBuffLog.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CombatVerify
{
    public class BuffEffectlog : LogBase
    {
        /// <summary>
        /// HP and SHIELD are indexes into curBuffData.
        /// </summary>
        public const int HP = 0;
        public const int SHIELD = 1;
        private int[] curBuffData = new int[2];     //hp, shield
        public BuffEffectlog()
        {
            typeId = LOG_TYPE_BUFF_EFFECT;
            mData.Add(typeId);
        }

        public void Init(int effecterPos)
        {
            mData.Add(effecterPos);
        }

        public void AddBuffData(int buffId, int hp, int shield)
        {
            mData.Add(buffId);
            mData.Add(hp);
            mData.Add(shield);
        }

        public override bool IsValid()
        {
            // Needs at least one value after the type id and position; for example, a log with
            // only Init called has Count 2 and is dropped.
            if (mData.Count <= 2)
            {
                return false;
            }
            return true;
        }

        public void CreatBuffLog()
        {

        }

        public int BuffHp
        {
            get
            {
                return curBuffData[HP];
            }
            set
            {
                curBuffData[HP] = value;
            }
        }

        public int BuffShield
        {
            get
            {
                return curBuffData[SHIELD];
            }
            set
            {
                curBuffData[SHIELD] = value;
            }
        }

        public void EndBuffLog()
        {
            // Appends hp then shield without a buff id, unlike AddBuffData, and then resets both
            // staging slots to 0 for the next entry.
            mData.AddRange(curBuffData);
            for (int i = 0; i < curBuffData.Length; ++i)
            {
                curBuffData[i] = 0;
            }
        }
    }
}
