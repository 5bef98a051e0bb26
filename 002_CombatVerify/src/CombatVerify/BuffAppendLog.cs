/*
 * Builds the integer record for a buff being cast. The constructor writes the type id, Init adds
 * the caster position and the buff id, and each affected target then contributes six values. A
 * target is added either in one AddTargetData call or by setting the Target* properties and
 * calling EndTarget. LogManager creates the instance, hands it out through CurBuffAppendLog and
 * copies the list into its section log when the record is ended.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CombatVerify
{
    public class BuffAppendLog : LogBase
    {
        /// <summary>
        /// Staging buffer for one target, indexed 0 to 5 in the same order that AddTargetData
        /// writes; each Target* property reads and writes a single slot.
        /// </summary>
        private int[] curTargetData = new int[6];       //pos, hp, rnds, shield, pow, revive
        public BuffAppendLog()
        {
            typeId = LOG_TYPE_CAST_BUFF;
            mData.Add(typeId);
            
        }

        /// <summary>
        /// Must be called right after construction and before any target, because entries are
        /// positional: index 1 is the caster and index 2 the buff id.
        /// </summary>
        public void Init(int casterPos, int buffId)
        {
            mData.Add(casterPos);
            mData.Add(buffId);
        }

        public void AddTargetData(int targetPos, int hp, int hpAlterRound, int shield, int pow, int reviveRatio)
        {
            mData.Add(targetPos);
            mData.Add(hp);
            mData.Add(hpAlterRound);
            mData.Add(shield);
            mData.Add(pow);
            mData.Add(reviveRatio);
        }

        public override bool IsValid()
        {
            // A record holding only the type id (Count 1) is invalid, so LogManager.EndCurLog
            // drops it instead of writing it.
            if (mData.Count <= 1)
            {
                return false;
            }
            return true;
        }

        public void CreateTarget()
        {
            
        }

        public int TargetPos
        {
            get
            {
                return curTargetData[0];
            }
            set
            {
                curTargetData[0] = value;
            }
        }

        public int TargetHp
        {
            get
            {
                return curTargetData[1];
            }
            set
            {
                curTargetData[1] = value;
            }
        }

        public int TargetHpRnd
        {
            get
            {
                return curTargetData[2];
            }
            set
            {
                curTargetData[2] = value;
            }
        }

        public int TargetShield
        {
            get
            {
                return curTargetData[3];
            }
            set
            {
                curTargetData[3] = value;
            }
        }

        public int TargetPow
        {
            get
            {
                return curTargetData[4];
            }
            set
            {
                curTargetData[4] = value;
            }
        }

        public int TargetRiviveRatio
        {
            get
            {
                return curTargetData[5];
            }
            set
            {
                curTargetData[5] = value;
            }
        }

        public void EndTarget()
        {
            // Copies all six staged slots in their fixed order and then zeroes them, so a field
            // the next target leaves unset is written as 0 rather than as the previous target's
            // value.
            mData.AddRange(curTargetData);
            for (int i = 0; i < curTargetData.Length; ++i)
            {
                curTargetData[i] = 0;
            }
        }
    }
}
