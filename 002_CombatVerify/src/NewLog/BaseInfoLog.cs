/*
 * Records a snapshot of each unit's index, base id, maximum health, starting power and current
 * values, and prints two indented lines per unit. NewLogManager creates it for the BaseInfo
 * action, and the caller fills baseInfoes directly.
 */
using System.Text;

namespace NewLog
{
    public class BaseInfoLog : LogBase
    {
        public class BaseInfo
        {
            public int TargetIdx;
            public int BaseId;
            public int BaseHp;
            public int BasePow;
            public int CurHp;
            public int CurPow;

            public BaseInfo(int targetIdx, int baseId, 
                int baseHp, int basePow,
                int curHp, int curPow)
            {
                TargetIdx = targetIdx;
                BaseId = baseId;
                BaseHp = baseHp;
                BasePow = basePow;
                CurHp = curHp;
                CurPow = curPow;
            }
        }


        /// <summary>
        /// Left null by the constructor; a null array prints as an empty string.
        /// </summary>
        public BaseInfo[] baseInfoes;
        public BaseInfoLog(LogActionType lType) : base(lType)
        {
        }

        public override string PrintLog()
        {
            StringBuilder log = new StringBuilder();
            if(baseInfoes != null)
            {
                foreach(BaseInfo bi in baseInfoes)
                {
                    // The name lookup returns an empty string when the base id is not in the unit
                    // table, so the line still prints with only the index.
                    log.AppendFormat("\t角色：{0} {1} 最大血量:{2}, 初始Power：{3}\r\n", NewLogManager.BaseId2CharName(bi.BaseId), bi.TargetIdx, bi.BaseHp, bi.BasePow);
                    log.AppendFormat("\t\t当前血量：{0}, 当前power：{1}\r\n", bi.CurHp, bi.CurPow);
                }
            }
            return log.ToString();
        }
    }

}
