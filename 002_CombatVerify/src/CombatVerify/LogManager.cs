/*
 * Singleton that collects one battle section's verification log as a list of integer arrays.
 * LogPhase appends fixed two-value phase markers, while CreateNewLog opens one record object at a
 * time; the caller fills it through the matching Cur* property. The open record is copied into the
 * list when the next log or phase begins or when EndCurLog is called. Each appended array is also
 * written as a JSON line to a debug file in the Windows editor or player. SectionStart resets
 * everything, and SectionEnd serializes the whole list to JSON, keeps it for GetVerifyLog, appends
 * it to the verify file and clears the list.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.IO;
using System.Text;

namespace CombatVerify
{
    public class LogManager
    {
        //新的标志位
        private const int LOG_TYPE_SECTION_START = 0;
        private const int LOG_TYPE_SECTION_TERM  = 1;
        private const int LOG_TYPE_BATTLE_START  = 2;
        private const int LOG_TYPE_BATTLE_TERM   = 3;
        private const int LOG_TYPE_HALF_ROUND_START  = 4;
        private const int LOG_TYPE_HALF_ROUND_TERM   = 5;

        //手牌逻辑
        private const int LOG_TYPE_ADD_CARD = 10;
        private const int LOG_TYPE_PLAY_CARD   = 11;

        //战斗逻辑
        private const int LOG_TYPE_UNIT_VALUE = 20;
        private const int LOG_TYPE_CAST_SKILL = 21;
        private const int LOG_TYPE_CAST_BUFF = 22;
        private const int LOG_TYPE_BUFF_EFFECT = 23;


        //上下限验证
        private const int POWER_ADD_MAX = 150; //攻击力生命增加值上限
        private const int HP_ADD_MAX = 15;

        private static LogManager sInstance;

        /// <summary>
        /// The single open record, null between records; opening another record or logging a phase
        /// first flushes this one.
        /// </summary>
        private LogBase mCurLog;

        private string mVerifyLog = string.Empty;
        public static string logDebugFile = "combatVerifydebug.txt";

        /// <summary>
        /// Battle counter within a section, reset to 1 on SectionStart and incremented after each
        /// BattleEnd marker.
        /// </summary>
        private int mBatId = 1;
        /// <summary>
        /// Tracks whose half-round is open, so BattleEnd knows which half-round end marker to
        /// write.
        /// </summary>
        private bool isPlayTurn = true;
        /// <summary>
        /// Every record of the current section in order; each entry is either one marker or one
        /// log's data array.
        /// </summary>
        private List<int[]> mData = new List<int[]>();

        private LogManager()
        {

        }

        /// <summary>
        /// Maps a board position to a log position: player units get Pos2Idx + 1 and enemy units
        /// Pos2Idx + 11, so if Pos2Idx returns 2 the result is 3 for the player and 13 for the
        /// enemy.
        /// </summary>
        public static int ConvertPos(Position pos, bool isPlayer)
        {
            if (isPlayer)
            {
                return PlayerModel.Pos2Idx(pos) + 1;
            }
            else
            {
                return PlayerModel.Pos2Idx(pos) + 11;
            }
        }

        
        public static LogManager Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new LogManager();
                }
                return sInstance;
            }
        }

        public static string LogFileName = "CombatVerify.txt";

        public string GetVerifyLog()
        {
            return mVerifyLog;
        }

        /// <summary>
        /// Each Cur* accessor returns null when no record is open or the open record is of another
        /// type, so callers must first open the matching LogType.
        /// </summary>
        public UnitValLog CurUnitValLog
        {
            get
            {
                return mCurLog as UnitValLog;
            }
        }

        public SkillLog CurSkillLog
        {
            get
            {
                return mCurLog as SkillLog;
            }
        }

        public BuffAppendLog CurBuffAppendLog
        {
            get
            {
                return mCurLog as BuffAppendLog;
            }
        }

        public BuffEffectlog CurBuffEffectlog
        {
            get
            {
                return mCurLog as BuffEffectlog;
            }
        }

        public ReviveLog CurReviveLog
        {
            get
            {
                return mCurLog as ReviveLog;
            }
        }

        public HandCardAddLog CurHCardAddLog
        {
            get
            {
                return mCurLog as HandCardAddLog;
            }
        }

        public HandCardPlayLog CurHCardPlayLog
        {
            get
            {
                return mCurLog as HandCardPlayLog;
            }
        }

        /// <summary>
        /// Writes the death record straight into the list without touching mCurLog, so it lands
        /// ahead of any record that is still open.
        /// </summary>
        public void AddDieLog(DieLog log)
        {
            if (log.IsValid())
            {
                int[] data = log.GetData().ToArray();
                addLogData(data);
            }
        }
        public void LogPhase(PhaseName phaseName)
        {
            // Any open record is flushed first so that its data precedes the phase marker; the
            // recursive calls below then find mCurLog null.
            if (mCurLog != null)
            {
                EndCurLog();
            }
            switch (phaseName)
            {
                case PhaseName.PlayerTurnStart:
                {
                    isPlayTurn = true;
                    // From the second turn on, the previous enemy half-round is closed before the
                    // player's opens, giving [5,1] then [4,0].
                    if (BattleController.Instance.BatTurnNum > 1)
                    {
                        LogPhase(PhaseName.EnemyTurnEnd);
                    }
                    addLogData(new int[] {LOG_TYPE_HALF_ROUND_START, 0});
                    break;
                }
                case PhaseName.PlayerTurnEnd:
                {                  
                    addLogData(new int[] {LOG_TYPE_HALF_ROUND_TERM, 0});
                    break;
                }
                case PhaseName.EnemyTurnStart:
                {
                    isPlayTurn = false;
                    // Closes the player's half-round first, so EnemyTurnStart emits [5,0] then
                    // [4,1].
                    LogPhase(PhaseName.PlayerTurnEnd);
                    addLogData(new int[] {LOG_TYPE_HALF_ROUND_START, 1});
                    break;
                }
                case PhaseName.EnemyTurnEnd:
                {
                    addLogData(new int[] {LOG_TYPE_HALF_ROUND_TERM, 1});
                    break;
                }
                case PhaseName.BattleStart:
                {
                    addLogData(new int[] {LOG_TYPE_BATTLE_START, mBatId});
                    break;
                }
                case PhaseName.BattleEnd:
                {
                    // Closes whichever half-round is open and then writes the battle end with the
                    // current id; for example, battle 1 ending in the enemy's turn writes [5,1]
                    // and [3,1] and leaves mBatId at 2.
                    if (isPlayTurn)
                    {
                        LogPhase(PhaseName.PlayerTurnEnd);
                    }
                    else
                    {
                        LogPhase(PhaseName.EnemyTurnEnd);
                    }                    
                    addLogData(new int[] { LOG_TYPE_BATTLE_TERM, mBatId });
                    mBatId++;
                    break;
                }
                case PhaseName.SectionStart:
                {
                    mBatId = 1;
                    // Clears both files and the record list before the new section's first marker,
                    // so nothing from an earlier section carries over.
                    ClearLogTxt();
                    ClearVerifyLog();
                    ClearWholeLogData();
                    if (mData.Count == 0)
                    {
                        //强制增加一个首个section开始标记
                        addLogData(new int[] { 0 });
                    }
                    break;
                }
                case PhaseName.SectionEnd:
                {
                    //增加section结束标示
                    addLogData(new int[] { 1 });
                    // Packing runs after the section end marker is added, so the serialized list
                    // includes that marker.
                    PackWholeLog();
                    break;
                }

            }
        }

        private void addLogData(int[] item)
        {
            // Stores the array and writes it as one JSON line to the debug file, for example [4,0]
            // followed by CRLF.
            mData.Add(item);
            AddLogTxt(LitJson.JsonMapper.ToJson(item)+"\r\n");
        }

        public void CreateNewLog(LogType lType)
        {
            if (mCurLog != null)
            {
                EndCurLog();
            }

            // A LogType value with no case below leaves mCurLog null after the flush above.
            switch (lType)
            {
            case LogType.UnitValLog:
                {
                    mCurLog = new UnitValLog();
                    break;
                }

            case LogType.SkillLog:
                {
                    mCurLog = new SkillLog();
                    break;
                }

            case LogType.BuffAppendLog:
                {
                    mCurLog = new BuffAppendLog();
                    break;
                }

            case LogType.BuffEffectlog:
                {
                    mCurLog = new BuffEffectlog();
                    break;
                }

            case LogType.ReviveLog:
                {
                    mCurLog = new ReviveLog();
                    break;
                }

            case LogType.HandAdd:
                {
                    mCurLog = new HandCardAddLog();
                    break;
                }
            case LogType.HandPlay:
                {
                    mCurLog = new HandCardPlayLog();
                    break;
                }
            }
        }

        public void EndCurLog()
        {
            // Precondition: mCurLog is not null. Invalid records are dropped. ToArray copies the
            // data, so the LogEnd clear below does not empty what was stored.
            if (mCurLog.IsValid())
            {
                int[] data = mCurLog.GetData().ToArray();
                addLogData(data);
            }
            mCurLog.LogEnd();
            mCurLog = null;
        }

        public void PackWholeLog()
        {
            // Serialization has to come before ClearWholeLogData, which empties the list being
            // serialized.
            string jsonString = JsonMapper.ToJson(mData);
            PackVerifyLog(jsonString);
            mVerifyLog = jsonString;
            ClearWholeLogData();
        }

        private void ClearWholeLogData()
        {
            mData.Clear();
            // Also resets the list's reserved capacity to 20 entries.
            mData.Capacity = LOG_TYPE_UNIT_VALUE;
        }

        /// <summary>
        /// Each file helper writes only in the Windows editor or player; on other platforms mData
        /// and mVerifyLog are still kept, but no file is touched.
        /// </summary>
        private void  ClearLogTxt()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // Opening without append truncates the file to empty.
                StreamWriter sw = new StreamWriter(logDebugFile, false, Encoding.UTF8);
                sw.Write(string.Empty);
                sw.Flush();
                sw.Close();
            }
        }

        private void AddLogTxt(string logStr)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                StreamWriter sw = new StreamWriter(logDebugFile, true, Encoding.UTF8);
                sw.Write(logStr);
                sw.Flush();
                sw.Close();
            }
        }

        private void ClearVerifyLog()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                StreamWriter sw = new StreamWriter(LogFileName, false, Encoding.UTF8);
                sw.Write(string.Empty);
                sw.Flush();
                sw.Close();
            }
        }

        private void PackVerifyLog(string logStr)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // Appends to the file that ClearVerifyLog truncated at SectionStart.
                StreamWriter sw = new StreamWriter(LogFileName, true, Encoding.UTF8);
                sw.Write(logStr);
                sw.Flush();
                sw.Close();
            }
        }

    }
}
