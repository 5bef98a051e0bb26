/*
 * Records cards played from a hand: the type id, the camp from Init, then one point and type pair
 * per card.
 */
using UnityEngine;

namespace CombatVerify
{
    public class HandCardPlayLog : LogBase
    {
        public HandCardPlayLog()
        {
            typeId = LOG_TYPE_PLAY_CARD;
            mData.Add(typeId);
        }

        public void Init(CAMP camp)
        {
            mData.Add((int)camp);
        }

        public void AddHandData(int cardType, int cardPoint)
        {
            // Point is stored before type, the reverse of the parameter order.
            mData.Add(cardPoint);
            mData.Add(cardType);
        }

        public override bool IsValid()
        {
            // A record with only the type id and camp (Count 2) is dropped.
            if (mData.Count <= 2)
            {
                return false;
            }
            return true;
        }
    }
}
