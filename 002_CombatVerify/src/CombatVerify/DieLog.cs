/*
 * Records a unit's death as the two-entry record of type id and position; both are added in the
 * constructor, so IsValid holds for every instance.
 */
using UnityEngine;

namespace CombatVerify
{
    public class DieLog : LogBase
    {
        public DieLog(int dierPos)
        {
            typeId = LOG_TYPE_UNIT_DIE;
            mData.Add(typeId);

            mData.Add(dierPos);
        }
        public override bool IsValid()
        {
            if (mData.Count <= 1)
            {
                return false;
            }
            return true;
        }
    }
}
