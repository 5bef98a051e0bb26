/*
 * Builds the record for a skill cast: the type id, the caster position and skill id from Init,
 * then six values per target. Target values are written either directly by AddTargetData or by
 * filling the Target* properties and calling EndTarget.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CombatVerify
{
    public class SkillLog : LogBase
    {
        /// <summary>
        /// Staging slots for one target in AddTargetData's order: position, attack power, hp,
        /// shield, new position, new card id.
        /// </summary>
        public int[] curTarget = new int[6];
        public SkillLog()
        {
            typeId = LOG_TYPE_CAST_SKILL;
            mData.Add(typeId);
        }

        /// <summary>
        /// Must run before any target data, because readers find the caster and the skill id by
        /// index.
        /// </summary>
        public void Init(int casterPos, int skillId)
        {
            mData.Add(casterPos);
            mData.Add(skillId);
        }

        public void AddTargetData(int targetPos, int attPow, int hp, int shield, int newPos, int newCardId)
        {
            mData.Add(targetPos);
            mData.Add(attPow);
            mData.Add(hp);
            mData.Add(shield);
            mData.Add(newPos);
            mData.Add(newCardId);
        }

        public override bool IsValid()
        {
            // A cast with only the type id is dropped by EndCurLog; one with Init called but no
            // targets (Count 3) is still written.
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
                return curTarget[0];
            }
            set
            {
                curTarget[0] = value;
            }
        }

        public int TargetAttPow
        {
            get
            {
                return curTarget[1];
            }
            set
            {
                curTarget[1] = value;
            }
        }

        public int TargetHp
        {
            get
            {
                return curTarget[2];
            }
            set
            {
                curTarget[2] = value;
            }
        }

        public int TargetShield
        {
            get
            {
                return curTarget[3];
            }
            set
            {
                curTarget[3] = value;
            }
        }

        public int TargetNewPos
        {
            get
            {
                return curTarget[4];
            }
            set
            {
                curTarget[4] = value;
            }
        }

        public int TargetNewCardId
        {
            get
            {
                return curTarget[5];
            }
            set
            {
                curTarget[5] = value;
            }
        }

        public void EndTarget()
        {
            // Flushes the staged target and zeroes every slot, so any property not set for the
            // next target is logged as 0.
            mData.AddRange(curTarget);
            for (int i = 0; i < curTarget.Length; ++i)
            {
                curTarget[i] = 0;
            }
        }
    }
}
