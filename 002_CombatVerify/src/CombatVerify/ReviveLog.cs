/*
 * Records a unit revive as the type id followed by the reviver's position and hp, which Init
 * appends; LogManager opens it through CreateNewLog and fills it through CurReviveLog.
 */
using UnityEngine;

namespace CombatVerify
{
    public class ReviveLog : LogBase
    {
        public ReviveLog()
        {
            typeId = LOG_TYPE_UNIT_REVIVE;
            mData.Add(typeId);
        }

        public void Init(int reviverPos, int hp)
        {
            mData.Add(reviverPos);
            mData.Add(hp);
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
