/*
 * Logs a special buff taking effect on one unit, together with the attribute changes it produced.
 * NewLogManager creates it for SpBuffAffect with target index, target base id and buff id. The
 * caller sets the remaining fields afterwards, and PrintLog prints the buff's name followed by one
 * line per change.
 */
using System.Text;

namespace NewLog
{
    public class SpecialBuffLog : LogBase
    {
        public int BuffId;
        public int TargetIdx;
        public int TargetBaseId;
        public SpecialBuffType SpType;
        public AttributeChanged[] AttriChanged;

        public SpecialBuffLog(LogActionType type, int target, int targetBaseId, int bid) : base(type)
        {
            TargetIdx = target;
            TargetBaseId = targetBaseId;
            BuffId = bid;
        }

        public override string PrintLog()
        {
            StringBuilder log = new StringBuilder();
            DB_Buff db;
            // An unknown buff id yields an empty entry, which drops the attribute lines too.
            if(!DBManager.Instance().FindBuffData(BuffId, out db))
            {
                return string.Empty;
            }
            log.AppendFormat("\t角色：{0}附加的特殊buff：{1}起效\r\n", NewLogManager.BaseId2CharName(TargetBaseId), db.name);
            if(AttriChanged != null)
            {
                foreach(AttributeChanged ac in AttriChanged)
                {
                    // Each change renders through AttributeChanged.PrintLog as one indented line.
                    log.Append("\t\t" + ac.PrintLog() + "\r\n");
                }
            }
            return log.ToString();
        }
    }
}
