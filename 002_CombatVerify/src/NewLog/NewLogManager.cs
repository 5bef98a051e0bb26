/*
 * A lazily created singleton that tracks the combat phase in progress and the single log entry
 * currently being built. Callers open a phase with BeginLogPhase and start each entry with
 * CreateNewLog, which packs and closes any unfinished entry. They fill the entry through the typed
 * Cur* accessors and close it with EndCurLog. EndLogPhase drops the phase, the current entry and
 * the morale log. Because starting a new phase or entry ends the previous one, at most one of each
 * is open.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;


namespace NewLog
{
    public class NewLogManager
    {
        public static NewLogManager Instance
        {
            get
            {
                if(sInstance == null)
                {
                    sInstance = new NewLogManager();
                }
                return sInstance;
            }
        }

        private static NewLogManager sInstance;

        /// <summary>
        /// Relative path, so it resolves against the process working directory.
        /// </summary>
        public static string LogFileName = "CombatLogdebug.txt";

        private NewLogManager()
        {
        }

        public PhaseLog CurPhaseLog
        {
            get
            {
                return mCurPhaseLogs;
            }
        }

        public SkillLog CurSkillLog
        {
            get
            {
                // The as cast returns null instead of throwing when mCurLog holds another log type
                // or nothing; the accessors below work the same way.
                return mCurLog as SkillLog;
            }
        }


        public RemoveBuffLog CurRemoveBuffLog
        {
            get
            {
                return mCurLog as RemoveBuffLog;
            }
        }

        public BuffRefreshLog CurBuffRefreshLog
        {
            get
            {
                return mCurLog as BuffRefreshLog;
            }
        }

        public SpecialBuffLog CurSpecialBuffLog
        {
            get
            {
                return mCurLog as SpecialBuffLog;
            }
        }

        public BaseInfoLog CurBaseInfoLog
        {
            get
            {
                return mCurLog as BaseInfoLog;
            }
        }

        PhaseLog mCurPhaseLogs;

        /// <summary>
        /// Shared by every Cur*Log accessor, so only one entry of any type is open at a time.
        /// </summary>
        LogBase mCurLog;

        #region 双引号

        public void newMoraleLog()
        {
            // The three lists are parallel: position i in each belongs to the same unit.
            morTargetIds = new List<int>();
            morTargetBaseIds = new List<int>();
            morMoraleAdds = new List<int>();
            CurMoraleLog = new MoraleLog(LogActionType.MoraleAdd);
        }

        public void addMoraleLog(int targetId, int baseId, int moraleAdd)
        {
        }

        public void endMoraleLog()
        {
            // Requires newMoraleLog first. The lists are null before it and after this call, so
            // each new/end pair is used once.
            CurMoraleLog.TargetIdx = morTargetIds.ToArray();
            CurMoraleLog.TargetBaseId = morTargetBaseIds.ToArray();
            CurMoraleLog.MoraleAdd = morMoraleAdds.ToArray();
            morTargetIds = null;
            morTargetBaseIds = null;
            morMoraleAdds = null;
        }

        public MoraleLog CurMoraleLog;

        List<int> morTargetIds;
        List<int> morTargetBaseIds;
        List<int> morMoraleAdds;

        #endregion

        public static string BaseId2CharName(int baseId)
        {
            DB_BaseUnit db;
            // Returns an empty string for an unknown base id instead of failing, so log lines
            // still print.
            if(!DBManager.Instance().FindBaseUnitData(baseId, out db))
            {
                return string.Empty;
            }
            return db.char_name;
        }

        #region 提供外部调用的接口
        public void BeginLogPhase(LogPhaseName phase)
        {
            // Opening a phase while one is open ends it first, which clears the current entry
            // without packing it.
            if(mCurPhaseLogs != null)
            {
                EndLogPhase();
            }
            // The log file is touched only on Windows editor or player builds, and only at
            // PreBattle.
            if(Application.platform == RuntimePlatform.WindowsEditor 
                || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if(phase == LogPhaseName.PreBattle)
                {
                    // Passing append false truncates the file, so each battle starts from an empty
                    // file.
                    StreamWriter log = new StreamWriter(LogFileName, false, Encoding.UTF8);
                    log.Write(string.Empty);
                    log.Flush();
                    log.Close();
                }
            }
            mCurPhaseLogs = new PhaseLog(phase);
        }

        public void EndLogPhase()
        {
            mCurPhaseLogs = null;
            mCurLog = null;
            CurMoraleLog = null;
        }

        /// <summary>
        /// 输出发牌的日志，比较特殊，这里拿出来单独做
        /// </summary>
        public void LogCardsHandout(LogPhaseName name, List<Poker> handout)
        {
            // Other phase names are ignored. The handout phase is opened, filled and closed in one
            // call, which also ends any phase that was already open.
            if(name == LogPhaseName.PlayerHandout || name == LogPhaseName.EnemyHandout)
            {
                BeginLogPhase(name);
                mCurPhaseLogs.CardsHandout = handout;
                EndLogPhase();
            }
        }
        #endregion

        #region tools

        public static int Pos2Idx(Position pos, bool isPlayer)
        {
            // Each column spans three rows. Column 1, row 2 gives 1*3+2+1 = 6 for the player side
            // and -6 for the enemy, so the sign marks the side and non-negative coordinates never
            // give 0.
            return isPlayer ? pos.column * 3 + pos.row + 1 : -(pos.column * 3 + pos.row + 1);
        }

        #endregion


        #region LogCreate
        public void CreateNewLog(LogActionType lType, params object[] args)
        {
            // Any entry still open is packed before it is replaced.
            if(mCurLog != null)
            {
                EndCurLog();
            }
            switch (lType)
            {
                case LogActionType.CastSkill:
                case LogActionType.TreasureSkill:
                    // args are unboxed in order: caster index, caster base id, is-player flag,
                    // skill id, and special buff type as an int. A short array or a differently
                    // boxed type throws.
                    mCurLog = new SkillLog(lType, (int)args[0], (int)args[1], (bool)args[2], (int)args[3], (SpecialBuffType)(int)args[4]);
                    break;
                case LogActionType.BuffRefresh:
                    mCurLog = new BuffRefreshLog(lType, (int)args[0], (int)args[1]);
                    break;
                case LogActionType.BuffRemove:
                    mCurLog = new RemoveBuffLog(lType, (int)args[0], (int)args[1], (int)args[2]);
                    break;
                case LogActionType.MoraleAdd:
                    mCurLog = new MoraleLog(lType);
                    break;
                case LogActionType.SpBuffAffect:
                    mCurLog = new SpecialBuffLog(lType, (int)args[0], (int)args[1], (int)args[2]);
                    break;
                case LogActionType.BaseInfo:
                    mCurLog = new BaseInfoLog(lType);
                    break;
                // Unknown types leave no current entry, because the previous one was already ended
                // above.
                default:
                    break;
            }
        }

        public void EndCurLog()
        {
            // Expects an open entry. PackLog turns the collected data into the arrays that
            // PrintLog reads.
            mCurLog.PackLog();
            mCurLog = null;
        }

        #endregion
    }
}
