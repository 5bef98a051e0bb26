/*
 * Collects what happened in one battle phase for a readable text log: the phase type, the cards
 * dealt and a list of entries. PrintLog writes one line for the phase name and one for the cards,
 * then appends each entry's own PrintLog output. It adds the text to NewLogManager.LogFileName in
 * the Windows editor or player. LogBase here is this namespace's own class, not the CombatVerify
 * one.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
namespace NewLog
{
    public class PhaseLog
    {
        public LogPhaseName PhaseType;
        public List<Poker> CardsHandout;
        public List<LogBase> LogList;
        /// <summary>
        /// Indexed by the integer value of LogPhaseName, so the enum order must match this array's
        /// order.
        /// </summary>
        public static string[] Phase_Name_Str = new string[] { "战斗开始", "玩家回合开始", "玩家出牌", "玩家士气技", "玩家宝物技", "玩家默认技", "玩家加士气", "敌人回合开始", "敌人出牌", "敌人士气技", "敌人宝物技", "敌人默认技", "敌人加士气" };
        /// <summary>
        /// Indexed by Poker.CardType, which must be 0 to 3.
        /// </summary>
        public string[] cardTypeName = new string[] { "剑牌", "弓牌", "杖牌", "书牌" };
        public PhaseLog(LogPhaseName name)
        {
            PhaseType = name;
            CardsHandout = new List<Poker>();
            LogList = new List<LogBase>();
        }
        public string printPhaseName()
        {
            return Phase_Name_Str[(int)PhaseType];
        }

        public string GetCardHandoutStr()
        {
            string ret = string.Empty;
            if (CardsHandout.Count > 0)
            {
                // Each card becomes a JSON-like object followed by a comma, all on one
                // tab-indented line; the doubled braces in the format emit literal braces.
                ret += "\t";
                foreach (Poker card in CardsHandout)
                {
                    ret += string.Format("{{\"花色\":{0}, \"点数\":{1}}},", cardTypeName[card.CardType], card.CardValue);
                }
                // With no cards the result is an empty string, so no blank line is printed.
                ret += "\r\n";
            }
            return ret;
        }

        public void PrintLog()
        {
            StringBuilder logStr = new StringBuilder();
            logStr.AppendFormat("{0}\r\n", printPhaseName());
            if (CardsHandout != null)
            {
                logStr.Append(GetCardHandoutStr());
            }
            if (LogList != null)
            {
                foreach (LogBase log in LogList)
                {
                    logStr.Append(log.PrintLog());
                }
            }
            // On other platforms the text is built but not written anywhere.
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                StreamWriter sw = new StreamWriter(NewLogManager.LogFileName, true, Encoding.UTF8);
                sw.Write(logStr);
                sw.Flush();
                sw.Close();
            }
        }
    }
    /// <summary>
    /// Base for phase entries; the default PrintLog returns an empty string, so an entry that does
    /// not override it adds nothing to the phase text.
    /// </summary>
    public class LogBase
    {
        public LogActionType LogType;
        public LogBase(LogActionType type)
        {
            LogType = type;
        }
        public virtual void PackLog()
        {
        }
        public virtual string PrintLog()
        {
            return string.Empty;
        }
    }
}
