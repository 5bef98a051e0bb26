/*
 * Logs one buff's periodic tick on a single unit: the health, shield and morale changes it caused
 * and the turns left. The constructor fixes the target, SetLog fills in the rest afterwards, and
 * PrintLog looks the buff up by id to print its name.
 */
using System.Text;

namespace NewLog
{
    public class BuffRefreshLog : LogBase
    {
        public int TargetIdx;
        public int TargetBaseId;
        public int BuffId;
        public int HpChange;
        public int ShieldChange;
        /// <summary>
        /// Not set by SetLog; it stays 0 and prints as 0 unless the caller assigns it.
        /// </summary>
        public int MoraleAdd;
        public int BuffTurn;

        public BuffRefreshLog(LogActionType type, int targetIdx, int targetBaseId) : base(type)
        {
            TargetIdx = targetIdx;
            TargetBaseId = targetBaseId;
        }

        public void SetLog(int bid, int hpChange, int shieldChange, int turn)
        {
            BuffId = bid;
            HpChange = hpChange;
            ShieldChange = shieldChange;
            BuffTurn = turn;
        }

        public override string PrintLog()
        {
            StringBuilder log = new StringBuilder();
            DB_Buff db;
            // If the buff id is not in the buff table, the whole entry prints as empty, not just
            // the name.
            if(!DBManager.Instance().FindBuffData(BuffId, out db))
            {
                return string.Empty; 
            }
            log.AppendFormat("\t{0}刷新buff{1}, 剩余回合：{2}:\r\n", NewLogManager.BaseId2CharName(TargetBaseId), db.name, BuffTurn);
            log.AppendFormat("\t\t血量：{0}, 士气增加：{1}, 护盾：{2}\r\n", HpChange, MoraleAdd, ShieldChange);
            return log.ToString();
        }
    }
}
