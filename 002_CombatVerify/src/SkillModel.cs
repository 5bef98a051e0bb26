/*
 * Runs one combat skill on 3-row by 2-column boards: it loads the skill's table row, picks target
 * cells, works out damage or healing, rolls success, dodge, crit and buff chances, and writes each
 * step to several combat logs. castSkill is the entry point and hands off to castSpecialSkill for
 * revive, summon, confusion, control and transform, or to castNormalSkill. castNormalSkill calls
 * getTargetPoses, which uses getFirstPos, getRangePoses and getGroupPoses; it then runs calEffect
 * and attack or remedy for each target, and after that appends up to two buffs. Morale and
 * cooldown share one pair of fields, so a full morale bar is the same as a cooldown of zero, which
 * checkCanCast tests. Every random roll comes from RandomMaker.SkillRand, so the order of the
 * rolls shapes the outcome.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.XPath;
using System.Xml.Serialization;
using UnityEngine;

using NewLog;

/// <summary>
/// Serializable so it can be saved with its unit. The ids, owner, counters and passive conditions
/// are stored. The two table rows are NonSerialized and are looked up again in
/// OnDeserializedMethod.
/// </summary>
[Serializable]
public class SkillModel
{
    
    /// <summary>
    /// Values of the table's attack_type. attack uses them to pick which resistance-ignore stat of
    /// the owner to apply, and MIX applies both.
    /// </summary>
    public const int ATTACK_TYPE_PHYSICAL = 0; 
    public const int ATTACK_TYPE_MAGIC = 1; 
    public const int ATTACK_TYPE_MIX = 2; 
    
    /// <summary>
    /// Values of the table's target_pos field, switched on in getTargetPoses. Some of these values
    /// are also compared elsewhere with the target field or with a buff's effect_type; for the
    /// target field, 1 selects the caster's own board.
    /// </summary>
    private const int TARGET_POS_INTEL = 0; 
    private const int TARGET_POS_SAMEROW_HEAD = 1; 
    private const int TARGET_POS_SAMEROW_ALL = 2; 
    private const int TARGET_POS_SAMECOL_ALL = 3; 
    private const int TARGET_POS_SELF_AS_FIRST = 4; 
    private const int TARGET_POS_RANODM = 5; 
    private const int TARGET_POS_SELF = 6; 
    private const int TARGET_POS_SAMEROW_TAIL = 7; 
    private const int TARGET_POS_LOW_HP = 8; 
    private const int TARGET_POS_LOW_HP_RATIO = 9; 
    private const int TARGET_POS_HIGH_POWER = 10; 
    private const int TARGET_POS_HEAD_COL = 11;
    private const int TARGET_POS_TAIL_COL = 12;
    private const int TARGET_POS_TAIL_COL_RAND = 13;
    
    /// <summary>
    /// Values of the table's target_range field, switched on in getRangePoses. calEffect tests
    /// THROUGH for compounding falloff, and castNormalSkill tests THROUGH, SPATTER and DELIVER to
    /// stop early on a missed first target.
    /// </summary>
    private const int TARGET_RANGE_ALL = 0;
    private const int TARGET_RANGE_ROW = 1; 
    private const int TARGET_RANGE_COL = 2; 
    private const int TARGET_RANGE_BIG_CROSS = 3; 
    private const int TARGET_RANGE_LITTLE_CROSS = 4; 
    private const int TARGET_RANGE_RECTANGLE = 5; 
    private const int TARGET_RANGE_THROUGH = 6; 
    private const int TARGET_RANGE_SPATTER = 7;
    private const int TARGET_RANGE_ONE = 8;
    private const int TARGET_RANGE_HORIZONTAL = 9;
    private const int TARGET_RANGE_PRICK = 10;
    private const int TARGET_RANGE_DELIVER = 11; 
    
    /// <summary>
    /// Values of the table's target_type field, used by getGroupPoses. TARGET_TYPE_ALL is also
    /// compared with the target field, where 0 selects the enemy board. BOW through SWORD match a
    /// unit whose CardType equals the value minus one.
    /// </summary>
    private const int TARGET_TYPE_ALL = 0; 
    private const int TARGET_TYPE_BOW = 1;
    private const int TARGET_TYPE_CANE = 2;
    private const int TARGET_TYPE_BOTTLE = 3;
    private const int TARGET_TYPE_SWORD = 4;
    private const int TARGET_TYPE_ROW_HEAD = 5;
    private const int TARGET_TYPE_ROW_TAIL = 6;
    
    /// <summary>
    /// Values of the table's random field for revive skills, read by getReviveTargets. 0 revives
    /// only the caster's own cell, 1 revives one random candidate, and 99 revives every candidate.
    /// </summary>
    private const int RANDOM_FOR_REVIVE_SELF = 0;
    private const int RANDOM_FOR_REVIVE_ONE = 1;
    private const int RANDOM_FOR_REVIVE_ALL = 99;

    /// <summary>
    /// Type codes for addMorale. With 0 the amount is HP lost and is scaled by max HP; with 1 it is
    /// added as it is.
    /// </summary>
    public const int ADD_MORALE_WHEN_LOST_HP = 0;
    public const int ADD_MORALE = 1;
    
    private int skillId;
    /// <summary>
    /// Starts as the skill row's type, and for card skills the card skill row's type replaces it.
    /// Code elsewhere tests raw values: 4 takes the treasure path, 0 and 1 can crit, 1 and 3 can be
    /// cast once the cooldown is done, and 2 skips success rolls.
    /// </summary>
    private int skillType;
    
    /// <summary>
    /// Card type parsed from a default skill's condition text. It stays 0 when parsing fails or
    /// when the skill is of another type.
    /// </summary>
    private int mDefaultSkillType;
    
    private UnitModel owner;
    
    /// <summary>
    /// cdTime and mMaxCD hold both the cooldown and the morale value. The CdTime setter keeps
    /// cdTime within 0..mMaxCD, and ResetCD writes the field directly.
    /// </summary>
    private int cdTime;
    private int mMaxCD;
    
    /// <summary>
    /// The table rows are not serialized; OnDeserializedMethod fetches them again by skillId.
    /// </summary>
    [NonSerialized]
    DB_Skill mSkillData;
    [NonSerialized]
    DB_CardSkill mCardSkillData;

    /// <summary>
    /// Integer conditions parsed from a passive skill's comma-separated condition text, exposed
    /// through PasSkillCondition.
    /// </summary>
    private List<int> mPasSkillCondition = new List<int>();

    /// <summary>
    /// Loads the skill row for skillId and prepares data for the skill's type. If no row is found
    /// nothing else is set: skillType stays 0 and mSkillData keeps its default, which later methods
    /// read directly.
    /// </summary>
    public SkillModel(int skillId, UnitModel owner)
    {
        this.owner = owner;
        this.skillId = skillId;
        if(DBManager.Instance().FindSkillData(skillId,out mSkillData))
        {
            skillType = mSkillData.type;
            
            // Default skills parse their condition into a card type, passive skills split it on
            // commas, card skills swap in the card skill row's type, and treasure skills keep the
            // base type. Example: the condition "3,x,5" on a passive skill gives [3, 5], because
            // pieces that fail int.TryParse are dropped.
            switch((SKILL_TYPE)mSkillData.type) 
            {
            case SKILL_TYPE.DEFAULT:
                int.TryParse(mSkillData.condition, out mDefaultSkillType);
                break;
            case SKILL_TYPE.ACTIVE:
                break;
            case SKILL_TYPE.PASSIVE:
                string[] pasSkillConditons = mSkillData.condition.Split(',');
                foreach(string cond in pasSkillConditons)
                {
                    int iCond;
                    if(cond != null && int.TryParse(cond, out iCond))
                    {
                        mPasSkillCondition.Add(iCond);
                    }
                }
                break;
            case SKILL_TYPE.CARD:
                // When the card row exists its type replaces skillType. When it doesn't, skillType
                // keeps the base row's type.
                if(DBManager.Instance().FindCardSkillData(skillId,out mCardSkillData))
                {
                    skillType = mCardSkillData.type;
                    return;
                }
                break;
            case SKILL_TYPE.TREASURE:
                return;
            default:
                GUIDebug.FormatLog("SKillID not Found: "+skillId);
                break;
            }     
        } 
    }
    
    /// <summary>
    /// Runs after deserialization to rebuild the NonSerialized rows. It repeats the constructor's
    /// type handling step for step, so the two should be changed together.
    /// </summary>
    [OnDeserialized()]
    internal void OnDeserializedMethod(StreamingContext context)
    {
        if(DBManager.Instance().FindSkillData(skillId,out mSkillData))
        {
            skillType = mSkillData.type;
            
            switch((SKILL_TYPE)mSkillData.type) 
            {
            case SKILL_TYPE.DEFAULT:
                int.TryParse(mSkillData.condition, out mDefaultSkillType);
                break;
            case SKILL_TYPE.ACTIVE:
                break;
            case SKILL_TYPE.PASSIVE:
                string[] pasSkillConditons = mSkillData.condition.Split(',');
                foreach(string cond in pasSkillConditons)
                {
                    int iCond;
                    if(cond != null && int.TryParse(cond, out iCond))
                    {
                        mPasSkillCondition.Add(iCond);
                    }
                }
                break;
            case SKILL_TYPE.CARD:
                if(DBManager.Instance().FindCardSkillData(skillId,out mCardSkillData))
                {
                    skillType = mCardSkillData.type;
                    return;
                }
                break;
            case SKILL_TYPE.TREASURE:
                return;
            default:
                GUIDebug.FormatLog("SKillID not Found: "+skillId);
                break;
            }   
        }
    }
    
    /// <summary>
    /// A display estimate of skill strength. It sums the flat and multiplier power bonuses from the
    /// skill's two buffs, then scales the owner's power. Example: power 100, buffs giving
    /// power_add_point 20 and power_add 0, and effect_param_ratio 2 give (100 + 20) * 1 * 2 = 240.
    /// A buff id with no row adds nothing. The sum 1 + powerAdd is integer arithmetic, so the
    /// multiplier moves in whole steps.
    /// </summary>
    public int getHarmView()
    {
        int powerAddPoint = 0; 
        int powerAdd = 0; 
        
        DB_Buff effectBuff;
        if(DBManager.Instance().FindBuffData(mSkillData.buff_id1, out effectBuff)){
            powerAddPoint += effectBuff.power_add_point;
            powerAdd += effectBuff.power_add;
        }

        if(DBManager.Instance().FindBuffData(mSkillData.buff_id2, out effectBuff)) {
            powerAddPoint += effectBuff.power_add_point;
            powerAdd += effectBuff.power_add;
        }
        
        return (int)((owner.Power + powerAddPoint) * (1 + powerAdd) * mSkillData.effect_param_ratio);
    }

    public void setOwner(UnitModel owner)
    {
        this.owner = owner;
    }
    
    public UnitModel getOwner()
    {
        return owner;
    }
    
    public DB_Skill GetSkillData()
    {
        return mSkillData;
    }
    
    public DB_CardSkill GetCardSkillData()
    {
        return mCardSkillData;
    }
    
    public int getDefSkillType()
    {
        return mDefaultSkillType;
    }
    
    /// <summary>
    /// Reports whether either of the skill's two buffs has the given effect_type. An id of 0 means
    /// no buff and is skipped. An id with no buff row is logged and counts as no match.
    /// getTargetPoses calls this with 20 to detect the mark buff.
    /// </summary>
    public bool checkIfSkillHasBuff(int buffTag){
        int[] checkArray = new int[2];
        checkArray[0] = mSkillData.buff_id1;
        checkArray[1] = mSkillData.buff_id2;
        foreach(int buffId in checkArray){
            if(buffId == 0)
                continue;
            
            DB_Buff buff;
            if(!DBManager.Instance().FindBuffData(buffId, out buff))
            {
                GUIDebug.FormatLog("Buff with Id {0} not found", buffId);
            }else{
                if(buff.effect_type == buffTag){
                    return true;
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Only skill types 1 and 3 can be cast here, and only when cdTime has reached 0. With the
    /// Morale mapping, that means morale equals MaxMorale.
    /// </summary>
    public bool checkCanCast()
    {
        if(skillType == 1 || skillType == 3)
        {
            if(cdTime <= 0)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// ratio is a percent. rand is drawn from 0 to 99, and the roll succeeds when ratio &gt; rand.
    /// Example: ratio 30 succeeds for rand 0..29, a 30% chance; a ratio of 100 or more always
    /// succeeds. When ratio is 0 or less, no number is drawn, rand stays 0 and the call fails after
    /// logging, so the random stream does not move.
    /// </summary>
    public bool checkSucRate(out int sucRate, out int rand)
    {
        sucRate = mSkillData.ratio;
        rand = 0;
        if(mSkillData.ratio > 0){
            rand = RandomMaker.SkillRand.Next(100);
            if(mSkillData.ratio > rand)
            {
                //Do follow Actions
                return true;
            }else{
                //if not do anything end it.
                return false;
            }
        }
        GUIDebug.Log(string.Format("skillID:{0} sucratio is zero",skillId));
        return false;
    }
    
    /// <summary>
    /// Returns the first live unit in a row, checking column 0 before column 1. It gives an invalid
    /// position when the row is outside 0..2 or holds no such unit. Only null and Dead are tested.
    /// </summary>
    private Position getFirstTargetARow(UnitModel[,] selectBoard, int checkRow)
    {
        // Building (4,4) and calling MakeInvalid gives the "not found" value that callers test
        // with IsValid.
        Position firstPos = new Position(4,4);
        firstPos.MakeInvalid();
        if(checkRow < 0 || checkRow > 2)
        {
            return firstPos;
        }
        for(int col=0; col<2; col++)
        {
            if(selectBoard[checkRow, col]!=null&&!selectBoard[checkRow, col].Dead)
            {
                firstPos.row = (byte)checkRow;
                firstPos.column = (byte)col;
                break;
            }              
        }
        return firstPos;
    }
    
    /// <summary>
    /// Chooses the anchor for TARGET_POS_INTEL. Against the enemy, a live marked enemy wins
    /// outright. Otherwise column 0 is searched before column 1, and within a column rows are tried
    /// by distance from the caster's row, above first. Example: a caster in row 2 tries rows 2, 2,
    /// 1, 3 (out of range) and 0 in column 0, then the same rows in column 1. Target values other
    /// than 0 and 1 return an invalid position.
    /// </summary>
    public Position getFirstPos(UnitModel[,] selfBoard, UnitModel [,] enemyBoard, bool isConfuse)
    {   //find first target according to position rule, not consider the dead
        Position firstPos = new Position(4,4);
        firstPos.MakeInvalid();
        Position selfPos = owner.Position;
        
        if(mSkillData.target == TARGET_TYPE_ALL) // find enemy
        {
            //find mark first
            UnitModel checkUnit;
            // isConfuse is not applied to this marked check, so a live marked enemy is returned
            // even during confusion.
            foreach( UnitModel unit in enemyBoard){
                if(unit != null) {
                    checkUnit = unit;
                    if(!checkUnit.Dead && checkUnit.GetUnitBuff().checkIsBeMarked())
                    {
                        return checkUnit.Position;    //find target, break
                    }  
                }
            }
            
            for(int col=0; col<2; col++)
            {
                int checkRow = -1;
                for(int off=0; off<3; off++)
                {
                    checkRow = selfPos.row-off;
                    if(checkRow>=0 && checkRow<3 && (enemyBoard[checkRow, col]!=null) && enemyBoard[checkRow, col].checkCharCanBeAttack())
                    {
                        // While confused, only sober units are taken. A non-sober unit makes the
                        // loop move on to the next offset.
                        if(isConfuse && !enemyBoard[checkRow, col].CheckCharSober())
                        {
                            continue;
                        }
                        firstPos.row = (byte)checkRow;
                        firstPos.column = (byte)col;
                        return firstPos;    //find target, break
                    }
                    checkRow = selfPos.row+off;
                    if(checkRow>=0 && checkRow<3 && (enemyBoard[checkRow, col]!=null) && enemyBoard[checkRow, col].checkCharCanBeAttack())
                    {
                        if(isConfuse && !enemyBoard[checkRow, col].CheckCharSober())
                        {
                            continue;
                        }
                        firstPos.row = (byte)checkRow;
                        firstPos.column = (byte)col;    
                        return firstPos;    //find target, break
                    }
                }
            }
        }else if(mSkillData.target == TARGET_TYPE_BOW) //find self
        {
            // The best ratio starts at 1.0 and the test is a strict less-than, so allies at full
            // HP are never chosen; if every live ally is at full HP the position stays invalid.
            // Example: allies at 800/1000 and 300/600 give 0.8 and 0.5, so the second one is
            // picked. On a tie the earlier unit in row-major order is kept.
            float prtHpRatio = 1.0f;
            for(int row=0; row<3; row++)
            {
                for(int col=0; col<2; col++)
                {
                    if(selfBoard[row, col] == null || selfBoard[row, col].Dead)
                    {
                        continue;
                    }
                    
                    float targetPrtHpRatio = (float)(selfBoard[row, col].Hp) / (float)(selfBoard[row, col].MaxHp);
                    if(targetPrtHpRatio < prtHpRatio){
                        prtHpRatio = targetPrtHpRatio;
                        firstPos.row = (byte)row;
                        firstPos.column = (byte)col;
                    }
                }
            }
            return firstPos;
        }
        
        return firstPos;
    }
    
    /// <summary>
    /// Expands an anchor into the area set by target_range. The anchor is always the first element,
    /// and TARGET_RANGE_ONE or an unknown range returns it alone. Only DELIVER looks at who stands
    /// in a cell; the other ranges add cells whether or not a unit is there, and castNormalSkill
    /// later drops empty or unattackable ones.
    /// </summary>
    public List<Position> getRangePoses(Position firstPos, UnitModel[,] selfBoard, UnitModel [,] enemyBoard)
    {   //find the range poses of firstPos, all return poses are not have dead units. //Note firstPos also need check if dead
        List<Position> rangePositionList = new List<Position>();
        rangePositionList.Add(firstPos);
        
        switch(mSkillData.target_range){
        // ALL adds every other cell of the grid, giving six positions in total.
        case TARGET_RANGE_ALL: //whole river
            for(int row=0; row<3; row++)
            {
                for(int col=0; col<2; col++)
                {
                    if(row!=firstPos.row || col!=firstPos.column){
                        Position posEffect; posEffect.row = (byte)row; posEffect.column = (byte)col;
                        rangePositionList.Add(posEffect);
                    }
                }
            }
            break;
            
        // ROW adds the other column of the anchor's row. COL, below, adds the other two rows of
        // the anchor's column.
        case TARGET_RANGE_ROW: //the row
            for(int col=0; col<2; col++)
            {
                if(col!=firstPos.column)
                {
                    Position posEffect = new Position(firstPos.row, (byte)col);
                    rangePositionList.Add(posEffect);
                }
            }
            break;
            
        case TARGET_RANGE_COL: //the col
            for(int row=0; row<3; row++)
            {
                if(row!=firstPos.row)
                {
                    Position posEffect = new Position((byte)row, firstPos.column);
                    rangePositionList.Add(posEffect);
                }
            }
            break;
            
        // LITTLE_CROSS and SPATTER add the orthogonal neighbours: the rows one above and one
        // below, then the columns one left and one right. Example: anchor (1,0) adds (0,0), (2,0)
        // and (1,1); column -1 fails the bounds test.
        case TARGET_RANGE_LITTLE_CROSS:
        case TARGET_RANGE_SPATTER:
            for(int row=firstPos.row-1; row<=firstPos.row+1; row++)
            {
                if(row>=0&&row<3)
                {
                    if(row == firstPos.row){
                        continue;
                    }
                    Position posEffect = new Position((byte)row, firstPos.column);
                    rangePositionList.Add(posEffect);
                }
            }
            for(int col=firstPos.column-1; col<=firstPos.column+1; col++)
            {
                if(col>=0&&col<3)
                {
                    if(col == firstPos.column){
                        continue;
                    }
                    Position posEffect = new Position(firstPos.row, (byte)col);
                    rangePositionList.Add(posEffect);
                }
            }
            break;
            
        // BIG_CROSS reaches up to two steps in each direction along the anchor's column and row.
        // Example: anchor (0,0) adds (1,0), (2,0) and (0,1).
        case TARGET_RANGE_BIG_CROSS:
            for(int row=firstPos.row-2; row<=firstPos.row+2; row++)
            {
                if(row>=0&&row<3)
                {
                    if(row == firstPos.row){
                        continue;
                    }
                    Position posEffect = new Position((byte)row, firstPos.column);
                    rangePositionList.Add(posEffect);
                }
            }
            for(int col=firstPos.column-2; col<=firstPos.column+2; col++)
            {
                if(col>=0&&col<3)
                {
                    if(col == firstPos.column){
                        continue;
                    }
                    Position posEffect = new Position(firstPos.row, (byte)col);
                    rangePositionList.Add(posEffect);
                }
            }
            break;
            
        // RECTANGLE adds every in-bounds cell of the 3 by 3 block around the anchor, except the
        // anchor itself. Example: anchor (0,0) adds (0,1), (1,0) and (1,1).
        case TARGET_RANGE_RECTANGLE:
            for(int row=firstPos.row-1; row<=firstPos.row+1; row++)
            {
                if(row<0 || row>2){
                    continue;
                }
                for(int col=firstPos.column-1; col<=firstPos.column+1; col++)
                {
                    if(col<0 || col>2){
                        continue;
                    }
                    if(row != firstPos.row || col != firstPos.column){
                        Position posEffect = new Position((byte)row, (byte)col);
                        rangePositionList.Add(posEffect);
                    }
                }
            }
            break;
            
        // THROUGH pierces behind the anchor along its row, and only for enemy-side skills. An
        // anchor in column 0 adds column 1; an anchor in column 1 adds nothing.
        case TARGET_RANGE_THROUGH:
            if(mSkillData.target == 0) //only enemy effect
            {
                for(int col=firstPos.column+1; col<2; col++)
                {
                    Position posEffect = new Position(firstPos.row, (byte)col);
                    rangePositionList.Add(posEffect);
                }
            }
            break;

        case TARGET_RANGE_ONE:
            break;
            
        // HORIZONTAL adds only the cells directly above and below the anchor in its column.
        case TARGET_RANGE_HORIZONTAL:
            for(int row=firstPos.row-1; row<=firstPos.row+1; row++)
            {
                if(row < 0 || row > 2 || row == firstPos.row){
                    continue;
                }
                Position pos = new Position((byte)row, firstPos.column);
                rangePositionList.Add(pos);
            }
            break;
            
        // PRICK adds the one cell behind the anchor in its row when the next column index is at
        // most 2.
        case TARGET_RANGE_PRICK:
            if(firstPos.column + 1 <= 2)
            {
                Position pos = new Position(firstPos.row,(byte)(firstPos.column + 1));
                rangePositionList.Add(pos);
            }
            break;
            
        // DELIVER chains to at most mSkillData.random more attackable units, and never more than
        // the side's useful unit count from BattleController. It first tries the cell behind the
        // anchor, then scans rings at grid distances 1 to 3 from the anchor.
        case TARGET_RANGE_DELIVER:
            int maxUnitCnt = mSkillData.random;
            int usefulUnitCnt = 0;
            UnitModel[,] unitBoard = null;
            if(mSkillData.target == 1)
            {
                usefulUnitCnt = BattleController.Instance.countUsefulUnit(owner.IsPlayer);
                unitBoard = selfBoard;
            }else if(mSkillData.target == 0){
                usefulUnitCnt = BattleController.Instance.countUsefulUnit(!owner.IsPlayer);
                unitBoard = enemyBoard;
            }
            // Example: random 4 with 3 useful units caps the chain at 3 added targets.
            maxUnitCnt = maxUnitCnt > usefulUnitCnt ? usefulUnitCnt : maxUnitCnt;
            
            int targetCount = 0;
            if(firstPos.column+1 < 2 && maxUnitCnt > 0)
            {
                Position posSameRow = new Position(firstPos.row,(byte)(firstPos.column+1));
                if(unitBoard[posSameRow.row,posSameRow.column] != null && unitBoard[posSameRow.row,posSameRow.column].checkCharCanBeAttack())
                {
                    rangePositionList.Add(posSameRow);
                    targetCount++;
                }
            }
            
            int dirOffset = 0;
            List<Position> posList = new List<Position>(4);
            // For each distance, rowOff runs from 0 up to offset and the column step is the
            // remainder, so the cells at that grid distance are listed. Example with offset 1:
            // rowOff 0 gives the cell in front (column minus 1), and rowOff 1 gives the cells
            // above and below. The cell behind at distance 1 is left out because it was already
            // tried.
            for (int offset = 1; offset <= 3 && targetCount < maxUnitCnt; offset++)
            {
                for(int rowOff = 0; rowOff <= offset && targetCount < maxUnitCnt; rowOff++)
                {
                    dirOffset = offset - rowOff;
                    if(rowOff == 0){
                        if(dirOffset == 0){
                            posList.Add(new Position((byte)(firstPos.row + rowOff), (byte)(firstPos.column + dirOffset)));
                        }
                        else if(dirOffset == 1){
                            posList.Add(new Position((byte)(firstPos.row + rowOff), (byte)(firstPos.column - dirOffset)));
                        }
                        else{
                            posList.Add(new Position((byte)(firstPos.row + rowOff), (byte)(firstPos.column + dirOffset)));
                            posList.Add(new Position((byte)(firstPos.row + rowOff), (byte)(firstPos.column - dirOffset)));
                        }
                    }else{
                        if(dirOffset == 0){
                            posList.Add(new Position((byte)(firstPos.row + rowOff), (byte)(firstPos.column + dirOffset)));
                            posList.Add(new Position((byte)(firstPos.row - rowOff), (byte)(firstPos.column + dirOffset)));
                        }else{
                            posList.Add(new Position((byte)(firstPos.row + rowOff), (byte)(firstPos.column + dirOffset)));
                            posList.Add(new Position((byte)(firstPos.row + rowOff), (byte)(firstPos.column - dirOffset)));
                            posList.Add(new Position((byte)(firstPos.row - rowOff), (byte)(firstPos.column + dirOffset)));
                            posList.Add(new Position((byte)(firstPos.row - rowOff), (byte)(firstPos.column - dirOffset)));
                        }
                    }
                    
                    // Candidates are tried in list order, and the scan stops once the cap is
                    // reached. Each position must pass IsValid before the board is read, because
                    // subtraction can take a coordinate below zero before the byte cast.
                    foreach(Position pos in posList)
                    {
                        if(targetCount >= maxUnitCnt)
                            break;
                        
                        if(pos.IsValid() && (unitBoard[pos.row, pos.column] != null) && unitBoard[pos.row, pos.column].checkCharCanBeAttack())
                        {
                            rangePositionList.Add(pos);
                            targetCount++;
                        }
                    }
                    
                    posList.Clear();
                }
            }
            
            break;
            
        default:
            break;
        }

        return rangePositionList;
    }
    
    /// <summary>
    /// Lists cells for group-wide targeting on the side chosen by target: 1 means own side, 0 means
    /// enemy side, and any other value gives an empty list. TARGET_POS_SELF_AS_FIRST uses it when
    /// target_range is 0.
    /// </summary>
    public List<Position> getGroupPoses(UnitModel[,] selfBoard, UnitModel[,] enemyBoard)
    {
        List<Position> GroupPosList = new List<Position>();
        
        UnitModel[,] checkBoard = null;
        if(mSkillData.target == TARGET_POS_SAMEROW_HEAD)
        {
            checkBoard = selfBoard;
        }else if(mSkillData.target == TARGET_TYPE_ALL)
        {
            checkBoard = enemyBoard;
        }else{
            return GroupPosList;
        }
        
        switch(mSkillData.target_type)
        {
        // target_type 0 lists all six cells without looking at who is in them; castNormalSkill
        // later drops the empty or unattackable ones.
        case TARGET_TYPE_ALL:  
            for(int row = 0; row < 3; row++)
            {
                for(int col = 0; col < 2; col++)
                {
                    Position pos = new Position((byte)row, (byte)col);
                    GroupPosList.Add(pos);
                }
            }
            break;
        // Types 1 to 4 pick live units still on the board whose CardType equals target_type minus
        // one. Example: target_type 3 selects units with CardType 2.
        case TARGET_TYPE_BOW:
        case TARGET_TYPE_CANE:
        case TARGET_TYPE_BOTTLE:
        case TARGET_TYPE_SWORD: 
            for(int row = 0; row < 3; row++)
            {
                for(int col = 0; col < 2; col++)
                {
                    if(checkBoard[row,col] != null && checkBoard[row,col].CardType == (mSkillData.target_type - 1) &&(!checkBoard[row,col].Dead) && !checkBoard[row,col].Leave)
                    {
                        Position pos = new Position((byte)row, (byte)col);
                        GroupPosList.Add(pos);
                    }
                }
            }
            break;
        // ROW_HEAD takes, for each row, the first live unit still on the board, starting from
        // column 0; ROW_TAIL starts from column 1. The break only leaves the column loop, so each
        // row yields at most one position.
        case TARGET_TYPE_ROW_HEAD:
            for(int row = 0; row < 3; row++)
            {
                for(int col = 0; col < 2; col++)
                {
                    if(checkBoard[row,col] != null && !checkBoard[row,col].Dead && !checkBoard[row,col].Leave)
                    {
                        Position pos = new Position((byte)row, (byte)col);
                        GroupPosList.Add(pos);
                        break;
                    }
                }
            }
            break;
        case TARGET_TYPE_ROW_TAIL:
            for(int row = 0; row < 3; row++)
            {
                for(int col = 2-1; col >= 0; col--)
                {
                    if(checkBoard[row,col] != null && !checkBoard[row,col].Dead && !checkBoard[row,col].Leave)
                    {
                        Position pos = new Position((byte)row, (byte)col);
                        GroupPosList.Add(pos);
                        break;
                    }
                }
            }
            break;
        default:
            break;
        }
        
        return GroupPosList;
    }
    
    /// <summary>
    /// Builds the final target list from target_pos, then drops each position that fails IsValid. A
    /// target other than 0 or 1 gives an empty list. Callers still check who occupies each cell,
    /// because branches such as SELF and the range expansions do not.
    /// </summary>
    public List<Position> getTargetPoses(UnitModel[,] selfBoard, UnitModel[,] enemyBoard, bool isConfuse)
    {   //get all poses that should be valid
        Position selfPos = owner.Position;
        List<Position> targetPosList = new List<Position>();
        
        UnitModel[,] checkBoard = null;
        if(mSkillData.target == TARGET_POS_SAMEROW_HEAD)
        {
            checkBoard = selfBoard;
        }else if(mSkillData.target == TARGET_TYPE_ALL)
        {
            checkBoard = enemyBoard;
        }else{
            return targetPosList;
        }
        
        bool bConfuse = false;
        if(isConfuse || checkIfSkillHasBuff(20)) //The following code ensure that at least 1 other opponent must be alive //20 == markBuff
        {
            // The side checked follows target: the caster's own side for 1, the enemy side
            // otherwise.
            bool bPlayer = mSkillData.target == TARGET_POS_SAMEROW_HEAD ? owner.IsPlayer : !owner.IsPlayer;
            int usefulUnitCnt = BattleController.Instance.countUsefulUnit(bPlayer);
            if(usefulUnitCnt <= 1)
            {
                return targetPosList;
            }
            
            // bConfuse makes TARGET_POS_INTEL return only the anchor with no area expansion. In
            // the RANDOM branch it only adds a log line when random asks for more than one target.
            bConfuse = true;
        }
        
        switch(mSkillData.target_pos)
        {
        case TARGET_POS_INTEL:
            // With bConfuse the anchor is added even when it is invalid; the IsValid filter at the
            // end removes it.
            Position firstPos = getFirstPos(selfBoard, enemyBoard, isConfuse);
            if(bConfuse)
            {
                targetPosList.Add(firstPos);
            }else if(firstPos.IsValid()){
                targetPosList = getRangePoses(firstPos, selfBoard, enemyBoard);
            }
            break;
        // SELF_AS_FIRST uses the caster's own cell as the anchor when a range is set, giving an
        // area centred on the caster. With range 0 it falls back to group targeting.
        case TARGET_POS_SELF_AS_FIRST:
            if(mSkillData.target_range > 0)
            {    
                targetPosList = getRangePoses(selfPos ,selfBoard, enemyBoard);
            }else{
                targetPosList = getGroupPoses(selfBoard, enemyBoard);
            }
            break;
        // SAMEROW_HEAD and SAMEROW_TAIL take the first living unit in the caster's row on the
        // checked board, scanning from column 0 or from column 1. While confused, non-sober units
        // are passed over.
        case TARGET_POS_SAMEROW_HEAD: 
            for(int col = 0; col < 2; col++)
            {
                if(checkBoard[selfPos.row,col]!=null && checkBoard[selfPos.row,col].CheckCharAlive())
                {
                    if(isConfuse && !checkBoard[selfPos.row, col].CheckCharSober())
                    {
                        continue;
                    }
                    Position newPos; newPos.row = selfPos.row; newPos.column = (byte)col;
                    targetPosList.Add(newPos);
                    break;
                }
            }
            break;
        case TARGET_POS_SAMEROW_TAIL:
            for(int col = 2-1; col >= 0; col--)
            {
                if(checkBoard[selfPos.row,col]!=null && checkBoard[selfPos.row,col].CheckCharAlive())
                {
                    if(isConfuse && !checkBoard[selfPos.row, col].CheckCharSober())
                    {
                        continue;
                    }
                    Position newPos; newPos.row = selfPos.row; newPos.column = (byte)col;
                    targetPosList.Add(newPos);
                    break;
                }
            }
            break;
        // SAMEROW_ALL takes every living unit in the caster's row and does not apply the confusion
        // filter.
        case TARGET_POS_SAMEROW_ALL: 
            for(int col = 0; col < 2; col++)
            {
                if(checkBoard[selfPos.row,col]!=null && checkBoard[selfPos.row,col].CheckCharAlive())  
                {
                    Position newPos; newPos.row = selfPos.row; newPos.column = (byte)col;
                    targetPosList.Add(newPos);
                }
            }
            break;
        // SAMECOL_ALL only adds cells for own-side skills; enemy-side skills get an empty list
        // here.
        case TARGET_POS_SAMECOL_ALL:  
            if(mSkillData.target == TARGET_POS_SAMEROW_HEAD){
                for(int row = 0; row < 3; row++)
                {
                    if(selfBoard[row,selfPos.column]!=null && selfBoard[row,selfPos.column].CheckCharAlive()) 
                    {
                        Position newPos; newPos.row = (byte)row; newPos.column = selfPos.column;
                        targetPosList.Add(newPos);
                    }
                }
            }
            break;
        case TARGET_POS_RANODM: 
            if(bConfuse && mSkillData.random > 1)
            {
                GUIDebug.Log(string.Format("confuse skill:{0} need choose only one oppenent", skillId));
            }
            
            // Cell indices 0..5 are drawn without replacement until random targets are found or
            // all six are tried; an empty or unattackable cell still uses up a draw. Example: with
            // random 2, drawing index 4 removes it from the pool, so the next Next call ranges
            // over the five left. PlayerModel.Idx2Pos maps each drawn index to a cell.
            int unitCount = 6; //total count
            int realTargetCnt = 0;
            List<int> selectPosIdList = new List<int>{0,1,2,3,4,5};
            
            for(int leftCount = unitCount; leftCount > 0 && realTargetCnt < mSkillData.random; leftCount--)
            {
                int selectPosIdIdx = RandomMaker.SkillRand.Next(leftCount);
                int selectedPosId = selectPosIdList[selectPosIdIdx];
                selectPosIdList.RemoveAt(selectPosIdIdx);
                Position targetPos = PlayerModel.Idx2Pos(selectedPosId);
                if(checkBoard[targetPos.row,targetPos.column] != null && checkBoard[targetPos.row,targetPos.column].checkCharCanBeAttack())
                {
                    if(isConfuse && !checkBoard[targetPos.row, targetPos.column].CheckCharSober())
                    {
                        continue;
                    }
                    targetPosList.Add(targetPos);
                    realTargetCnt++;
                }
            }
            break;
        case TARGET_POS_SELF:
            targetPosList.Add(new Position(selfPos.row, selfPos.column));
            break;
        // LOW_HP and LOW_HP_RATIO sort the live units of the checked board with the given
        // comparison and take them from the front; a random of 0 or less removes the cap. Units
        // that can't be attacked, or that aren't sober while confused, are skipped and not
        // counted.
        case TARGET_POS_LOW_HP:
            List<UnitModel> hpSortedUnitList = SortByAttri(checkBoard, UnitModel.CompareByHpValue);
            int targetCount = this.mSkillData.random;
            int realCount = 0;
            for(int i=0; i<hpSortedUnitList.Count && (targetCount > 0 ? realCount < targetCount : true); i++)
            {
                //Here do not check target type
                if(!hpSortedUnitList[i].checkCharCanBeAttack() || (isConfuse && !hpSortedUnitList[i].CheckCharSober()))
                    continue;
                
                targetPosList.Add(hpSortedUnitList[i].Position);
                realCount++;
            }
            break;
        case TARGET_POS_LOW_HP_RATIO:
            List<UnitModel> hpRatioSortedUnitList = SortByAttri(checkBoard, UnitModel.CompareByHpRatio);
            targetCount = this.mSkillData.random;
            realCount = 0;
            for(int i=0; i<hpRatioSortedUnitList.Count && (targetCount > 0 ? realCount < targetCount : true); i++)
            {
                //Here do not check target type
                if(!hpRatioSortedUnitList[i].checkCharCanBeAttack() || (isConfuse && !hpRatioSortedUnitList[i].CheckCharSober()))
                    continue;
                targetPosList.Add(hpRatioSortedUnitList[i].Position);
                realCount++;
            }
            break;
        // HIGH_POWER walks the same kind of sorted list from its end, so the units the comparison
        // places last are taken first.
        case TARGET_POS_HIGH_POWER:
            List<UnitModel> powerSortedUnitList = SortByAttri(checkBoard, UnitModel.CompareByPower);
            targetCount = this.mSkillData.random;
            realCount = 0;
            for(int i=powerSortedUnitList.Count-1; i>=0 && (targetCount > 0 ? realCount < targetCount : true); i--)
            {
                if(!powerSortedUnitList[i].checkCharCanBeAttack() || (isConfuse && !powerSortedUnitList[i].CheckCharSober()))
                    continue;
                    
                targetPosList.Add(powerSortedUnitList[i].Position);
                realCount++;
            }
            break;
        // Finds the first column, 0 before 1, holding an attackable unit (and a sober one if
        // confused), then targets every attackable unit in that column. The sober test is only
        // used to choose the column. Each break leaves the column loop, so the first match ends
        // the search.
        case TARGET_POS_HEAD_COL:
            int startCol=-1;
            for(int col=0; col<2; col++)
            {
                if(checkBoard[0,col]!=null && checkBoard[0,col].checkCharCanBeAttack()){
                    if(!isConfuse || checkBoard[0,col].CheckCharSober()){
                        startCol = col;
                        break;
                    }
                }
                if(checkBoard[1,col]!=null && checkBoard[1,col].checkCharCanBeAttack()){
                    if(!isConfuse || checkBoard[1,col].CheckCharSober()){
                        startCol = col;
                        break;
                    }
                }
                if(checkBoard[2,col]!=null && checkBoard[2,col].checkCharCanBeAttack()){
                    if(!isConfuse || checkBoard[2,col].CheckCharSober()){
                        startCol = col;
                        break;
                    }
                }
            }
            
            if(startCol >= 0){
                for(int row=0; row<3; row++)
                {
                    if(checkBoard[row,startCol] != null && checkBoard[row,startCol].checkCharCanBeAttack())
                    {
                        targetPosList.Add(new Position((byte)row,(byte)startCol));
                    }
                }
            }
            break;
        // TAIL_COL runs the same search from column 1 down to column 0.
        case TARGET_POS_TAIL_COL: 
            startCol=-1;
            for(int col=1; col>=0; col--)
            {
                if(checkBoard[0,col]!=null && checkBoard[0,col].checkCharCanBeAttack()){
                    if(!isConfuse || checkBoard[0,col].CheckCharSober()){
                        startCol = col;
                        break;
                    }
                }
                if(checkBoard[1,col]!=null && checkBoard[1,col].checkCharCanBeAttack()){
                    if(!isConfuse || checkBoard[1,col].CheckCharSober()){
                        startCol = col;
                        break;
                    }
                }
                if(checkBoard[2,col]!=null && checkBoard[2,col].checkCharCanBeAttack()){
                    if(!isConfuse || checkBoard[2,col].CheckCharSober()){
                        startCol = col;
                        break;
                    }
                }
            }
            
            if(startCol >= 0){
                for(int row=0; row<3; row++)
                {
                    if(checkBoard[row,startCol] != null && checkBoard[row,startCol].checkCharCanBeAttack())
                    {
                        targetPosList.Add(new Position((byte)row,(byte)startCol));
                    }
                }
            }
            break;
        // TAIL_COL_RAND chooses the column the same way, then picks random distinct units from it;
        // if random is at least the number found, all of them are taken. Example: with three units
        // and random 2, an index is drawn from 3 and removed, then another is drawn from 2.
        case TARGET_POS_TAIL_COL_RAND:
            startCol=-1;
            for(int col=1; col>=0; col--)
            {
                if(checkBoard[0,col]!=null && checkBoard[0,col].checkCharCanBeAttack()){
                    if(!isConfuse || checkBoard[0,col].CheckCharSober()){
                        startCol = col;
                        break;
                    }
                }
                if(checkBoard[1,col]!=null && checkBoard[1,col].checkCharCanBeAttack()){
                    if(!isConfuse || checkBoard[1,col].CheckCharSober()){
                        startCol = col;
                        break;
                    }
                }
                if(checkBoard[2,col]!=null && checkBoard[2,col].checkCharCanBeAttack()){
                    if(!isConfuse || checkBoard[2,col].CheckCharSober()){
                        startCol = col;
                        break;
                    }
                }
            }
            
            if(startCol >= 0){
                List<Position> allPos = new List<Position>();
                for(int row=0; row<3; row++)
                {
                    if(checkBoard[row,startCol] != null && checkBoard[row,startCol].checkCharCanBeAttack())
                    {
                        allPos.Add(new Position((byte)row,(byte)startCol));
                    }
                }
                
                int randPos = 0;
                if(mSkillData.random < allPos.Count){
                    for(int i=0; i<mSkillData.random; i++)
                    {
                        randPos = RandomMaker.SkillRand.Next(allPos.Count);
                        targetPosList.Add(allPos[randPos]);
                        allPos.RemoveAt(randPos);
                    }
                }else{
                    targetPosList.AddRange(allPos);
                }
            }
            
            break;
        default:
            break;
        }
        
        // The filter here removes anchors and expanded cells that never got a real board cell.
        List<Position> tmpPosList = new List<Position>();
        foreach(Position pos in targetPosList)
        {
            if(pos.IsValid())
                tmpPosList.Add(pos);
        }
        
        return tmpPosList;
    }
    
    /// <summary>
    /// Collects the units that aren't dead and sorts them with comp. List.Sort is not stable, so
    /// units that compare equal don't keep their board order.
    /// </summary>
    private List<UnitModel> SortByAttri(UnitModel[,] units, Comparison<UnitModel> comp)
    {
        List<UnitModel> unitList = new List<UnitModel>(6);
        foreach(UnitModel unit in units)
        {
            if(unit !=null && !unit.Dead)
            {
                unitList.Add(unit);
            }
        }
        unitList.Sort(comp);
        return unitList;
    }
    
    /// <summary>
    /// Gives the base amount of an effect as effect_param_ratio percent of a stat chosen by
    /// sourceType. 15 is the caster's power raised by its largest power buff; 12, 13 and 14 use the
    /// target's max, lost and current HP; 10 and 9 use the caster's lost and max HP. Any other
    /// sourceType gives 0. Example: sourceType 13, target at 700 of 1000 HP, ratio 50 gives 300 *
    /// 50 / 100 = 150.
    /// </summary>
    public static float CalEffectSource(UnitModel caster, UnitModel target, int sourceType, float effect_param_ratio)
    {
        float value = 0;

        switch(sourceType)
        {
        case 15://sourceType15 
            // The power bonus is turned into a percent of the caster's power and clamped, then
            // applied. Example: power 200 and a largest bonus of 50 give 25%; with ratio 100 the
            // value is 1.25 * 200 * 100 / 100 = 250.
            int maxPowerAdd = UnitBuff.getMaxPropAddByBuff(caster.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.powerAdd]);
            int powerMoreRatio = AttributeDef.checkLimit(17, (int)((float)maxPowerAdd/(float)caster.Power*100.0f));
            value = (100+powerMoreRatio)/100.0f*caster.Power*effect_param_ratio;
            break;
        case 12://sourceType12 : getMaxHp
            value = target.MaxHp*effect_param_ratio;
            break;
        case 13://sourceType13 : hp Lost
            value = (target.MaxHp - target.Hp)*effect_param_ratio;
            break;
        case 14://sourceType14 : hp current
            value = target.Hp*effect_param_ratio;
            break;
        case 10://sourceType10 resumed
            value = (caster.MaxHp - caster.Hp) * effect_param_ratio;
            break;
        case 9://sourceType9 resumed
            value = caster.MaxHp*effect_param_ratio;
            break;
        }

        return value/100.0f;
    }
    
    /// <summary>
    /// Computes the final effect amount on one target. Treasure skills (type 4) take
    /// effect_param_ratio percent of exParam. Other skills start from CalEffectSource, add the
    /// owner's effect bonuses minus the target's ignore values, apply falloff by effectDecLen, then
    /// apply the award bonus. originPower gets the result truncated to int.
    /// </summary>
    public float calEffect(UnitModel target, int effectDecLen, float exParam, out int originPower)
    {
        float attackPower = 0;
        originPower = 0;
        
        if(skillType == 4)//treasure
        {
            attackPower = exParam;
            attackPower = attackPower*(float)mSkillData.effect_param_ratio/100.0f;
        }else{
            attackPower = CalEffectSource(owner, target, mSkillData.effect_param_x, (float) mSkillData.effect_param_ratio);
            
            int attrAdd = 0;
            
            // Slot 5 and the slot for the skill's type are both summed, as a bonus on the owner
            // side and as a reduction on the target side. The net is clamped before use. Example:
            // a net of 30 scales the amount by 1.3, and a net of -20 by 0.8.
            attrAdd += (owner.GetUnitBuff().EffectAdd[5] + owner.GetUnitBuff().EffectAdd[mSkillData.type] + 
                        UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.EffectAddL[5]) + 
                        UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.EffectAddL[mSkillData.type])
                    );
            attrAdd -= (target.GetUnitBuff().EffectAddIngnore[5] + target.GetUnitBuff().EffectAddIngnore[mSkillData.type] + 
                        UnitBuff.getMaxPropAddByBuff(target.GetUnitBuff().TempBuffProp.EffectAddIngnoreL[5]) + 
                        UnitBuff.getMaxPropAddByBuff(target.GetUnitBuff().TempBuffProp.EffectAddIngnoreL[mSkillData.type])
                    );
            attrAdd = AttributeDef.checkLimit(22, attrAdd);

            attackPower *= (1.0f + attrAdd/100.0f);
            
            // For THROUGH skills falloff compounds for each earlier target: with dec_ratio 80, the
            // third target (effectDecLen 2) gets 0.8^2 = 0.64. Other ranges apply dec_ratio once
            // to every target after the first, giving 0.8. A dec_ratio of 0 turns falloff off.
            if(mSkillData.target_range == 6  && mSkillData.dec_ratio != 0)  //decline effec
            {
                attackPower = (float)(attackPower * System.Math.Pow(mSkillData.dec_ratio / 100.0f, effectDecLen));
            }
            else if(effectDecLen != 0 && mSkillData.dec_ratio != 0)
            {
                attackPower = attackPower * mSkillData.dec_ratio / 100.0f;
            }
            
            if(!owner.GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.no_award))
            {
                // exParam is multiplied by 100, then the owner's alterAward bonus is added and the
                // sum clamped to a percent. Example: exParam 0.2 with no bonus becomes 20 and
                // scales the amount by 1.2. A no_award flag on the owner skips this step.
                exParam = exParam * 100.0f + owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.alterAward) + 
                    UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.alterAward]);
                exParam = AttributeDef.checkLimit(16, (int)exParam);
                attackPower *= 1.0f + exParam/100.0f;
            }
        }
        
        originPower = (int)attackPower;
        
        return attackPower;
        
    }
    
    /// <summary>
    /// Applies a computed amount to one target and returns the display results. It covers the crit
    /// roll, HP loss through defence, removal of Buffs[3] on HP loss, lifesteal, bounce damage to
    /// the owner, the target's on-hit passive and morale gain. It also fills fields of the current
    /// target log, which castNormalSkill opens before calling it.
    /// </summary>
    public List<SkillTargetInfo> attack(UnitModel target, float attackPower)
    {
        List<SkillTargetInfo> rtnList = new List<SkillTargetInfo>();
        bool okForCritical = false;
        
        // Only skill types 0 and 1 can crit, and only with a positive amount; a crit multiplies
        // the amount by 1.5 before defence. Example: a clamped crit of 30 and a roll of 12 crit,
        // because 30 > 12.
        if(skillType == 0 || skillType == 1) //physic skill and defalut skill
        {
            if(attackPower > 0)
            {   //check if critical
                int critVal = owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.crit) + UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.crit])
                    - target.GetUnitBuff().GetValBuff(BUFF_MEMBERS.critIngnore) - UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.critIngnore]);
                critVal = AttributeDef.checkLimit(8, critVal);
                int critRand = RandomMaker.SkillRand.Next(100);
                
                NewLogManager.Instance.CurSkillLog.CurTargetLog.Crit = critVal;
                NewLogManager.Instance.CurSkillLog.CurTargetLog.CritRnd = critRand;
                
                if(critVal > critRand)
                {
                    attackPower *= 1.5f;
                    okForCritical = true;
                }
            }
        }

        UnitModel.HPLossInfo res;
        UnitModel.LogInfo log;
        
        // Treasure damage goes through lossLifeWithoutBounce with no defence ignore. Other skills
        // pass the owner's resistance-ignore for the attack type to calHpLoss.
        if(skillType == 4)
        {
            rtnList.AddRange(target.lossLifeWithoutBounce((int)attackPower, mSkillData.attack_type, out res, out log));
        }
        else
        {
            UnitModel.DefenceIngnore defIngnore = new UnitModel.DefenceIngnore(0,0);
            switch(mSkillData.attack_type)
            {
            case ATTACK_TYPE_PHYSICAL:
                defIngnore.phyResist = owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.phyResistIngnore) + UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.phyResistIngnore]);;
                break;
            case ATTACK_TYPE_MAGIC:
                defIngnore.spellResist = owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.spellResistIngnore) + UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.spellResistIngnore]);
                break;
            case ATTACK_TYPE_MIX:
                defIngnore.phyResist = owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.phyResistIngnore) + UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.phyResistIngnore]);
                defIngnore.spellResist = owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.spellResistIngnore) + UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.spellResistIngnore]);
                break;
            default:
                break;
            }
            
            rtnList.AddRange(target.calHpLoss((int)attackPower, mSkillData.attack_type, defIngnore, true, okForCritical, out res, out log)); 
        }
 
        // HP and shield changes are logged as negative numbers, as losses.
        NewLogManager.Instance.CurSkillLog.CurTargetLog.ShieldLost = -log.shieldLost;
        NewLogManager.Instance.CurSkillLog.CurTargetLog.DamageMagic = log.DamageMagic;
        NewLogManager.Instance.CurSkillLog.CurTargetLog.DamagePhysics = log.damagePhysics;
        
        // Lifesteal and buff stripping need HP loss or shield loss. On HP loss each buff in the
        // target's Buffs[3] is removed and logged, and the list is cleared after the loop so the
        // enumeration is not changed while it runs. castSpecialSkill puts control and confusion
        // buffs into Buffs[3], so damage removes them.
        if(res.defLoss > 0 || log.shieldLost > 0)
        {
            if(res.defLoss > 0){
                foreach(BuffModel buff in target.GetUnitBuff().Buffs[3]){
                    NewLogManager.Instance.CurSkillLog.newRemoveBuffLog(NewLogManager.Pos2Idx(target.Position, target.IsPlayer),
                        target.BaseCardId, buff.BuffId);
                    
                    List<AttributeChanged> curAttriChanged;
                    rtnList.AddRange(buff.removeBuff(true, out curAttriChanged));
                    target.GetUnitBuff().buffValManager.DelBuff(buff.GetBuffData().effect_type);

                    NewLogManager.Instance.CurSkillLog.curRemoveBuffLog.AttriChanged = curAttriChanged.ToArray();
                    NewLogManager.Instance.CurSkillLog.endRemoveBuffLog();                    
                }
                target.GetUnitBuff().Buffs[3].Clear();
            }

            
            // The lifesteal percent is the owner's suckBlood plus the skill's self_ratio, clamped.
            // Example: 300 HP and 100 shield lost at 25% give (300 + 100) * 25 / 100 = 100 HP back
            // to the owner, and the HP addHp reports is logged.
            int selfAddRatio = owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.suckBlood) + UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.suckBlood]);
            selfAddRatio += mSkillData.self_ratio;
            selfAddRatio = AttributeDef.checkLimit(2, selfAddRatio);            
            if(selfAddRatio > 0)
            {
                int resumedHp = (int)((res.defLoss + log.shieldLost) * selfAddRatio/100.0f);
                int tmpStolenHP = 0;
                rtnList.AddRange(owner.addHp(resumedHp, out tmpStolenHP));
                NewLogManager.Instance.CurSkillLog.CurTargetLog.HpSteal = tmpStolenHP;
            }
        }

        // A positive attrLoss from the hit is bounced back to the owner without further bounce,
        // and the owner gains morale from the HP it lost. Treasure hits skip this.
        if(skillType != 4)
        {
            if(res.attrLoss > 0)
            {
                UnitModel.HPLossInfo tmp;
                UnitModel.LogInfo logTmp;
                rtnList.AddRange(owner.lossLifeWithoutBounce(res.attrLoss, mSkillData.attack_type, out tmp, out logTmp));
                
                NewLogManager.Instance.CurSkillLog.CurTargetLog.BounceHp = -tmp.defLoss;
                NewLogManager.Instance.CurSkillLog.CurTargetLog.BounceShield = -logTmp.shieldLost;

                if(owner.ActiveSkill != null)
                {
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.BounceMorale = owner.ActiveSkill.addMorale(tmp.defLoss, ADD_MORALE_WHEN_LOST_HP);
                }
            }
        }

        // canCastPasSkl is cleared after one on-hit passive check, so the target reacts once until
        // that flag is set again. A target at 0 HP does not react and keeps the flag.
        if(target.GetUnitBuff().canCastPasSkl)
        {
            if(target.Hp>0)
            { //check if the hurted target has a passive skill
                target.CheckBeAttackPasSkill(owner.CardType, skillType);
                target.GetUnitBuff().canCastPasSkl = false;
            }
        }
        
        // The extra critical entry is added only when HP was actually lost; a crit fully absorbed
        // by shield adds none.
        if(okForCritical && res.defLoss > 0){
            rtnList.Add(new SkillTargetInfo(target.IsPlayer, target.Position, SKILL_RESULT_TYPE.CRITICAL_DAMAGE, -res.defLoss));
        }

        NewLogManager.Instance.CurSkillLog.CurTargetLog.HpChange = -res.defLoss;
        // The target gains morale from the HP it lost, using addMorale's HP-percent rule.
        if(target.ActiveSkill != null)
        {
            NewLogManager.Instance.CurSkillLog.CurTargetLog.MoraleAdd = target.ActiveSkill.addMorale(res.defLoss, ADD_MORALE_WHEN_LOST_HP);
        }
        
        return rtnList;
    }
    
    /// <summary>
    /// Heals target by remedyPower raised by the target's clamped recoverAdd percent. Example:
    /// power 200 with recoverAdd 50 heals 300. isHealSuc is true only when the target was below max
    /// HP, though addHp still runs for a target at full HP. The skillType parameter, not the field,
    /// goes to the RECOVER passive check. A heal of 0 or less does nothing.
    /// </summary>
    public List<SkillTargetInfo> remedy(UnitModel target, float remedyPower, int skillType, out bool isHealSuc)
    {
        isHealSuc = false;
        List<SkillTargetInfo> rtnList = new List<SkillTargetInfo>();
        float remedyEffect = 0;
        remedyEffect = target.GetUnitBuff().GetValBuff(BUFF_MEMBERS.recoverAdd) + UnitBuff.getMaxPropAddByBuff(target.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.recoverAdd]);
        remedyEffect = AttributeDef.checkLimit(0, (int)remedyEffect);
        remedyEffect /= 100.0f;
        int resumedHp = (int)(remedyPower * (1.0f + remedyEffect));
        if(resumedHp > 0)
        {
            if(target.Hp < target.MaxHp)
            {
                isHealSuc = true;
            }
            
            int tmpStolenHP = 0;
            rtnList.AddRange(target.addHp(resumedHp, out tmpStolenHP));
            
            NewLogManager.Instance.CurSkillLog.CurTargetLog.HpChange = tmpStolenHP;
            
            target.shouldUsePasSkill("RECOVER", skillType);
        }
        
        return rtnList;
    }
    
    /// <summary>
    /// Lists the units of the given board that can be revived, then narrows the list by
    /// mSkillData.random. For 0 only the owner's own cell is used, when it holds a unit, whether or
    /// not that unit passed CheckCanRevive; a treasure skill with 0 only logs an error and keeps
    /// the full list. For 1 one candidate is picked at random; 99 or any other value keeps all.
    /// </summary>
    private List<Position> getReviveTargets(UnitModel[,] effectPart)
    {
        List<Position> targetsList = new List<Position>();
        
        foreach(UnitModel unit in effectPart)
        {
            if(unit != null && unit.CheckCanRevive())
            {
                targetsList.Add(unit.Position);
            }
        }
        
        switch(mSkillData.random)
        {
        case RANDOM_FOR_REVIVE_SELF:
            if(skillType == 4){
                GUIDebug.LogError("treasure skill can not revive itself");
            }else{
                targetsList.Clear();
                if(effectPart[owner.Position.row,owner.Position.column] != null)
                    targetsList.Add(owner.Position);
            }
            break;
        case RANDOM_FOR_REVIVE_ONE:
            if(targetsList.Count > 0){
                int randIdx = RandomMaker.SkillRand.Next(targetsList.Count);
                Position tmp = targetsList[randIdx];
                targetsList.Clear();
                targetsList.Add(tmp);
            }
            break;
        case RANDOM_FOR_REVIVE_ALL:
            break;
        default:
            break;
        }
        
        return targetsList;
    }
    
    /// <summary>
    /// A cell can take a new unit when it is empty, or when it holds a dead unit that has not left.
    /// The dead copies left by confusion or control are marked Leave, so those cells stay taken.
    /// </summary>
    public bool checkPosCanBeUse(UnitModel[,] Board, Position pos)
    {
        if(Board[pos.row, pos.column] == null || (Board[pos.row, pos.column].Dead && !Board[pos.row, pos.column].Leave))
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Scans column by column, rows 0 to 2 in each, and returns the first usable cell, or an
    /// invalid position. Example: with (0,0) alive and (1,0) empty it returns (1,0) before looking
    /// at column 1.
    /// </summary>
    private Position getEmptyPosition(UnitModel[,] effectPart)
    {
        Position returnPos = new Position(4,4);
        returnPos.MakeInvalid();
        
        for(int col=0; col<2; col++)
        {   //by default, from 0 to 5
            for(int row=0; row<3; row++)
            {
                returnPos.row = (byte)row;
                returnPos.column = (byte)col;
                if(checkPosCanBeUse(effectPart, returnPos))
                {
                    return returnPos;
                }
            }
        }
        
        returnPos.MakeInvalid();
        return returnPos;
    }
    
    /// <summary>
    /// Runs revive, summon, confusion, control and transform skills. Returns -1 for a table error,
    /// a failed success roll or a resisted buff; -2 when there is no valid target or free cell; and
    /// 0 otherwise. buff_id1 must name a buff whose effect_type fits the special type.
    /// </summary>
    private int castSpecialSkill(UnitModel[,] selfBoard, UnitModel[,] enemyBoard)
    {
        CombatLogManager.Instance().NewSkillLog(skillId);
        CombatLogManager.Instance().AddSkillCasterInfo(owner.IsPlayer, owner.Position);
        
        SkillTargetInfo skillTarget = null;
        // summonerCard is set only by the summon branch, so that branch's passives run after the
        // skill log ends.
        UnitModel summonerCard = null;
        
        if(mSkillData.buff_id1 == 0)
        {
            GUIDebug.FormatLog("special skill {0} buff_id cant be 0", skillId);
            CombatLogManager.Instance().EndSkillLog();
            return -1;
        }

        DB_Buff buff;
        if(!DBManager.Instance().FindBuffData(mSkillData.buff_id1, out buff))
        {
            GUIDebug.FormatLog("Buff with Id {0} not found", mSkillData.buff_id1);
            Debug.LogError(string.Format("Buff with Id {0} not found", mSkillData.buff_id1));
        }
                
        UnitModel[,] effectBoard;
        // effectBoard is read only by the transform branch. Revive and summon use selfBoard, and
        // confusion reads enemyBoard directly.
        if(mSkillData.target == 0)
        {
            effectBoard = enemyBoard;
        }else
        {
            effectBoard = selfBoard;
        }

        switch(mSkillData.special_type) //1=revive, 2= summon, 3 = confusion, 4 = transform, 5 = control
        {   
        case 1: //revive unit
            NewLogManager.Instance.CreateNewLog(LogActionType.CastSkill, NewLogManager.Pos2Idx(owner.Position, owner.IsPlayer), 
                    owner.BaseCardId, owner.IsPlayer, skillId, SpecialBuffType.Revive);
                
            if(buff.effect_type != 307) //revive only
            {
                GUIDebug.FormatLog("wrong buff type");
                CombatLogManager.Instance().EndSkillLog();
                NewLogManager.Instance.EndCurLog();
                return -1;
            }
                
            // Revive candidates come from the caster's own board.
            List<Position> reviveTargets = getReviveTargets(selfBoard);
            if(reviveTargets.Count == 0){
                CombatLogManager.Instance().EndSkillLog();
                NewLogManager.Instance.EndCurLog();
                return -2;
            }
                
            foreach(Position revivePos in reviveTargets){

                CombatVerify.LogManager.Instance.CurSkillLog.CreateTarget();
                
                UnitModel effectTarget = selfBoard[revivePos.row,revivePos.column];
                CombatVerify.LogManager.Instance.CurSkillLog.TargetPos = CombatVerify.LogManager.ConvertPos(revivePos, effectTarget.IsPlayer);
                
                NewLogManager.Instance.CurSkillLog.NewTargetLog(NewLogManager.Pos2Idx(effectTarget.Position, effectTarget.IsPlayer), effectTarget.BaseCardId);
                
                // Skill type 2 skips the success roll and only records the ratio. Other types roll
                // 0 to 99 for each target and miss when ratio is not above the roll. The summon
                // and confusion branches follow the same rule.
                if(SkillType != 2)
                {
                    int sucRandVal = RandomMaker.SkillRand.Next(100);
                    
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.Succ = mSkillData.ratio;
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.SuccRnd = sucRandVal;
                        
                    if(mSkillData.ratio <= sucRandVal)
                    {   //buff not hit  
                        skillTarget = new SkillTargetInfo(effectTarget.IsPlayer, effectTarget.Position, SKILL_RESULT_TYPE.MISS, 1);
                        CombatLogManager.Instance().AddSkillTargetInfo(skillTarget);
                        NewLogManager.Instance.CurSkillLog.EndTargetLog();
                         
                        continue;
                    }
                }else{
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.Succ = mSkillData.ratio;
                }

                int hpChange;
                // revive receives effect_param_ratio as an int and returns its result entries;
                // hpChange receives the HP restored.
                CombatLogManager.Instance().AddSkillTargetInfoes(effectTarget.revive((int)mSkillData.effect_param_ratio, out hpChange));
                    
                NewLogManager.Instance.CurSkillLog.CurTargetLog.HpChange = hpChange;
                CombatVerify.LogManager.Instance.CurSkillLog.TargetHp = hpChange;
                    
                // With buff1_round above 0 the revive buff is attached for that many rounds: in
                // Buffs[0] for own-side skills, or in Buffs[1] when target is 0. The REVIVE result
                // value is 1 with a buff and 3 without.
                if(mSkillData.buff1_round > 0)
                {
                    NewLogManager.Instance.CurSkillLog.NewBuffLog(buff.id, mSkillData.buff1_round);
                    NewLogManager.Instance.CurSkillLog.CurBuffLog.NewBuffTarget(NewLogManager.Pos2Idx(effectTarget.Position, effectTarget.IsPlayer), effectTarget.BaseCardId);
                    NewLogManager.Instance.CurSkillLog.CurBuffLog.EndBuffTarget();
                    NewLogManager.Instance.CurSkillLog.EndBuffLog();
                        
                    BuffModel revivedBuff = new BuffModel(buff.id, effectTarget.GetUnitBuff());
                    revivedBuff.EffectRound = mSkillData.buff1_round;
                    revivedBuff.SetBuffData(buff);
                        
                    revivedBuff.IsEnemyAppend = false;
                    if(mSkillData.target != 0)
                    {
                        revivedBuff.IsEnemyAppend = false;
                        effectTarget.GetUnitBuff().Buffs[0].Add(revivedBuff);   //revive
                    }else{
                        revivedBuff.IsEnemyAppend = true;
                        effectTarget.GetUnitBuff().Buffs[1].Add(revivedBuff);   //call a enemy to revive
                    }
                        
                    skillTarget = new SkillTargetInfo(effectTarget.IsPlayer, effectTarget.Position, SKILL_RESULT_TYPE.REVIVE, 1);
                    CombatLogManager.Instance().AddSkillTargetInfo(skillTarget);
                }else{
                    skillTarget = new SkillTargetInfo(effectTarget.IsPlayer, effectTarget.Position, SKILL_RESULT_TYPE.REVIVE, 3);
                    CombatLogManager.Instance().AddSkillTargetInfo(skillTarget);
                }
                
                NewLogManager.Instance.CurSkillLog.EndTargetLog();
                CombatVerify.LogManager.Instance.CurSkillLog.EndTarget();
            }
                
            NewLogManager.Instance.EndCurLog();
            break;
        case 2: //Summon
                NewLogManager.Instance.CreateNewLog(LogActionType.CastSkill, NewLogManager.Pos2Idx(owner.Position, owner.IsPlayer), 
                    owner.BaseCardId, owner.IsPlayer, skillId, SpecialBuffType.Summon);
                
            CombatVerify.LogManager.Instance.CurSkillLog.CreateTarget();
                
            if(buff.effect_type != 308) //Summon
            {
                GUIDebug.FormatLog("wrong buff type");
                CombatLogManager.Instance().EndSkillLog();
                    NewLogManager.Instance.EndCurLog();
                return -1;
            }
                
            // The summon goes into the first usable own cell. If there is none, the skill ends
            // with -2 before any roll.
            Position pos = getEmptyPosition(selfBoard);
            if(!pos.IsValid()){
                CombatLogManager.Instance().EndSkillLog();
                    NewLogManager.Instance.EndCurLog();
                return -2;
            }
                
            Position effPos = pos;
            int effCardId = 0;
            int effNewCardId = mSkillData.new_card_id;
            // The summon's level is effect_param_x percent of the owner's level, and at least 1.
            // Example: level 30 and 50 give 15; level 1 and 50 give 0, which is raised to 1.
            int effLevel = (int)(owner.Level * mSkillData.effect_param_x / 100.0f);
            
            if(effLevel <= 0){
                effLevel = 1;
            }

            UnitModel newCard = new UnitModel(effCardId, effNewCardId, effLevel, effPos, owner.IsPlayer);

            // HP and power come from the owner's max HP and power through the new_card ratios.
            // Example: an owner with max HP 2000 and a ratio of 40 gives 800 to all four HP
            // fields.
            newCard.BaseHP = newCard.OriginHp = newCard.MaxHp = newCard.Hp = (int)(owner.MaxHp * mSkillData.new_card_hp_ratio / 100.0f);
            newCard.OriginPower = newCard.BasePower = newCard.Power = (int)(owner.Power * mSkillData.new_card_power_ratio / 100.0f);
                
                // Extra HP, power and attributes keyed by the owner's type and subtype are taken
                // off first, then those keyed by the new card's own type and subtype are put on.
                newCard.delCharExtraHpPow(owner.CardType, owner.SubType);
                newCard.removeCharExtraAttr(owner.CardType, owner.SubType);
                
                newCard.addCharExtraHpPow(newCard.CardType, newCard.SubType);
                newCard.initCharExtraAttribute(newCard.CardType, newCard.SubType);

                CombatVerify.LogManager.Instance.CurSkillLog.TargetPos = CombatVerify.LogManager.ConvertPos(newCard.Position, newCard.IsPlayer);
                CombatVerify.LogManager.Instance.CurSkillLog.TargetHp = newCard.Hp;
                CombatVerify.LogManager.Instance.CurSkillLog.TargetNewCardId = newCard.BaseCardId;
                CombatVerify.LogManager.Instance.CurSkillLog.EndTarget();

                NewLogManager.Instance.CurSkillLog.NewTargetLog(NewLogManager.Pos2Idx(newCard.Position, newCard.IsPlayer), newCard.BaseCardId);
            // The roll happens after the new card and its logs are built but before the card is
            // placed, so a miss leaves the board unchanged and returns -1.
            if(SkillType != 2)
            {
                    int sucRandVal = RandomMaker.SkillRand.Next(100);
                    
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.Succ = mSkillData.ratio;
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.SuccRnd = sucRandVal;
                    
                if(mSkillData.ratio <= sucRandVal)
                {   //buff not hit
                    skillTarget = new SkillTargetInfo(owner.IsPlayer, owner.Position, SKILL_RESULT_TYPE.MISS, 1);
                    CombatLogManager.Instance().AddSkillTargetInfo(skillTarget);
                    CombatLogManager.Instance().EndSkillLog();
                    NewLogManager.Instance.CurSkillLog.EndTargetLog();
                        
                        NewLogManager.Instance.EndCurLog();
                    return -1;
                }
            }else{
                NewLogManager.Instance.CurSkillLog.CurTargetLog.Succ = mSkillData.ratio;
            }
                NewLogManager.Instance.CurSkillLog.EndTargetLog();
                
            // The replaced occupant is kept as deadBody on the new card, and the new card's morale
            // starts from the owner's backed-up morale.
            UnitModel oldBody = selfBoard[pos.row,pos.column];
            selfBoard[pos.row,pos.column] = newCard;
            newCard.deadBody = oldBody;
            if(newCard.ActiveSkill != null)
            {
                newCard.ActiveSkill.Morale = owner.PropBak.Morale;
            }
            
            BuffModel summonBuff = new BuffModel(buff.id, newCard.GetUnitBuff());
            summonBuff.EffectRound = mSkillData.buff1_round;
            summonBuff.SetBuffData(buff);
                
            summonBuff.IsEnemyAppend = false;
            
            // CasterUnitId ties the summon buff back to the owner's unit id.
            summonBuff.CasterUnitId = owner.UnitId;
            newCard.GetUnitBuff().Buffs[0].Add(summonBuff);
            
            newCard.Summoned = true;
            
            NewLogManager.Instance.CurSkillLog.NewBuffLog(summonBuff.BuffId, summonBuff.EffectRound);
            NewLogManager.Instance.CurSkillLog.CurBuffLog.NewBuffTarget(NewLogManager.Pos2Idx(newCard.Position, newCard.IsPlayer), newCard.BaseCardId);
            NewLogManager.Instance.CurSkillLog.CurBuffLog.EndBuffTarget();
            NewLogManager.Instance.CurSkillLog.EndBuffLog();
                
            // The summoned card's unconditional passives are checked here; its castPassSkills runs
            // only after the skill log is closed at the end of the method.
            newCard.shouldUsePasSkill("UNCONDITION", 1);
                
            summonerCard = newCard;
            skillTarget = new SkillTargetInfo(newCard.IsPlayer, newCard.Position, SKILL_RESULT_TYPE.SUMMON, PlayerModel.Pos2Idx(newCard.Position));
            
            CombatLogManager.Instance().AddSkillTargetInfo(skillTarget);
            NewLogManager.Instance.EndCurLog();
            break;
            
        // Confusion (3) and control (5) move one enemy onto the caster's side. buff_id1's
        // effect_type picks the log kind and must be one of the two accepted values. The skill
        // needs a free own cell and at least two living enemies, or it returns -2.
        case 3:
        case 5:
            if(buff.effect_type == 16){
                    NewLogManager.Instance.CreateNewLog(LogActionType.CastSkill, NewLogManager.Pos2Idx(owner.Position, owner.IsPlayer), 
                    owner.BaseCardId, owner.IsPlayer, skillId, SpecialBuffType.Control);
            }else{
                    NewLogManager.Instance.CreateNewLog(LogActionType.CastSkill, NewLogManager.Pos2Idx(owner.Position, owner.IsPlayer), 
                    owner.BaseCardId, owner.IsPlayer, skillId, SpecialBuffType.Confuse);
            }
            
            if(buff.effect_type != TARGET_POS_TAIL_COL_RAND && buff.effect_type != 16) //for confusion or control
            {
                GUIDebug.FormatLog("wrong buff type");
                CombatLogManager.Instance().EndSkillLog();
                    NewLogManager.Instance.EndCurLog();
                return -1;
            }
            
            Position teleportToPos = getEmptyPosition(selfBoard);
            
            int validEnemyCnt = 0;
            {
                UnitModel[,] checkBoard = enemyBoard;
                int checkRow = checkBoard.GetLength(0);
                int checkCol = checkBoard.GetLength(1);
                for(int row=0; row<checkRow; row++)
                {
                    for(int col=0; col<checkCol; col++)
                    {
                        UnitModel checkUnit = checkBoard[row, col];
                        if(checkUnit != null && checkUnit.CheckCharAlive())
                        {
                            validEnemyCnt ++;
                        }
                    }
                }
            }
            
            // validEnemyCnt counts living enemies with CheckCharAlive, apart from the useful-unit
            // count that getTargetPoses checks.
            if(!teleportToPos.IsValid() || validEnemyCnt <= 1){
                CombatLogManager.Instance().EndSkillLog();
                    NewLogManager.Instance.EndCurLog();
                return -2;
            }
            
            bool isConfuseEffect = true;
            // Targets are found under confusion rules, so getTargetPoses also requires two useful
            // units and, for TARGET_POS_INTEL, returns just the anchor. Only the first position is
            // used.
            List<Position> targetPosList = getTargetPoses(selfBoard, enemyBoard, isConfuseEffect);
            
            if(targetPosList.Count > 1)
            {
                GUIDebug.FormatLog("confuse cant more than one target");
            }

            if(targetPosList.Count > 0)
            {
                Position targetPos = targetPosList[0];
                UnitModel effectTarget = enemyBoard[targetPos.row, targetPos.column];
                
                    CombatVerify.LogManager.Instance.CurSkillLog.CreateTarget();
                CombatVerify.LogManager.Instance.CurSkillLog.TargetPos = CombatVerify.LogManager.ConvertPos(targetPos, effectTarget.IsPlayer);
                    NewLogManager.Instance.CurSkillLog.NewTargetLog(NewLogManager.Pos2Idx(effectTarget.Position, effectTarget.IsPlayer), effectTarget.BaseCardId);
                
                if(SkillType != 2)
                {
                    int sucRandVal = RandomMaker.SkillRand.Next(100);
                     
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.Succ = mSkillData.ratio;
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.SuccRnd = sucRandVal;
                     
                    if(mSkillData.ratio <= sucRandVal)
                    {   //buff not hit
                        CombatLogManager.Instance().EndSkillLog();
                            NewLogManager.Instance.CurSkillLog.EndTargetLog();
                            NewLogManager.Instance.EndCurLog();
                         
                        return -1;
                    }
                }
                else
                {
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.Succ = mSkillData.ratio;
                }
                    NewLogManager.Instance.CurSkillLog.EndTargetLog();
                    NewLogManager.Instance.CurSkillLog.NewBuffLog(buff.id, mSkillData.buff1_round);
                    NewLogManager.Instance.CurSkillLog.CurBuffLog.NewBuffTarget(NewLogManager.Pos2Idx(effectTarget.Position, effectTarget.IsPlayer), effectTarget.BaseCardId);
                int buff_effect_type = buff.effect_type; 
                int buff_resist = 0;

                // The resist chance adds the target's resistance for this buff type and for a
                // second fixed key, each with its largest temporary bonus, then clamps. Example:
                // resist 30 and a roll of 17 resist, since 30 > 17, and the skill ends with -1
                // after logging.
                buff_resist = effectTarget.GetUnitBuff().getFromResist(buff_effect_type) + 
                    UnitBuff.getMaxPropAddByBuff(effectTarget.GetUnitBuff().TempBuffProp.getFromResistL(buff_effect_type))+
                    effectTarget.GetUnitBuff().getFromResist(RANDOM_FOR_REVIVE_ALL) + 
                    UnitBuff.getMaxPropAddByBuff(effectTarget.GetUnitBuff().TempBuffProp.getFromResistL(RANDOM_FOR_REVIVE_ALL));
                
                buff_resist = AttributeDef.checkLimit(21, buff_resist);
                
                int buff_resist_random = RandomMaker.SkillRand.Next(100);
                    
                    NewLogManager.Instance.CurSkillLog.CurBuffLog.CurTarget.Resist = buff_resist;
                    NewLogManager.Instance.CurSkillLog.CurBuffLog.CurTarget.ResistRnd = buff_resist_random;
                    
                if(buff_resist > buff_resist_random)
                {   //buff resist 
                    skillTarget = new SkillTargetInfo(effectTarget.IsPlayer, effectTarget.Position, SKILL_RESULT_TYPE.BUFF_RESIST_SUC, 1);
                    CombatLogManager.Instance().AddSkillTargetInfo(skillTarget);
                    CombatLogManager.Instance().EndSkillLog();
                        NewLogManager.Instance.CurSkillLog.CurBuffLog.EndBuffTarget();
                        NewLogManager.Instance.CurSkillLog.EndBuffLog();
                        NewLogManager.Instance.EndCurLog();
                    return -1;
                }
                    NewLogManager.Instance.CurSkillLog.CurBuffLog.EndBuffTarget();
                    NewLogManager.Instance.CurSkillLog.EndBuffLog();
                    
                    List<NewLog.RemoveBuffLog> curRemoveBuffLogs = new List<NewLog.RemoveBuffLog>();
                    List<NewLog.RemoveBuffLog> tmpRemoveBuffLogs;
                    // Buffs the target spreads to others and to itself are cleared first, and
                    // their removal logs are kept on the skill log.
                    CombatLogManager.Instance().AddSkillTargetInfoes(effectTarget.GetUnitBuff().cleanHeloBuffToOther(out tmpRemoveBuffLogs));          //on death buff effect when confuse happens
                    curRemoveBuffLogs.AddRange(tmpRemoveBuffLogs);
                    CombatLogManager.Instance().AddSkillTargetInfoes(effectTarget.GetUnitBuff().cleanHeloBuffToSelf(out tmpRemoveBuffLogs));                 //on death buff effect when confuse happens
                    curRemoveBuffLogs.AddRange(tmpRemoveBuffLogs);
                    
                    NewLogManager.Instance.CurSkillLog.RemoveBuffLogs = curRemoveBuffLogs.ToArray();

                // A copy marked Dead and Leave stays in the enemy cell, so checkPosCanBeUse treats
                // that cell as taken while the real unit is away.
                UnitModel deadBody = effectTarget.MakeCopy();
                    deadBody.Dead = true;
                    deadBody.Hp = 0;
                    deadBody.Leave = true;

                enemyBoard[targetPos.row,targetPos.column] = deadBody;

                BuffModel controledBuff = new BuffModel(buff.id, effectTarget.GetUnitBuff());
                controledBuff.EffectRound = mSkillData.buff1_round;
                controledBuff.SetBuffData(buff);
                    
                // The side is flipped before the control buff goes into Buffs[3]. The original
                // cell is saved in PropBak.Position, and the unit moves to the free own cell,
                // keeping that cell's previous occupant as deadBody.
                effectTarget.IsPlayer = !effectTarget.IsPlayer;
                    
                controledBuff.IsEnemyAppend = false;
                effectTarget.GetUnitBuff().Buffs[3].Add(controledBuff);   //control

                effectTarget.PropBak.Position = targetPos;
                effectTarget.Position = teleportToPos;
                effectTarget.deadBody = selfBoard[teleportToPos.row,teleportToPos.column];
                
                // The verify log and the result entries use the opposite of the flipped flag,
                // which is the unit's side before the move.
                CombatVerify.LogManager.Instance.CurSkillLog.TargetNewPos = CombatVerify.LogManager.ConvertPos(teleportToPos, !effectTarget.IsPlayer);
                CombatVerify.LogManager.Instance.CurSkillLog.EndTarget();
                
                selfBoard[teleportToPos.row,teleportToPos.column] = effectTarget;

                // Confusion also sets Confused and raises the irremove and no_avoid counters;
                // control only sets Controled.
                if(mSkillData.special_type == 3)
                {
                    effectTarget.Confused = true;
                    effectTarget.GetUnitBuff().TempBuffProp.boolBuffMembL[BOOL_BUFF_MEM.irremove]++;
                    effectTarget.GetUnitBuff().TempBuffProp.boolBuffMembL[BOOL_BUFF_MEM.no_avoid]++;
                }
                else
                {
                    effectTarget.Controled = true;
                }
                
                CombatLogManager.Instance().AddSkillTargetInfo(new SkillTargetInfo(!effectTarget.IsPlayer, targetPos, SKILL_RESULT_TYPE.BUFF_APPEND, controledBuff.BuffId));
                CombatLogManager.Instance().AddSkillTargetInfo(new SkillTargetInfo(!effectTarget.IsPlayer, targetPos, SKILL_RESULT_TYPE.CONFUSE_CONTROL, PlayerModel.Pos2IdxPlus1(effectTarget.IsPlayer,teleportToPos) ));
            }

                NewLogManager.Instance.EndCurLog();
            break;
            
        case 4: //transform
                NewLogManager.Instance.CreateNewLog(LogActionType.CastSkill, NewLogManager.Pos2Idx(owner.Position, owner.IsPlayer), 
                    owner.BaseCardId, owner.IsPlayer, skillId, SpecialBuffType.Transform);
                
            if(buff.effect_type != TARGET_POS_TAIL_COL)
            {
                GUIDebug.FormatLog("wrong buff type");
                CombatLogManager.Instance().EndSkillLog();
                    NewLogManager.Instance.EndCurLog();
                return -1;
            }
                
            // Transform only writes target log entries. Each target log is closed, and an
            // unattackable target is skipped.
            List<Position> transFormTargetPosList = getTargetPoses(selfBoard, enemyBoard, false);
            
            // Cells are read from effectBoard, the side chosen by target.
            foreach(Position transTargetPos in transFormTargetPosList)
            {
                UnitModel transTarget = effectBoard[transTargetPos.row, transTargetPos.column];
                
                    CombatVerify.LogManager.Instance.CurSkillLog.CreateTarget();
                CombatVerify.LogManager.Instance.CurSkillLog.TargetPos = CombatVerify.LogManager.ConvertPos(transTargetPos, transTarget.IsPlayer);
                    NewLogManager.Instance.CurSkillLog.NewTargetLog(NewLogManager.Pos2Idx(transTarget.Position, transTarget.IsPlayer), transTarget.BaseCardId);
            
                if(!transTarget.checkCharCanBeAttack())
                {
                        NewLogManager.Instance.CurSkillLog.EndTargetLog();
                    continue;
                }
                    NewLogManager.Instance.CurSkillLog.EndTargetLog();
            }
            
                NewLogManager.Instance.EndCurLog();
            break;

        default:
            GUIDebug.FormatLog("unexceptional skill type for special skill");
            break;
        }
        
        // The skill log ends here on each path that reaches the end, before the summoned card's
        // passives run.
        CombatLogManager.Instance().EndSkillLog();
        
        if(summonerCard != null)
        {
            summonerCard.castPassSkills();
        }
        return 0;
    }

    /// <summary>
    /// Entry point for one cast. Returns -1 when the owner may not cast this skill type. Otherwise
    /// it returns the result of the special cast (0, -1 or -2) or of the normal cast (0 or 1). A
    /// verify log is opened here; the special path closes it here, and castNormalSkill closes it
    /// after its target loop.
    /// </summary>
    public int castSkill(UnitModel[,] selfBoard, UnitModel[,] enemyBoard, float exParam)
    {
        if((!owner.checkCanCastSkill(skillType)))
            return -1;

        CombatVerify.LogManager.Instance.CreateNewLog(CombatVerify.LogType.SkillLog);
        CombatVerify.LogManager.Instance.CurSkillLog.Init(CombatVerify.LogManager.ConvertPos(owner.Position, owner.IsPlayer), skillId);
        int result;
        if(mSkillData.special_type != 0)
        {
            result = castSpecialSkill(selfBoard, enemyBoard);
            CombatVerify.LogManager.Instance.EndCurLog();
        }
        else
        {
//NOTE: Logging are performed in the next stage
            result = castNormalSkill(selfBoard, enemyBoard, exParam);
        }
        

// reduce buff effrctedRound -=1 
        if(skillType == 3 || skillType == 1 || skillType == 0){
            // The owner's buff rounds are flushed after skill types 0, 1 and 3, whatever the cast
            // returned.
            owner.GetUnitBuff().roundFlushBuff2();
        }
        
        return result;
    }
    
    /// <summary>
    /// Casts a skill that isn't special. It finds targets, then for each one rolls success and, for
    /// enemy skills, dodge, and applies damage or healing. After that it appends up to two buffs
    /// and fires passive triggers. Returns 0 when there is no usable target, before the combat and
    /// new logs are opened, and 1 after a cast, even if every target missed.
    /// </summary>
    private int castNormalSkill(UnitModel[,] selfBoard, UnitModel[,] enemyBoard, float exParam)
    {
        SkillTargetInfo skillTarget = null;
        List<UnitModel> targetUnitsList = new List<UnitModel>();
        UnitModel[,] effectBoard = null;
        if(mSkillData.target == TARGET_POS_SAMEROW_HEAD)
        {
            effectBoard = selfBoard;
        }else if(mSkillData.target == TARGET_TYPE_ALL){
            effectBoard = enemyBoard;
        }else{
            return 0;
        }
        
        List<Position> targetPositions = getTargetPoses(selfBoard, enemyBoard, false);
        if(targetPositions.Count == 0)
        {
            return 0;
        }
        
        List<UnitModel> effectUnitList = new List<UnitModel>();
        foreach(Position targetPos in targetPositions)
        {
            // Empty and unattackable cells are dropped, and the order of targetPositions is kept,
            // so the anchor stays first and falloff follows that order.
            if((effectBoard[targetPos.row, targetPos.column]!=null) && effectBoard[targetPos.row, targetPos.column].checkCharCanBeAttack())
            {
                effectUnitList.Add(effectBoard[targetPos.row, targetPos.column]);
            }
        }
        
        if(effectUnitList.Count == 0)
        {
            return 0;
        }
        
        CombatLogManager.Instance().NewSkillLog(skillId);
        CombatLogManager.Instance().AddSkillCasterInfo(owner.IsPlayer, owner.Position);

        if(skillType != 4)
        {
            NewLogManager.Instance.CreateNewLog(LogActionType.CastSkill, NewLogManager.Pos2Idx(owner.Position, owner.IsPlayer), 
                owner.BaseCardId, owner.IsPlayer, skillId, SpecialBuffType.None);
        }
        else
        {
            CombatLogManager.Instance().SetCasterInfo(owner.BaseCardId, owner.UnitId); //指定casterCardId给treasure
            NewLogManager.Instance.CreateNewLog(LogActionType.TreasureSkill, 0, 0, false, skillId, SpecialBuffType.Treasure);            
        }
        
        
        NewLogManager.Instance.CurSkillLog.CardBonus = exParam;
        List<UnitModel> mainEffectUnitList = new List<UnitModel>();
        
        float attackPower = 0f;
        int effectDecLen = 0;
        // isAttack, isDamage and isRecover collect what happened across all targets and decide
        // which passive triggers fire after the buffs.
        bool isAttack = false;
        bool isDamage = false;
        bool isRecover = false;
        
        foreach(UnitModel unit in effectUnitList)
        {
            NewLogManager.Instance.CurSkillLog.NewTargetLog(NewLogManager.Pos2Idx(unit.Position, unit.IsPlayer), unit.BaseCardId);
            if(SkillType != 2)
            {
                int sucRandVal;
                int sucResult;
                // checkSucRate rolls once per target; type 2 takes each target without a roll.
                if(!(checkSucRate(out sucResult, out sucRandVal)))
                {
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.Succ = sucResult;
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.SuccRnd = sucRandVal;
                    if(skillType != 2){
                        skillTarget = new SkillTargetInfo(unit.IsPlayer, unit.Position, SKILL_RESULT_TYPE.MISS, 1);
                    }
                    CombatLogManager.Instance().AddSkillTargetInfo(skillTarget);
                    //for melee attack if miss quit the loop
                    if(effectDecLen == 0 && mSkillData.target_pos == 0)
                    {
                        // Only a miss on the first target (effectDecLen 0) of an INTEL skill ends
                        // the chain for THROUGH, SPATTER and DELIVER. A later miss just skips that
                        // unit. effectDecLen counts units that were hit or healed, so after a
                        // missed anchor with another range the next unit still gets no falloff.
                        if(mSkillData.target_range == TARGET_RANGE_THROUGH || 
                           mSkillData.target_range == TARGET_RANGE_SPATTER || 
                           mSkillData.target_range == TARGET_RANGE_DELIVER)
                           {
                                NewLogManager.Instance.CurSkillLog.EndTargetLog();
                                break;
                           }
                    }
                    NewLogManager.Instance.CurSkillLog.EndTargetLog();
                    continue;
                }else{
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.Succ = sucResult;
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.SuccRnd = sucRandVal;
                }
            }
            else
            {
                NewLogManager.Instance.CurSkillLog.CurTargetLog.Succ = mSkillData.ratio;
            }

            int origPow;
            // The amount is computed before the dodge roll, so a dodged target's log still holds
            // its OriginAttackPower.
            attackPower = calEffect(unit, effectDecLen, exParam, out origPow);
            NewLogManager.Instance.CurSkillLog.CurTargetLog.OriginAttackPower = origPow;

// Calculate Effect            
            if(mSkillData.target == TARGET_TYPE_ALL)
            {
// Avoid
                int dodgeChance = 0;
                // Dodge is rolled only when the skill allows it and the target has no no_avoid
                // flag. The chance is target avoid minus owner avoid-ignore, plus 50 if the owner
                // is blinded, clamped, against a roll of 0 to 99. Example: avoid 20, ignore 5 and
                // blind give 65, so rolls 0 to 64 dodge.
                if((mSkillData.no_avoid == 0)
                    && !unit.GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.no_avoid))
                {
                    dodgeChance = unit.GetUnitBuff().GetValBuff(BUFF_MEMBERS.avoid) + 
                        UnitBuff.getMaxPropAddByBuff(unit.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.avoid])-
                        owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.avoidIngnore) -
                        UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.avoidIngnore]);
                    
                    if(owner.GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.blind))
                    {
                        dodgeChance += 50;
                    }

                    dodgeChance = AttributeDef.checkLimit(7, dodgeChance);

                    int dodgeRandVal = RandomMaker.SkillRand.Next(100);

                    NewLogManager.Instance.CurSkillLog.CurTargetLog.Dodge = dodgeChance;
                    NewLogManager.Instance.CurSkillLog.CurTargetLog.DodgeRnd = dodgeRandVal;

                    if(dodgeChance > dodgeRandVal)
                    {    //avoid
                        CombatLogManager.Instance().AddSkillTargetInfo(new SkillTargetInfo(unit.IsPlayer, unit.Position, SKILL_RESULT_TYPE.AVOIDED,1));
                        
                        if(effectDecLen == 0 && mSkillData.target_pos == 0){
                            if(mSkillData.target_range == TARGET_RANGE_THROUGH || 
                               mSkillData.target_range == TARGET_RANGE_SPATTER ||
                               mSkillData.target_range == TARGET_RANGE_DELIVER)
                               {
                                NewLogManager.Instance.CurSkillLog.EndTargetLog();
                                break;
                               }
                        }
                        NewLogManager.Instance.CurSkillLog.EndTargetLog();
                        continue;
                    }
                }
// Avoid

                mainEffectUnitList.Add(unit);
                isAttack = true;
                
                // attack may kill the unit; isDamage records that for the KILL_OPPONENT trigger.
                CombatLogManager.Instance().AddSkillTargetInfoes(this.attack(unit, attackPower));

                if(unit.Dead)
                    isDamage = true;
            }
            else
            {
                // Own-side units with no_remedy are skipped, and they count neither for falloff
                // nor for buff slot target 0.
                if(unit.GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.no_remedy))
                {
                    NewLogManager.Instance.CurSkillLog.EndTargetLog();
                    continue;
                }
                
                mainEffectUnitList.Add(unit);
                
                bool tmpIsHealSuc = false;
                List<SkillTargetInfo> tmplist = this.remedy(unit, attackPower, skillType, out tmpIsHealSuc);
                
                isRecover = tmpIsHealSuc || isRecover;
                
                if(tmplist != null)
                {
                    CombatLogManager.Instance().AddSkillTargetInfoes(tmplist);
                }
                
            }
            
            // Feeds calEffect's falloff for the next unit.
            effectDecLen++;

            // This entry is written while the target log is still current, since it reads that
            // log's HpChange and ShieldLost.
            CombatVerify.LogManager.Instance.CurSkillLog.AddTargetData(CombatVerify.LogManager.ConvertPos(unit.Position, unit.IsPlayer),
                origPow, NewLogManager.Instance.CurSkillLog.CurTargetLog.HpChange, NewLogManager.Instance.CurSkillLog.CurTargetLog.ShieldLost, 0, 0);
                    
            NewLogManager.Instance.CurSkillLog.EndTargetLog();
        }
        CombatVerify.LogManager.Instance.EndCurLog();
        
        List<UnitModel> buffEffectUnitList =  new List<UnitModel>();
        
        // Parallel arrays hold the two buff slots from the table. Refresh type 0 makes the round
        // value a duration; any other refresh type passes it as effectVal with 0 rounds.
        int[] buffIdArray = {mSkillData.buff_id1, mSkillData.buff_id2};
        int[] buffRatioArray = {mSkillData.buff1_ratio, mSkillData.buff2_ratio};
        int[] buffRefTypeArray = {mSkillData.buff1_refresh_type, mSkillData.buff2_refresh_type};
        int[] buffRoundArray = {mSkillData.buff1_round, mSkillData.buff2_round};
        
        for(int buffIdx=0; buffIdx<2; buffIdx++) //by default, totally 2 buffs.
        {
            buffEffectUnitList.Clear();
            int buffId = buffIdArray[buffIdx];
            int buffSucRatio = buffRatioArray[buffIdx];
            int effectRound = 0, effectVal = 0;
            if(buffRefTypeArray[buffIdx] == 0)
            {
                effectRound = buffRoundArray[buffIdx];
            }else{
                effectVal = buffRoundArray[buffIdx];
            }
            // A buff id of 0 or less skips the slot before any log is opened for it.
            if(buffId <= 0) //if no buff, no need to check rest of the code
            {
                continue;
            }
                
            CombatVerify.LogManager.Instance.CreateNewLog(CombatVerify.LogType.BuffAppendLog);
            CombatVerify.LogManager.Instance.CurBuffAppendLog.Init(CombatVerify.LogManager.ConvertPos(owner.Position, owner.IsPlayer), buffId);
            
            NewLogManager.Instance.CurSkillLog.NewBuffLog(buffId, effectRound);                 // LevelVerify Process Buff 
// Process Buff
            DB_Buff skillBuff;
            if(!DBManager.Instance().FindBuffData(buffId, out skillBuff))
            {
                GUIDebug.Log(string.Format("Skill {0} has an invalid buff id {1}", mSkillData.id, buffId));
                continue;
            }
            
            {       
                bool isEnemyAppend = false;
                // Buff target 0 hits the units hit or healed above; 1 hits the owner, except for
                // treasure skills; 2 hits every living ally on the caster's board. Slot-2 allies
                // are also added to mainEffectUnitList so their passives run later. isEnemyAppend
                // is true only when an enemy-targeting skill buffs the enemies it hit.
                switch(skillBuff.target)
                {
                case 0: //target to opponent or effectResult
                    if(mSkillData.target == 1) //TARGET_POS_SAMEROW_HEAD
                    {
                        isEnemyAppend = false;
                    }
                    else if(mSkillData.target == TARGET_TYPE_ALL)  //TARGET_TYPE_ALL
                    {
                        isEnemyAppend = true;
                    }
                    
                    buffEffectUnitList.AddRange(mainEffectUnitList);
                    break;
                case 1: //self
                    if(skillType == 4) //treasure
                    {
                        break;
                    }
                    
                    buffEffectUnitList.Add(owner);
                    isEnemyAppend = false;
                    break;
                case 2: //self col
                    for(int row=0; row<3; row++)
                    {
                        for(int col=0; col<2; col++)
                        {
                            if(selfBoard[row,col]!=null && selfBoard[row,col].CheckCharAlive())
                            {
                                buffEffectUnitList.Add(selfBoard[row,col]);
                            }   
                        }
                    }
                    
                    if(mSkillData.target == TARGET_TYPE_ALL)
                    {
                        mainEffectUnitList.AddRange(buffEffectUnitList);
                    }
                    else
                    {
                        mainEffectUnitList.AddRange(buffEffectUnitList);
                    }
                    
                    isEnemyAppend = false;
                    break;
                default:
                    GUIDebug.FormatLog("csv buff target type wrong");
                    break;
                }
                 
                foreach(UnitModel buffedUnit in buffEffectUnitList)
                {
                    // A mark buff (effect type 20) is not given to a unit whose side has one
                    // useful unit or fewer, the same guard as in getTargetPoses.
                    if(skillBuff.effect_type == 20 && BattleController.Instance.countUsefulUnit(buffedUnit.IsPlayer) <= 1)
                    {
                        continue;
                    }

                    NewLogManager.Instance.CurSkillLog.CurBuffLog.NewBuffTarget(NewLogManager.Pos2Idx(buffedUnit.Position, buffedUnit.IsPlayer), buffedUnit.BaseCardId);
                    if(buffedUnit.Dead)
                    {
                        NewLogManager.Instance.CurSkillLog.CurBuffLog.EndBuffTarget();
                        continue;
                    }
                    
                    // Dead units are logged and skipped, and immune units ignore buffs from
                    // enemies.
                    if(buffedUnit.GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.immune) && isEnemyAppend)   //negative, enemy can not have some negative effect
                    {
                        NewLogManager.Instance.CurSkillLog.CurBuffLog.EndBuffTarget();
                        continue;
                    }
                    
                    //check if be resisted
                    int randValForSucResult = RandomMaker.SkillRand.Next(100);
                    
                    NewLogManager.Instance.CurSkillLog.CurBuffLog.CurTarget.Succ = buffSucRatio;
                    NewLogManager.Instance.CurSkillLog.CurBuffLog.CurTarget.SuccRnd = randValForSucResult;
                    
                    // Buff success is a percent roll like the skill's: the buff lands when its
                    // ratio is above a roll of 0 to 99.
                    if(buffSucRatio <= randValForSucResult){
                        NewLogManager.Instance.CurSkillLog.CurBuffLog.EndBuffTarget();
                        continue;     //on buff not append first designer suggested 20120718
                    }



                    CombatVerify.LogManager.Instance.CurBuffAppendLog.CreateTarget();
                    CombatVerify.LogManager.Instance.CurBuffAppendLog.TargetPos = CombatVerify.LogManager.ConvertPos(buffedUnit.Position, buffedUnit.IsPlayer);
                    // appendBuff receives the rounds or the value chosen by the refresh type,
                    // along with exParam.
                    CombatLogManager.Instance().AddSkillTargetInfoes(buffedUnit.GetUnitBuff().appendBuff(
                        buffId, owner, isEnemyAppend, this, effectRound, effectVal, exParam));
                    CombatVerify.LogManager.Instance.CurBuffAppendLog.EndTarget();
                    
                    NewLogManager.Instance.CurSkillLog.CurBuffLog.EndBuffTarget();
                }
            
                CombatVerify.LogManager.Instance.EndCurLog();
                NewLogManager.Instance.CurSkillLog.EndBuffLog();
            }
        }
        
        CombatLogManager.Instance().EndSkillLog();
        NewLogManager.Instance.EndCurLog();
        
        // Death passives for all units run after the logs are closed. Then the owner's triggers
        // fire: HEAL_OTHER after a real heal, KILL_OPPONENT after a kill, USE_DEF_SKILL for type 0
        // plus a HIT_AS trigger by the owner's CardType 0 to 3 when something was hit, and
        // USE_ACTIVE_SKILL for type 1. Treasure skills fire none of these.
        BattleController.Instance.trgAllCharsDeathPasSkill(); //check if there is dead and use dead pas skill
        if(skillType != 4)
        {
            if(mSkillData.target == 1 && isRecover == true)
                owner.shouldUsePasSkill("HEAL_OTHER", skillType);
            else if(mSkillData.target == 0)
            {
                if(isDamage == true)
                    owner.shouldUsePasSkill("KILL_OPPONENT", skillType);
                
                if(skillType == 0)
                {   //attack pas Skill
                    owner.shouldUsePasSkill("USE_DEF_SKILL", skillType);
                    if(isAttack == true)
                    {
                        if(owner.CardType == 0)
                            owner.shouldUsePasSkill("HIT_AS_0_CHAR", skillType);
                        else if(owner.CardType == 1)
                            owner.shouldUsePasSkill("HIT_AS_1_CHAR", skillType);
                        else if(owner.CardType == 2)
                            owner.shouldUsePasSkill("HIT_AS_2_CHAR", skillType);
                        else if(owner.CardType == 3)
                            owner.shouldUsePasSkill("HIT_AS_3_CHAR", skillType);
                    
                    }
                }
                else if(skillType == 1)
                {
                    owner.shouldUsePasSkill("USE_ACTIVE_SKILL", skillType);    //hero use active skill
                }
            }
        }

        // Each unit that was hit, healed or buffed through slot type 2 runs castPassSkills, then
        // the owner does unless this is a treasure skill.
        foreach(UnitModel unit in mainEffectUnitList)
        {
            unit.castPassSkills();
        }
        
        if(skillType != 4)
        {
            owner.castPassSkills();
        }

        
        return 1;
    }
    
    /// <summary>
    /// Setting cdTime to the maximum empties morale, since Morale is MaxCd minus CdTime.
    /// </summary>
    public void ResetCD()
    {
        cdTime = mMaxCD;
    }
    /// <summary>
    /// Changing the id does not reload the table rows.
    /// </summary>
    public int SkillId {
        get {
            return skillId;
        }
        set {
            skillId = value;
        }
    }
    
    /// <summary>
    /// Changing the type changes which branches run, but not the loaded rows.
    /// </summary>
    public int SkillType {
        get {
            return skillType;
        }
        set {
            skillType = value;
        }
    }

    public int DefSkillCardType {
        get {
            return mDefaultSkillType;
        }
    }

    /// <summary>
    /// Sets the morale cap from the owner's extra attribute data, using 100 when the data is
    /// missing or the cap is 0. With keepLast the old fill ratio is kept, read before the cap
    /// changes. Example: 50 of 100 with a new cap of 200 becomes 100. Without keepLast, morale
    /// starts at morale_init, clamped through CdTime.
    /// </summary>
    public void InitMorale(bool keepLast)
    {
        int maxMorale = 0, initMorale = 0;
        if(owner.getExAttrData() != null){
            maxMorale = owner.getExAttrData().morale_need;
            initMorale = owner.getExAttrData().morale_init;
        }

        if(keepLast)
        {
            float oldMorale = (float)this.Morale / (float)this.MaxMorale;
            this.MaxMorale = maxMorale > 0 ? maxMorale : 100;
            this.Morale = (int)(this.MaxMorale * oldMorale);
        }
        else
        {
            this.MaxMorale = maxMorale > 0 ? maxMorale : 100;
            this.Morale = initMorale;
        }
    }
    
    /// <summary>
    /// Adds morale and returns the amount before clamping. A negative input is made positive, and a
    /// no_morale flag returns 0. With type 0 the input is HP lost: it becomes a floor percent of
    /// max HP, is scaled by moraleFromHurt and is raised by moralePointFromHurt. Example: 250 lost
    /// of 1000 gives 25; amplify 20 gives floor(1.2 * 25) = 30; plus 5 points gives 35. Other types
    /// add the input as it is.
    /// </summary>
    public int addMorale(int moraleAdd, int type) //type=0>lost HP, 1>add morale directly.
    {
        int moraleAmplify = 0;
        moraleAdd = moraleAdd < 0 ? -moraleAdd : moraleAdd;
        if(owner.GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.no_morale))
        {   //no add morale.
            return moraleAmplify;
        }

        if(type == ADD_MORALE_WHEN_LOST_HP)
        {
            //travel by total hp
            moraleAmplify = (int)System.Math.Floor((float)moraleAdd / (float)owner.MaxHp *100);
            //add by buff
            int amplifyRatio = owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.moraleFromHurt) + 
                UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.moraleFromHurt]);
            if(amplifyRatio != 0){
                moraleAmplify = (int)System.Math.Floor(((1+amplifyRatio/100.0f)*moraleAmplify));
            }
            
            int addMorale = owner.GetUnitBuff().GetValBuff(BUFF_MEMBERS.moralePointFromHurt) + 
                UnitBuff.getMaxPropAddByBuff(owner.GetUnitBuff().TempBuffProp.ValBuffMembL[BUFF_MEMBERS.moralePointFromHurt]);
            
            moraleAmplify += addMorale;
        }else{
            moraleAmplify = moraleAdd;
        }
        
        // The Morale setter clamps, so the stored morale may rise by less than the returned value.
        Morale += moraleAmplify;
        return moraleAmplify;
    }
    
    /// <summary>
    /// MaxMorale is another name for MaxCd.
    /// </summary>
    public int MaxMorale {
        get {
            return MaxCd;
        }
        set {
            MaxCd = value;
        }
    }
    
    /// <summary>
    /// Morale is stored inverted in the cooldown: setting it writes CdTime = MaxCd - value, and the
    /// CdTime clamp keeps morale within 0..MaxCd. Example: with MaxCd 100, setting Morale to 130
    /// gives CdTime -30, which is clamped to 0, so Morale reads 100.
    /// </summary>
    public int Morale {
        get {
            return MaxCd - CdTime;
        }
        set {
            CdTime = MaxCd - value;
        }
    }
    
    /// <summary>
    /// Clamps to 0..mMaxCD; a full cooldown means empty morale.
    /// </summary>
    public int CdTime {
        get {
            return cdTime;
        }
        set {
            if(value > mMaxCD){
                cdTime = mMaxCD;
            }else if(value < 0){
                cdTime = 0;
            }else{
                cdTime = value;
            }
        }
    }
    
    /// <summary>
    /// Changing MaxCd does not clamp cdTime again, so morale shifts by the change. Example: cdTime
    /// 40 with max 100 reads morale 60; after setting max to 200 it reads 160.
    /// </summary>
    public int MaxCd {
        get {
            return mMaxCD;
        }
        set {
            mMaxCD = value;
        }
    }

    /// <summary>
    /// Returns the skill's own list object, so a caller's changes affect this skill.
    /// </summary>
    public List<int> PasSkillCondition {
        get {
            return mPasSkillCondition;
        }
    }
}
