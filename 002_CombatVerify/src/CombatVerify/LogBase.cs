/*
 * Base for the CombatVerify records: each subclass stores its type id as the first entry of mData
 * and appends positional integers after it.
 */
using System.Collections.Generic;

namespace CombatVerify
{
    public class LogBase
    {
        public const int LOG_TYPE_UNIT_VALUE =  20;
        public const int LOG_TYPE_CAST_SKILL =  21;
        public const int LOG_TYPE_CAST_BUFF =   22;
        public const int LOG_TYPE_BUFF_EFFECT = 23;
        public const int LOG_TYPE_UNIT_REVIVE = 24;
        public const int LOG_TYPE_UNIT_DIE =    25;

        //手牌逻辑
        public const int LOG_TYPE_ADD_CARD =    10;
        public const int LOG_TYPE_PLAY_CARD =   11;

        protected int typeId;

        protected List<int> mData = new List<int>();

        public LogBase()
        {
        }

        /// <summary>
        /// Returns the live list, not a copy; LogManager calls ToArray on it before LogEnd clears
        /// it.
        /// </summary>
        public List<int> GetData()
        {
            return mData;
        }

        public void LogEnd()
        {
            mData.Clear();
        }

        /// <summary>
        /// Defaults to false, so a bare LogBase is never written.
        /// </summary>
        public virtual bool IsValid()
        {
            return false;
        }
    }
}
