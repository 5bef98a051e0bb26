/*
 * Holds two log entry types. RemoveBuffLog records one buff taken off a unit plus the attribute
 * changes the removal caused; SkillLog also keeps these as children built through
 * newRemoveBuffLog. MoraleLog records morale gains for several units at once, as three parallel
 * arrays that NewLogManager.endMoraleLog assigns.
 */
using System.Text;

namespace NewLog
{
    public class RemoveBuffLog : LogBase
    {
        public int TargetIdx;
        public int TargetBaseId;
        public int BuffId;
        /// <summary>
        /// Assigned by the caller; if it is null, only the header lines print.
        /// </summary>
        public AttributeChanged[] AttriChanged;
        public RemoveBuffLog(LogActionType type, int target, int targetBaseId, int bid) : base(type)
        {
            TargetIdx = target;
            TargetBaseId = targetBaseId;
            BuffId = bid;
        }

        public override string PrintLog()
        {
            StringBuilder log = new StringBuilder();
            DB_Buff db;
            if(!DBManager.Instance().FindBuffData(BuffId, out db))
            {
                // An unknown buff id suppresses the whole entry.
                return string.Empty;
            }
            log.AppendFormat("\t角色：{0}:\r\n", NewLogManager.BaseId2CharName(TargetBaseId));
            log.AppendFormat("\t移除buff：{0}", db.name);
            if(AttriChanged != null)
            {
                foreach(AttributeChanged ac in AttriChanged)
                {
                    log.Append("\t\t" + ac.PrintLog() + "\r\n");
                }
            }
            return log.ToString();
        }
    }

    public class MoraleLog : LogBase
    {
        /// <summary>
        /// Parallel arrays: index i of TargetIdx, TargetBaseId and MoraleAdd describes one unit, so
        /// all three need the same length.
        /// </summary>
        public int[] TargetIdx;
        public int[] TargetBaseId;
        public int[] MoraleAdd;
        public MoraleLog(LogActionType type) : base(type)
        {
            
        }

        public override string PrintLog()
        {
            StringBuilder log = new StringBuilder();
            // TargetIdx must be non-null. Only the base id's name and the morale gain are printed,
            // not the index.
            if(TargetIdx.Length > 0)
            {
                for(int i = 0; i < TargetIdx.Length; i++)
                {
                    log.AppendFormat("\t角色：{0}增加士气:{1}\r\n", NewLogManager.BaseId2CharName(TargetBaseId[i]), MoraleAdd[i]);
                }
            }
            return log.ToString();
        }
    }
}
