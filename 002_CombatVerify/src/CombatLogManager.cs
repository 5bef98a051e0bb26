/*
 * Records a combat as an ordered list of phase logs, where each phase holds either skill casts
 * (caster plus target entries carrying result type and parameter pairs) or a list of dealt cards.
 * CombatLogManager is a lazily created single instance. BeginLogPhase opens a phase and closes any
 * phase still open. A cast is recorded either step by step (NewSkillLog, then AddSkillCasterInfo
 * or SetCasterInfo, then AddSkillTargetInfo(es), then EndSkillLog) or in one call with
 * CreateSkillLog, and both forms need an open phase. Unit and card ids are read from the
 * BattleController grids at the moment of logging, so they reflect the board at that time.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One target cell on one side, plus the ordered result type and parameter pairs that a cast
/// produced on it.
/// </summary>
public class SkillTargetInfo
{
    private int mTargetUnitID;
    private int mTargetCardId;
    private bool mTargetIsPlayer;
    private Position mTarget;
    private List<AffectedAttribute> mAffectedAttributes = new List<AffectedAttribute>();

    /// <summary>
    /// The ids are read from the player grid when targetIsPlayer is true and from the enemy grid
    /// otherwise. They stay 0 when the position is invalid or the cell is empty, so build this
    /// while the unit is still on the board.
    /// </summary>
    public SkillTargetInfo( bool targetIsPlayer, Position targetPos )
    {
        mTargetIsPlayer = targetIsPlayer;
        mTarget         = targetPos;
        if( TargetPos.IsValid() )
        {
            UnitModel target = mTargetIsPlayer ? BattleController.Instance.PlayerUnits[TargetPos.row, TargetPos.column] : BattleController.Instance.EnemyUnits[TargetPos.row, TargetPos.column];
            if( target != null )
            {
                mTargetUnitID = target.UnitId;
                mTargetCardId = target.BaseCardId;
            }
        }
    }

    /// <summary>
    /// Same as the two-argument form, with the first result pair already added.
    /// </summary>
    public SkillTargetInfo( bool targetIsPlayer, Position targetPos, SKILL_RESULT_TYPE rtype, int p1 )
        : this( targetIsPlayer, targetPos )
    {
        AffectedAttributes.Add( new AffectedAttribute( rtype, p1 ) );
    }

    public int TargetUnitID
    {
        get { return mTargetUnitID; }
    }

    public int TargetCardID
    {
        get { return mTargetCardId; }
    }

    public bool TargetIsPlayer
    {
        get { return mTargetIsPlayer; }
    }

    public Position TargetPos
    {
        get { return mTarget; }
    }

    public List<AffectedAttribute> AffectedAttributes
    {
        get { return mAffectedAttributes; }
    }

    /// <summary>
    /// If dest is null, a new entry is made from src's side and position, so its ids are re-read
    /// from the grid now rather than copied from src. Only the listed result types are appended and
    /// every other type is skipped. The pairs go onto dest's existing list, so copying the same src
    /// twice appends them twice.
    /// </summary>
    public static void CopyUseful( SkillTargetInfo src, ref SkillTargetInfo dest )
    {
        if( dest == null )
        {
            dest = new SkillTargetInfo( src.TargetIsPlayer, src.TargetPos );
        }
        foreach( AffectedAttribute a in src.AffectedAttributes )
        {
            switch( a.ResultType )
            {
                case SKILL_RESULT_TYPE.HP:
                case SKILL_RESULT_TYPE.BUFF_HP:
                case SKILL_RESULT_TYPE.DIE:
                case SKILL_RESULT_TYPE.REVIVE:
                case SKILL_RESULT_TYPE.TRANSFORM:
                case SKILL_RESULT_TYPE.TRANSFORM_RECOVER:
                case SKILL_RESULT_TYPE.SUMMON:
                case SKILL_RESULT_TYPE.SUMMON_DISPEAR:
                case SKILL_RESULT_TYPE.CONFUSE_CONTROL:
                case SKILL_RESULT_TYPE.CONFUSE_RECOVER:
                case SKILL_RESULT_TYPE.AVOIDED:
                case SKILL_RESULT_TYPE.AOE_AVOIDED:
                case SKILL_RESULT_TYPE.CRITICAL_DAMAGE:
                case SKILL_RESULT_TYPE.CRITICAL_DAMAGE_RATE:
                case SKILL_RESULT_TYPE.ARMOUR_RESIST:
                case SKILL_RESULT_TYPE.DEFENCE_REDUCE:
                case SKILL_RESULT_TYPE.DAMAGE:
                case SKILL_RESULT_TYPE.ADD_SHIELD:
                case SKILL_RESULT_TYPE.LOST_SHIELD:
                case SKILL_RESULT_TYPE.AVOID_DIE:
                case SKILL_RESULT_TYPE.SUCK_BLOOD:
                case SKILL_RESULT_TYPE.REMEDY_VAL:
                case SKILL_RESULT_TYPE.BUFF_APPEND:
                case SKILL_RESULT_TYPE.BUFF_REMOVE:
                    dest.AddAffectAttribute( a.ResultType, a.Param1 );
                    break;
                default:
                    continue;
            }
        }
    }

    public void AddAffectAttribute( SKILL_RESULT_TYPE rtype, int param )
    {
        AffectedAttributes.Add( new AffectedAttribute( rtype, param ) );
    }

    /// <summary>
    /// Compares side, row, column and then the result pairs index by index. The ids are not
    /// compared, and the same pairs in a different order give false. This is an overload and does
    /// not override object.Equals, so collections using default equality ignore it.
    /// </summary>
    public bool Equals( SkillTargetInfo info )
    {
        if( info.TargetIsPlayer == this.TargetIsPlayer )
        {
            if( info.TargetPos.row == this.TargetPos.row )
            {
                if( info.TargetPos.column == this.TargetPos.column )
                {
                    if( info.AffectedAttributes.Count == this.AffectedAttributes.Count )
                    {
                        for( int i = 0; i < info.AffectedAttributes.Count; ++i )
                        {
                            if( info.AffectedAttributes[i].ResultType != this.AffectedAttributes[i].ResultType
                               || info.AffectedAttributes[i].Param1 != this.AffectedAttributes[i].Param1 )
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
        }
        return false;
    }
}

/// <summary>
/// Data for one cast. TargetInfos is filled by EndSkillLog or CreateSkillLog, already merged so
/// that each side and cell appears once.
/// </summary>
public class SkillLog
{
    public int          CasterUnitID;
    public int          CasterCardID;
    public int          SkillId;
    public bool         CasterIsPlayer;
    public Position     CasterPos;
    public SkillTargetInfo[] TargetInfos;
}

/// <summary>
/// A phase either lists skill casts or, when made by LogCardsHandout, carries CardsHandout.
/// CardsHandout stays null unless it is set.
/// </summary>
public class PhaseLog
{
    public PhaseLog( LogPhaseName type )
    {
        PhaseType = type;
        LogList = new List<SkillLog>();
    }

    public LogPhaseName PhaseType
    {
        get;
        set;
    }

    public List<Poker> CardsHandout
    {
        get;
        set;
    }

    public List<SkillLog>   LogList
    {
        get;
        set;
    }

    public bool IsEmpty()
    {
        return LogList.Count == 0;
    }

    /// <summary>
    /// Folds each run of adjacent casts that have the same skill id, caster side and caster
    /// position, and that EffectManager allows merging for, into the first cast of the run. The
    /// later casts' targets are appended to it. Example: casts skill 5, 5, 7, 5 by one caster
    /// become [5 with both target sets, 7, 5], because only the last kept cast is compared. Targets
    /// on the same cell are not merged again here.
    /// </summary>
    public void MergeRepeatSkill()
    {
        if( LogList.Count > 1 )
        {
            List<SkillLog> srcInfo = LogList;
            List<SkillLog> destInfo = new List<SkillLog>();
            destInfo.Add( srcInfo[0] );
            for( int i = 1; i < srcInfo.Count; ++i )
            {
                SkillLog curInfo = srcInfo[i];
                SkillLog destlog = destInfo[destInfo.Count - 1];
                if( EffectManager.Instance().ShouldMergeLog( curInfo.SkillId ) && 
                    curInfo.SkillId == destlog.SkillId &&
                    curInfo.CasterIsPlayer == destlog.CasterIsPlayer &&
                    curInfo.CasterPos == destlog.CasterPos )
                {
                    // The array grows by the incoming count and the new entries are copied in
                    // after the old ones. Example: 2 kept plus 3 incoming gives length 5, and the
                    // copy starts at index 2.
                    System.Array.Resize<SkillTargetInfo>( ref destlog.TargetInfos, destlog.TargetInfos.Length + curInfo.TargetInfos.Length );
                    Array.Copy( curInfo.TargetInfos, 0, destlog.TargetInfos, destlog.TargetInfos.Length - curInfo.TargetInfos.Length, curInfo.TargetInfos.Length );
                }
                else
                {
                    destInfo.Add( curInfo );
                }
            }
            LogList = destInfo;
        }
    }

    /// <summary>
    /// Writes one line per cast and one line per result pair of each target. Left marks the player
    /// side and Right marks the other side.
    /// </summary>
    public string GetSkillLogStr()
    {
        string str = string.Empty;
        foreach( SkillLog log in LogList )
        {
            str += string.Format( "Cast SkillId:{0:d}, Caster:[{1:d},{2:D},{3:s}]\n",
                log.SkillId, 
                log.CasterPos.row,
                log.CasterPos.column,
                log.CasterIsPlayer? "Left" : "Right" );

            foreach( SkillTargetInfo info in log.TargetInfos )
            {
                foreach( AffectedAttribute aAttr in info.AffectedAttributes )
                {
                    str += string.Format( "Target:[{0:d},{1:d},{2:s}]  Result:{3:s},{4:d}\n",
                        info.TargetPos.row,
                        info.TargetPos.column,
                        info.TargetIsPlayer ? "Left" : "Right",
                        aAttr.ResultType.ToString(),
                        aAttr.Param1 );
                }
            }
		}
		return str;

    }

    /// <summary>
    /// Builds a fragment such as "getCards":[{"type":1, "point":9},{...}] and drops the trailing
    /// comma. An empty list gives "getCards":[]. CardsHandout must not be null, which ToString
    /// checks first.
    /// </summary>
    public string GetCardHandoutStr()
    {
        string _hocStr = string.Empty;
        foreach( Poker poker in CardsHandout )
        {
            _hocStr += string.Format( "{{\"type\":{0:d}, \"point\":{1:d}}},", (int)poker.CardType, (int)poker.CardValue );
        }
        return string.Format( "\"getCards\":[{0:s}]", _hocStr.Length > 1 ? _hocStr.Substring( 0, _hocStr.Length - 1 ) : _hocStr );
    }

    public override string ToString()
    {
        return string.Format( "{0}{1}", GetSkillLogStr(), CardsHandout != null ? GetCardHandoutStr() : string.Empty );
    }
}

public class CombatLogManager
{
    #region Singleton
    private static CombatLogManager sInstance;

    private CombatLogManager() { }

    public static CombatLogManager Instance()
    {
        if( sInstance == null )
        {
            sInstance = new CombatLogManager();
        }
        return sInstance;
    }
    #endregion

    private bool                 lastWarOfSection;

    /// <summary>
    /// Finished phases in order. Handout phases are added here directly and do not pass through
    /// mCurPhaseLogs.
    /// </summary>
    private List<PhaseLog>       mCombatLog = new List<PhaseLog>();
    private PhaseLog             mCurPhaseLogs;
    private SkillLog             mCurSkillLog;
    /// <summary>
    /// Targets gathered between NewSkillLog and EndSkillLog, merged by side and cell only in
    /// EndSkillLog.
    /// </summary>
    private List<SkillTargetInfo>   mTmpTargetInfos = new List<SkillTargetInfo>();
    private CombatHpLog          mCombatHpLog = new CombatHpLog();
    private HalfTurnHpLog        mCurHalfHpTurn;

    public PhaseLog CurrentPhaseLog
    {
        get { return mCurPhaseLogs; }
    }

    public CombatHpLog MCombatHpLog
    {
        get { return mCombatHpLog; }
    }

    /// <summary>
    /// A phase still open is stored first, even if it holds no casts.
    /// </summary>
    public void BeginLogPhase( LogPhaseName phase )
    {
        if( mCurPhaseLogs != null )
        {
            EndLogPhase();
        }
        mCurPhaseLogs = new PhaseLog( phase );
    }

    /// <summary>
    /// Also drops a cast that was started but not finished, along with its gathered targets.
    /// </summary>
    public void EndLogPhase()
    {
        mCombatLog.Add( mCurPhaseLogs );
        mCurPhaseLogs = null;
        mCurSkillLog = null;
        mTmpTargetInfos.Clear();
    }

    /// <summary>
    /// Other phase names are ignored. Because the handout is added to the finished list at once, it
    /// comes before the phase that is open when it is logged.
    /// </summary>
    public void LogCardsHandout( LogPhaseName name, List<Poker> handout )
    {
        if( name == LogPhaseName.PlayerHandout || name == LogPhaseName.EnemyHandout )
        {
            PhaseLog log = new PhaseLog( name );
            log.CardsHandout = handout;
            mCombatLog.Add( log );
        }
    }

    /// <summary>
    /// Discards any targets left from an unfinished cast. The caster position stays invalid until
    /// AddSkillCasterInfo sets it.
    /// </summary>
    public void NewSkillLog( int skillId )
    {
        mCurSkillLog = new SkillLog();
        mCurSkillLog.SkillId = skillId;
        mCurSkillLog.CasterPos.MakeInvalid();
        mTmpTargetInfos.Clear();
    }

    /// <summary>
    /// Needs NewSkillLog first. Ids are set only when the position is valid and the cell holds a
    /// unit, so otherwise they stay 0.
    /// </summary>
    public void AddSkillCasterInfo( bool casterIsPlayer, Position caster )
    {
        mCurSkillLog.CasterIsPlayer = casterIsPlayer;
        mCurSkillLog.CasterPos = caster;
        if( caster.IsValid() )
        {
            UnitModel casterUnit = casterIsPlayer ? BattleController.Instance.PlayerUnits[caster.row, caster.column] : BattleController.Instance.EnemyUnits[caster.row, caster.column];
            if( casterUnit != null )
            {
                mCurSkillLog.CasterUnitID = casterUnit.UnitId;
                mCurSkillLog.CasterCardID = casterUnit.BaseCardId;
            }
        }
    }

    /// <summary>
    /// Sets the ids directly for casters not found on the grid. Note the order: card id first, then
    /// unit id.
    /// </summary>
    public void SetCasterInfo( int baseId, int id )
    {
        mCurSkillLog.CasterCardID = baseId;
        mCurSkillLog.CasterUnitID = id;
    }

    public void AddSkillTargetInfo( SkillTargetInfo targetInfo )
    {
        if( targetInfo == null )
        {
            UnityEngine.Debug.LogWarning( "Add NULL SkillTargetInfo" );
            return;
        }
        mTmpTargetInfos.Add( targetInfo );
    }

    public void AddSkillTargetInfoes( List<SkillTargetInfo> targetInfoes )
    {
        foreach( SkillTargetInfo sInfo in targetInfoes )
        {
            AddSkillTargetInfo( sInfo );
        }
    }

    /// <summary>
    /// Walks from the last entry down and merges each entry into the nearest earlier entry with the
    /// same side and position, then removes it. Because each merged entry is itself merged later,
    /// all duplicates end in the earliest one in order. Example: [P(0,1) HP -10, P(0,2) HP -5,
    /// P(0,1) BUFF_HP 3] becomes [P(0,1) HP -10 BUFF_HP 3, P(0,2) HP -5]. The caller's
    /// SkillTargetInfo objects are changed in place.
    /// </summary>
    public void EndSkillLog()
    {
        for( int i = mTmpTargetInfos.Count - 1; i >= 0; --i )
        {
            for( int j = i - 1; j >= 0; --j )
            {
                if( mTmpTargetInfos[j].TargetIsPlayer == mTmpTargetInfos[i].TargetIsPlayer
                    && mTmpTargetInfos[j].TargetPos == mTmpTargetInfos[i].TargetPos )
                {
                    foreach( AffectedAttribute attr in mTmpTargetInfos[i].AffectedAttributes )
                    {
                        mTmpTargetInfos[j].AffectedAttributes.Add( attr );
                    }
                    mTmpTargetInfos.RemoveAt( i );
                    break;
                }
            }
        }

        // A cast is stored only if it has at least one target, and storing it needs an open phase.
        if( mTmpTargetInfos.Count > 0 )
        {
            if(mCurSkillLog != null)
            {
                mCurSkillLog.TargetInfos = mTmpTargetInfos.ToArray();
                mCurPhaseLogs.LogList.Add( mCurSkillLog );
            }
            else
            {
                UnityEngine.Debug.LogWarning( "Log Fail, Please Call NewSkillLog Before EndSkillLog" );
            }
        }
        // Reset on every path, so the next cast must begin with NewSkillLog again.
        mCurSkillLog = null;
        mTmpTargetInfos.Clear();
    }

    /// <summary>
    /// One-call form that does not touch the step-by-step state. Target merging follows the same
    /// rule as EndSkillLog. When the caller passes an array, that array and its entries are changed
    /// in place.
    /// </summary>
    public void CreateSkillLog( int skillId, bool casterIsPlayer, Position caster, params SkillTargetInfo[] targetInfo )
    {
        if( targetInfo == null )
        {
            UnityEngine.Debug.LogWarning( "[targetInfo] is NULL" );
            return;
        }

        int newSize = targetInfo.Length;
        // Duplicates are merged into their earlier match and removed, shifting later entries
        // down, and the array is then cut down to newSize from the end.
        for( int i = targetInfo.Length - 1; i >= 0; --i )
        {
            for( int j = i - 1; j >= 0; --j )
            {
                if( targetInfo[j].TargetIsPlayer == targetInfo[i].TargetIsPlayer
                    && targetInfo[j].TargetPos == targetInfo[i].TargetPos )
                {
                    foreach( AffectedAttribute attr in targetInfo[i].AffectedAttributes )
                    {
                        targetInfo[j].AffectedAttributes.Add( attr );
                    }
                    // The count uses newSize, so entries already cut off are not shifted again.
                    // Example: length 4 with a duplicate at i=3 copies 0 items and gives newSize
                    // 3. A later duplicate at i=1 then copies 1 item from index 2 to 1 and gives
                    // newSize 2.
                    Array.Copy( targetInfo, i + 1, targetInfo, i, newSize - i - 1 );
                    --newSize;
                    break;
                }
            }
        }
        if( newSize != targetInfo.Length )
        {
            System.Array.Resize( ref targetInfo, newSize );
        }
        SkillLog curSkillLog = new SkillLog();
        curSkillLog.SkillId = skillId;
        curSkillLog.CasterIsPlayer = casterIsPlayer;
        curSkillLog.CasterPos = caster;
        // The caster ids are read only when its cell holds a unit, as in AddSkillCasterInfo.
        if( caster.IsValid() && ( casterIsPlayer ? BattleController.Instance.PlayerUnits[caster.row, caster.column] : BattleController.Instance.EnemyUnits[caster.row, caster.column] ) != null )
        {
            curSkillLog.CasterUnitID = casterIsPlayer ?
                BattleController.Instance.PlayerUnits[caster.row, caster.column].UnitId :
                BattleController.Instance.EnemyUnits[caster.row, caster.column].UnitId;
            curSkillLog.CasterCardID = casterIsPlayer ?
                BattleController.Instance.PlayerUnits[caster.row, caster.column].BaseCardId :
                BattleController.Instance.EnemyUnits[caster.row, caster.column].BaseCardId;
        }
        curSkillLog.TargetInfos = targetInfo;
        // Needs an open phase from BeginLogPhase.
        mCurPhaseLogs.LogList.Add( curSkillLog );
    }

    #region Output File
    /// <summary>
    /// Writes "card_unit":index pairs for living player units. Setting Length -= 1 drops the last
    /// comma when any unit is present.
    /// </summary>
    public string GetPlrUnitPosStr()
    {
        StringBuilder builder = new StringBuilder();
        // foreach over the two-dimensional grid visits cells row by row, which sets the key order.
        foreach( UnitModel unit in BattleController.Instance.PlayerUnits )
        {
            if( unit == null )
                continue;
            builder.AppendFormat( "\"{0:d}_{1:d}\":{2:d},", unit.BaseCardId, unit.UnitId, PlayerModel.Pos2Idx(unit.Position) );
        }
        if( builder.Length > 0 )
            builder.Length -= 1;
        return builder.ToString();
    }

    /// <summary>
    /// Same key format and order as GetPlrUnitPosStr, with the value being the unit's active skill
    /// Morale. Returns an empty string when no unit is present.
    /// </summary>
    public String GetPlrUnitActCdStr()
    {
        StringBuilder builder = new StringBuilder();
        foreach( UnitModel unit in BattleController.Instance.PlayerUnits )
        {
            if( unit == null )
                continue;
            builder.AppendFormat( "\"{0:d}_{1:d}\":{2:d},", unit.BaseCardId, unit.UnitId, unit.ActiveSkill.Morale );
        }
        if( builder.Length > 0 )
            builder.Length -= 1;
        return builder.ToString();
    }

    public string GetCombatLogStr()
    {
        StringBuilder builder = new StringBuilder();
        return builder.ToString();
    }

    /// <summary>
    /// Writes only in the Windows editor or player. It overwrites CombatLog2.txt in the working
    /// directory.
    /// </summary>
    public void saveLog2()
    {
        if( Application.platform == RuntimePlatform.WindowsEditor
           || Application.platform == RuntimePlatform.WindowsPlayer )
        {
            StreamWriter sw = new StreamWriter( "CombatLog2.txt", false, UTF8Encoding.UTF8 );
            sw.Write( GetCombatLogStr() );
            sw.Flush();
            sw.Close();
        }
    }

    public void SaveLog()
    {
    }

    /// <summary>
    /// After this, MCombatHpLog returns null. The open phase and any cast in progress are not
    /// reset.
    /// </summary>
    public void clearLogMsg()
    {
        mCombatLog.Clear();
        mCombatHpLog = null;
    }
    #endregion
}

public class CombatReporter
{
}
