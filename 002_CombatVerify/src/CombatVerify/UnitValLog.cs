/*
 * Builds a snapshot record of unit values: the type id followed by one five-value group per unit
 * from AddUnitData.
 */
using UnityEngine;

namespace CombatVerify
{
    public class UnitValLog : LogBase
    {
        public UnitValLog()
        {
            typeId = LOG_TYPE_UNIT_VALUE;
            mData.Add(typeId);
        }

        public void Init()
        {
            
        }

        /// <summary>
        /// Groups are positional, so cardId, pos, hp, shield and pow must stay in this order; two
        /// units give 1 + 10 = 11 entries.
        /// </summary>
        public void AddUnitData(int cardId, int pos, int hp, int shield, int pow)
        {
            mData.Add(cardId);
            mData.Add(pos);
            mData.Add(hp);
            mData.Add(shield);
            mData.Add(pow);
        }


        public override bool IsValid()
        {
            if (mData.Count <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
