/*
 * Tracks HP for combat checks and takes snapshots of the battle setup. HalfTurnHpLog reads skill
 * logs, groups HP results by caster, and sums BUFF_HP results per target. Player units are keyed
 * "cardId_unitId" and enemy units by unit id, and they are written as JSON-like fragments with
 * "A-" and "D-" prefixes. CombatHpLog snapshots starting HP from the BattleController grids and
 * holds a list of HalfTurnHpLog. BatUserInfo fills six-slot unit and treasure arrays, either from
 * live models or from server formation data.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one HP result against a target. isPlayer is the target's side, and LossHp is the result's
/// Param1 with the sign it was logged with.
/// </summary>
public class LostHpInfo {
    public int CardId;
    public int UnitId;
    public int LossHp;
    public bool isPlayer;

    public LostHpInfo( int cardId, int unitId, int lossHp, bool isPlayer ) {
        this.CardId = cardId;
        this.UnitId = unitId;
        this.LossHp = lossHp;
        this.isPlayer = isPlayer;
    }
}

public class HalfTurnHpLog {
    /// <summary>
    /// Running BUFF_HP totals per player unit, keyed "cardId_unitId".
    /// </summary>
    private Dictionary<string, int> plrBuffChanges;
    /// <summary>
    /// Running BUFF_HP totals per enemy unit, keyed by unit id.
    /// </summary>
    private Dictionary<int, int> mstBuffChanges;
    private Dictionary<string, List<LostHpInfo>> plrAttackInfos; //CardId_UnitId, 
    private Dictionary<int, List<LostHpInfo>> mstAttackInfos; //UnitId,

    public HalfTurnHpLog() {
        plrBuffChanges = new Dictionary<string, int>();
        mstBuffChanges = new Dictionary<int, int>();
        plrAttackInfos = new Dictionary<string, List<LostHpInfo>>();
        mstAttackInfos = new Dictionary<int, List<LostHpInfo>>();
    }


    /// <summary>
    /// Key prefixes: A for the player side and D for the enemy side.
    /// </summary>
    private static string plrPre = "A";
    private static string mstPre = "D";

    /// <summary>
    /// A null list is ignored and null target entries are skipped. Only HP and BUFF_HP results are
    /// used. HP results are grouped under their caster, while BUFF_HP results are summed per target
    /// whatever the caster. Example: +5 and -2 on player card 10, unit 3 give "10_3" = 3. Feeding
    /// the same logs twice counts them twice.
    /// </summary>
    public void addHpLogInfo(List<SkillLog> SkillLogs) {
        if( null == SkillLogs ) {
            return;
        }
        foreach( var sl in SkillLogs ) {
            foreach( var sInfo in sl.TargetInfos ) {
                if( null == sInfo ) {
                    continue;
                }
                foreach( var aAttr in sInfo.AffectedAttributes ) {
                    if( aAttr.ResultType == SKILL_RESULT_TYPE.HP ) {
                        var lostHpInfo = new LostHpInfo( sInfo.TargetCardID, sInfo.TargetUnitID, aAttr.Param1, sInfo.TargetIsPlayer );
                        addAttackInfo( sl.CasterUnitID, sl.CasterCardID, lostHpInfo, sl.CasterIsPlayer );                        
                    } else if( aAttr.ResultType == SKILL_RESULT_TYPE.BUFF_HP ) {
                        if( sInfo.TargetIsPlayer ) {
                            addPlrBuffChanges( sInfo.TargetCardID, sInfo.TargetUnitID, aAttr.Param1 );
                        } else {
                            addMstBuffChanges( sInfo.TargetUnitID, aAttr.Param1 );
                        }
                    }
                }
            }
        }    
    }

    /// <summary>
    /// Note the order: unit id, then card id. Enemy casters are keyed by unit id alone, so enemy
    /// casters sharing a unit id share one list.
    /// </summary>
    public void addAttackInfo( int castUnitId, int castCardId, LostHpInfo lostHpInfo, bool isPlrAtt ) {
        if( isPlrAtt ) {
            string key = castCardId.ToString() + "_" + castUnitId.ToString();
            if( !plrAttackInfos.ContainsKey( key ) ) {
                plrAttackInfos.Add( key, new List<LostHpInfo>() );
            }
            plrAttackInfos[key].Add( lostHpInfo );
        } else {
            if( !mstAttackInfos.ContainsKey( castUnitId ) ) {
                mstAttackInfos.Add( castUnitId, new List<LostHpInfo>() );
            }
            mstAttackInfos[castUnitId].Add( lostHpInfo );
        }
    }

    /// <summary>
    /// A missing key starts at the first change, and later changes are added to it.
    /// </summary>
    public void addPlrBuffChanges( int cardId, int unitId, int hpChange ) {
        string key = cardId.ToString() + "_" + unitId.ToString();
        if( plrBuffChanges.ContainsKey( key ) ) {
            plrBuffChanges[key] += hpChange;
        } else {
            plrBuffChanges.Add( key, hpChange );
        }
    }

    public void addMstBuffChanges( int unitId, int hpChange ) {
        if( mstBuffChanges.ContainsKey( unitId ) ) {
            mstBuffChanges[unitId] += hpChange;
        } else {
            mstBuffChanges.Add( unitId, hpChange );
        }
    }


    /// <summary>
    /// Player casters come first, then enemy casters, for example
    /// "A-10_3":{"D-7":-20,"A-11_4":5},"D-7":{"A-10_3":-8}. The trailing comma of each group and of
    /// the whole string is trimmed, and no entries give an empty string.
    /// </summary>
    public string getSkillHpInfoStr() {
        string skillStr = string.Empty;        
        foreach( var aItem in plrAttackInfos ) {
            skillStr += string.Format( "\"{0:s}-{1:s}\":", plrPre, aItem.Key );
            skillStr += "{";
            foreach( var v in aItem.Value ) {
                if( v.isPlayer ) {
                    skillStr += "\"A-";
                    skillStr += string.Format( "{0:s}\":{1:d},", v.CardId.ToString() + "_" + v.UnitId.ToString(), v.LossHp ); ;
                } else {
                    skillStr += "\"D-";
                    skillStr += string.Format( "{0:d}\":{1:d},", v.UnitId, v.LossHp );
                }                
            }
            // Trimming here removes only this group's last comma, because the string ends in this
            // group's entries or in "{".
            skillStr = skillStr.TrimEnd( ',' );
            skillStr += "},";
        }
        foreach( var aItem in mstAttackInfos ) {
            skillStr += string.Format( "\"{0:s}-{1:d}\":", mstPre, aItem.Key );
            skillStr += "{";
            foreach( var v in aItem.Value ) {
                if( v.isPlayer ) {
                    skillStr += "\"A-";
                    skillStr += string.Format( "{0:s}\":{1:d},", v.CardId.ToString() + "_" + v.UnitId.ToString(), v.LossHp ); ;
                } else {
                    skillStr += "\"D-";
                    skillStr += string.Format( "{0:d}\":{1:d},", v.UnitId, v.LossHp );
                }
            }
            skillStr = skillStr.TrimEnd( ',' );
            skillStr += "},";
        }
        skillStr = skillStr.TrimEnd( ',' );
        return skillStr;
    }

    /// <summary>
    /// Always returns the wrapper, so no changes give "buffChanged":{}.
    /// </summary>
    public string getBuffHpInfo(){
        string buffStr = "\"buffChanged\":{";
        foreach( var item in plrBuffChanges ) {
            buffStr += string.Format( "\"{0:s}-{1:s}\":{2:d}", plrPre, item.Key, item.Value ) + ",";
        }
        foreach( var item in mstBuffChanges ) {
            buffStr += string.Format( "\"{0:s}-{1:d}\":{2:d}", mstPre, item.Key, item.Value ) + ",";
        }
        buffStr = buffStr.TrimEnd( ',' );
        buffStr += "}";

        return buffStr;
    }

    /// <summary>
    /// The buff fragment comes first. The skill fragment and its separating comma are added only
    /// when the skill fragment is not empty.
    /// </summary>
    public override string ToString()
    {
        string buffStr = getBuffHpInfo();    
        string skillStr = getSkillHpInfoStr();
        if( skillStr.Length > 0 ) {
            return buffStr + "," + skillStr;
        } else {
            return buffStr;
        }
    }
    
}

public class CombatHpLog {
    private List<int> plrInitHpLog;
    private List<int> mstInitHpLog;
    private List<HalfTurnHpLog> halfTurnHpLogs;
    public CombatHpLog() {
        plrInitHpLog = new List<int>();
        mstInitHpLog = new List<int>();
        halfTurnHpLogs = new List<HalfTurnHpLog>();
    }

    /// <summary>
    /// Flattens each living player unit into three values (card id, unit id, HP) and each living
    /// enemy unit into two values (unit id, HP), in row-by-row grid order. Values are appended, so
    /// calling this twice repeats them.
    /// </summary>
    public void getInitHp()  {
        foreach( UnitModel unit in BattleController.Instance.PlayerUnits ) {
            if( unit == null || unit.Dead )
                continue;

            plrInitHpLog.Add( unit.BaseCardId );
            plrInitHpLog.Add( unit.UnitId );
            plrInitHpLog.Add( unit.Hp );
        }

        foreach( UnitModel unit in BattleController.Instance.EnemyUnits ) {
            if( unit == null || unit.Dead )
                continue;
            mstInitHpLog.Add( unit.UnitId );
            mstInitHpLog.Add( unit.Hp );
        }
    }

    public List<HalfTurnHpLog> HalfTurnHpLogs {
        get { return halfTurnHpLogs;}
    }

    /// <summary>
    /// Reads in steps of 3 and 2 to match getInitHp, giving for example "A-10_3":500,"D-7":800 with
    /// no trailing comma.
    /// </summary>
    public string getInitHpStr()  {
        string str = string.Empty;
        for( int i = 0; i < plrInitHpLog.Count; i += 3 ) {
            str += "\"A-";
            str += string.Format( "{0:d}_{1:d}\":{2:d},",
                                  plrInitHpLog[i],  plrInitHpLog[i + 1], plrInitHpLog[i + 2] );
        }
        for( int i = 0; i < mstInitHpLog.Count; i += 2 ) {
            str += "\"D-";
            str += string.Format( "{0:d}\":{1:d},", mstInitHpLog[i], mstInitHpLog[i + 1] );
        }
        str = str.TrimEnd( ',' );
        return str;
    }

    public string BuildHpLogStr() {
        StringBuilder builder = new StringBuilder();
        return builder.ToString();
    }

    /// <summary>
    /// Writes only in the Windows editor or player. It overwrites CombatHpLog.txt in the working
    /// directory.
    /// </summary>
    public void saveLog()
    {
        if( Application.platform == RuntimePlatform.WindowsEditor
            ||Application.platform == RuntimePlatform.WindowsPlayer )
        {
            StreamWriter sw = new StreamWriter( "CombatHpLog.txt", false, UTF8Encoding.UTF8 );
            sw.Write( BuildHpLogStr() );
            sw.Flush();
            sw.Close();
        }
    }
}

/// <summary>
/// Each of the six unit slots and six treasure slots is either null or filled by a LoadConfig
/// overload. A slot that is not written keeps its earlier value.
/// </summary>
public class BatUserInfo
{
    public string UsrName;
    public int UsrLv;
    public int UsrId;
    public int UsrIconId;
    public float PvpWinRate;
    public UnitInfo[] BatUnits;
    public TreasureInfo[] Treasures;

    public BatUserInfo() : this( string.Empty, 0, 0, 0, 0 ) { }

    public BatUserInfo( string uname, int ulv, int uid, int iconId, float winRate )
    {
        UsrName = uname;
        UsrLv = ulv;
        UsrId = uid;
        UsrIconId = iconId;
        PvpWinRate = winRate;
        BatUnits = new UnitInfo[6];
        Treasures = new TreasureInfo[6];
    }

    /// <summary>
    /// Reads indices 0 to 5 directly, so each non-null array needs at least six entries. Array
    /// index i fills slot i.
    /// </summary>
    public void LoadConfig( UnitModel[] uArray, TreasureCard[] tArray )
    {
        if( uArray != null )
        {
            for( int i = 0; i < 6; ++i )
            {
                if( uArray[i] != null )
                {
                    BatUnits[i] = new UnitInfo( uArray[i].BaseCardId, uArray[i].Level, uArray[i].Hp, uArray[i].HpCorrect, uArray[i].Power, uArray[i].PowerCorrect, uArray[i].UType );
                }
            }
        }
        if( tArray != null )
        {
            for( int i = 0; i < 6; ++i )
            {
                if( tArray[i] != null )
                {
                    Treasures[i] = new TreasureInfo( tArray[i].BaseId, tArray[i].Level );
                }
            }
        }
    }

    /// <summary>
    /// Formation positions are 1-based, so position 1 fills slot 0. A treasure's slot is its
    /// database type rather than its place in the list. Treasures not found in the database are
    /// skipped, and for two treasures of one type the later one wins.
    /// </summary>
    public void LoadConfig( Pvp_GameEnter.nest_data.nest_formation[] fmt, Pvp_GameEnter.nest_data.nest_treasures[] treasure )
    {
        if( fmt != null )
        {
            foreach( var f in fmt )
            {
                if( f != null )
                {
                    BatUnits[f.position - 1] = new UnitInfo( f.base_card_id, f.level, f.hp, f.hpCorrect, f.power, f.powerCorrect, UnitType.Normal );
                }
            }
        }
        if( treasure != null )
        {
            foreach( var t in treasure )
            {
                DB_BaseTreasure dbTreasure;
                if( t != null && DBManager.Instance().FindBaseTreasureData( t.id, out dbTreasure ) )
                {
                    Treasures[dbTreasure.type] = new TreasureInfo( t.id, t.level );
                }
            }
        }
    }

    /// <summary>
    /// Same slot rules as the PvP overload, applied to friend army data.
    /// </summary>
    public void LoadConfig( Friend_Help.nest_data.nest_friendArmy.nest_formation[] fmt, Friend_Help.nest_data.nest_friendArmy.nest_treasures[] treasure )
    {
        if( fmt != null )
        {
            foreach( var f in fmt )
            {
                if( f != null )
                {
                    BatUnits[f.position - 1] = new UnitInfo( f.base_card_id, f.level, f.hp, f.hpCorrect, f.power, f.powerCorrect, UnitType.Normal );
                }
            }
        }
        if( treasure != null )
        {
            foreach( var t in treasure )
            {
                DB_BaseTreasure dbTreasure;
                if( t != null && DBManager.Instance().FindBaseTreasureData( t.id, out dbTreasure ) )
                {
                    Treasures[dbTreasure.type] = new TreasureInfo( t.id, t.level );
                }
            }
        }
    }

    /// <summary>
    /// Fills units only and leaves treasures as they were. A nonzero isBoss marks the unit as Boss.
    /// </summary>
    public void LoadConfig( Friend_Help.nest_data.nest_monsterArmy[] fmt )
    {
        if( fmt != null )
        {
            foreach( var f in fmt )
            {
                if( f != null )
                {
                    BatUnits[f.position - 1] = new UnitInfo( f.base_card_id, f.level, f.hp, f.hpCorrect, f.power, f.powerCorrect, f.isBoss != 0 ? UnitType.Boss : UnitType.Normal );
                }
            }
        }
    }

    /// <summary>
    /// Shows name, level and icon only, without id, win rate or slots.
    /// </summary>
    public override string ToString()
    {
        return string.Format("Name:{0} Lv:{1} Icon:{2}", UsrName, UsrLv, UsrIconId);
    }

    public class UnitInfo
    {
        public int BaseId;
        public int Lv;
        public int Hp;
        public int HpCorrect;
        public int Power;
        public int PowerCorrect;
        public UnitType UType;

        public UnitInfo()
        {
        }

        /// <summary>
        /// Builds a unit with both corrections set to 0.
        /// </summary>
        public UnitInfo( int bid, int lv, int hp, int pow, UnitType type )
            : this( bid, lv, hp, 0, pow, 0, type )
        { }

        public UnitInfo( int bid, int lv, int hp, int hpc, int pow, int powc, UnitType type )
        {
            BaseId = bid;
            Lv = lv;
            Hp = hp;
            HpCorrect = hpc;
            Power = pow;
            PowerCorrect = powc;
            UType = type;
        }

        public override string ToString()
        {
            return string.Format( "BId:{0} Lv:{1} Hp/Power:{2}-{3} Correct:{4}/{5} UnitType:{6}", BaseId, Lv, Hp, Power, HpCorrect, PowerCorrect, UType);
        }
    }

    public class TreasureInfo
    {
        public int BaseId;
        public int Lv;

        public TreasureInfo()
        {
        }

        public TreasureInfo( int bid, int lv )
        {
            BaseId = bid;
            Lv = lv;
        }
    }
}
