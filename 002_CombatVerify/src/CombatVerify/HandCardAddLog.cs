/*
 * Records cards added to a hand: the type id, the camp from Init, then one point and type pair per
 * card.
 */
using UnityEngine;

namespace CombatVerify
{
    public class HandCardAddLog : LogBase
    {
        public HandCardAddLog()
        {
            typeId = LOG_TYPE_ADD_CARD;
            mData.Add(typeId);
        }

        public void Init(CAMP camp)
        {
            mData.Add((int)camp);
        }

        public void AddHandData(int cardType, int cardPoint)
        {
            // Point is written before type, the reverse of the parameter order, so readers of the
            // record must expect point first.
            mData.Add(cardPoint);
            mData.Add(cardType);
        }

        public override bool IsValid()
        {
            // Count must exceed 2, so a record holding only the type id and camp is dropped.
            if (mData.Count <= 2)
            {
                return false;
            }
            return true;
        }
    }
}
