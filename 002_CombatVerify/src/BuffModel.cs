/*
 * Represents one buff instance attached to a unit's buff container (UnitBuff). It keeps the buff
 * id, the rounds it has been in effect, the per-index numeric and flag amounts this buff
 * contributes, and its database row, which is looked up through DBManager. The row is not
 * serialized, so it is fetched in the constructor and again after deserialization. The static
 * mappers turn a numeric or flag index into the matching DB_Buff column. When the buff ends,
 * removeBuff undoes any special effect (transform, revive, confusion or control, summon). For the
 * other cases it then withdraws each stored value from the container, asks the container's
 * BuffValManager how much the effective total really falls, and logs each change.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]

public class BuffModel
{
    //随机转变的buff
    public const int BUFF_TAG_TRANSFORM = 12;
    /// <summary>
    /// These tags are compared with the database row's effect_type in removeBuff, where confuse and
    /// control share one branch.
    /// </summary>
    public const int BUFF_TAG_CONFUSE = 13;
    public const int BUFF_TAG_CONTROL = 16;
    public const int BUFF_TAG_EXILE = 20;
    public const int BUFF_TAG_REVIVE = 307;
    public const int BUFF_TAG_SUMMON = 308;
    /// <summary>
    /// 数值buff成员的索引，相同类型进行加减
    /// </summary>
    private int[] ValBuffMemb = new int[BUFF_MEMBERS.ValBuffLen];
    /// <summary>
    /// true，false成员的索引，相同类型不进行加减
    /// </summary>
    private bool[] BoolBuffMemb = new bool[BOOL_BUFF_MEM.Len];
	public const int BUFF_TAG_POISON = 1;

	public const int BUFF_TAG_PHY_HURT = 21;

	/// <summary>
	/// Owning container; removeBuff reaches the unit through its Owner and writes the withdrawn
	/// amounts back into this container.
	/// </summary>
	private UnitBuff unitBuff;

	private int buffId;

	/// <summary>
	/// Starts at 0 in the constructor; MakeCopy carries it over to the copy.
	/// </summary>
	private int effectRound;

	public int BuffCastSkillCnt;

	/// <summary>
	/// Excluded from serialization, so OnDeserializedMethod reloads it from buffId.
	/// </summary>
	[NonSerialized]
	private DB_Buff mBuffData;

	/// <summary>
	/// true:buff由敌人带来，否则false
	/// </summary>
	public bool IsEnemyAppend;

	/// <summary>
	/// buff是由哪个unit添加的，要给战报使用
	/// </summary>
	public int CasterUnitId;

    /// <summary>
    /// 以下减跳和减先手只在总控调用
    /// </summary>
    public int DefSklRepeatRatio;
    /// <summary>
    /// DefSklRepeatTime is the key and DefSklRepeatRatio the value in the repeat lists; removeBuff
    /// withdraws them only when both are positive.
    /// </summary>
    public int DefSklRepeatTime;
    public int HpAddPoint;
    public int EffectType;
    /// <summary>
    /// EffectAdd and EffectAddIngnore are this buff's amounts for slot skill_type (capped at 5);
    /// removeBuff subtracts them from the container and then overwrites them with the amount
    /// actually removed.
    /// </summary>
    public int EffectAdd;
    public int EffectAddIngnore;
    public int ResistType;
    public int ResistRatio;

	public BuffModel(int buffId, UnitBuff unitBuff)
	{
		this.unitBuff = unitBuff;
		this.buffId = buffId;
		this.effectRound = 0;
		// An id of 0 skips the lookup and leaves mBuffData at its default; a missing id is only
		// logged.
		if (buffId != 0 && !DBManager.Instance().FindBuffData(buffId, out this.mBuffData))
		{
			GUIDebug.FormatLog("Buff with Id {0} not found" ,buffId);
		}
	}
	[System.Runtime.Serialization.OnDeserialized()]
	
	internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
	{
		UnityEngine.Debug.Log("This value was set after deserialization.");
		if (this.buffId != 0 && !DBManager.Instance().FindBuffData(this.buffId, out this.mBuffData))
		{
			GUIDebug.FormatLog("Buff with Id {0} not found",this.buffId);
		}
	}

	public int GetValBuff(int index)
	{
		return this.ValBuffMemb[index];
	}

	public void SetValBuff(int index, int value)
	{
		this.ValBuffMemb[index] = value;
	}

	/// <summary>
	/// Adds to the stored amount. An index outside the array throws IndexOutOfRangeException, as in
	/// the getter and setter above.
	/// </summary>
	public void AddValBuff(int index, int value)
	{
		this.ValBuffMemb[index] += value;
	}

	/// <summary>
	/// Reads the DB_Buff column for a numeric index. Indices 7 and 11 both read avoid, 8 and 12
	/// both read crit, and any unlisted index gives 0.
	/// </summary>
	public static int GetValBuffMem(DB_Buff data, int index)
	{
		switch (index)
		{
		case 7:
		case 11:
            return data.avoid;
		case 0:
            return data.recover_add;
		case 8:
		case 12:
            return data.crit;
		case 1:
            return data.bounce_val;
		case 2:
            return data.suck_blood;
		case 3:
            return data.avoid_die;
		case 4:
            return data.morale_each_round;
		case 19:
            return data.revive_oneself;
		case 5:
            return data.morale_from_hurt;
		case 6:
            return data.morale_point_from_hurt;
		case 9:
            return data.phy_resist;
		case 10:
            return data.spell_resist;
		case 16:
            return data.alter_award;
		default:
            return 0;
		}
	}
    public bool GetBoolBuff(int index)
    {
        return this.BoolBuffMemb[index];
    }
    public void SetBoolBuff(int index, bool value)
    {
        this.BoolBuffMemb[index] = value;
    }

    /// <summary>
    /// Returns the flag column as an int for indices 0 to 12; any other index gives 0.
    /// </summary>
    public static int GetBoolBuffData(DB_Buff data, int index)
    {
        switch (index)
        {
            case 0:
                return data.invincible;
            case 1:
                return data.immune;
            case 2:
                return data.no_magic;
            case 3:
                return data.no_remedy;
            case 4:
                return data.no_award;
            case 5:
                return data.no_morale;
            case 6:
                return data.blind;
            case 7:
                return data.irremove;
            case 8:
                return data.no_avoid;
            case 9:
                return data.no_spell_hurt;
            case 10:
                return data.no_phy_hurt;
            case 11:
                return data.exile;
            case 12:
                return data.delay_morale_skill;
            default:
                return 0;
        }
    }

	/// <summary>
	/// The copy reloads its database row through the constructor and takes only the id, the
	/// container and effectRound. The value and flag arrays and the public fields start at their
	/// defaults.
	/// </summary>
	public BuffModel MakeCopy()
	{
		return new BuffModel(this.buffId, this.unitBuff)
		{
			effectRound = this.effectRound
		};
	}

	/// <summary>
	/// Returns the entries for the battle report. Through attrChanges it also returns each
	/// attribute change, with numeric amounts given as negatives; isReport adds a leading
	/// BUFF_REMOVE entry.
	/// </summary>
	public List<SkillTargetInfo> removeBuff(bool isReport, out List<NewLog.AttributeChanged> attrChanges)
	{
		SkillTargetInfo item = null;
		List<SkillTargetInfo> list = new List<SkillTargetInfo>();
		attrChanges = new List<NewLog.AttributeChanged>();
		if (isReport)
		{
			item = new SkillTargetInfo(this.unitBuff.Owner.IsPlayer, this.unitBuff.Owner.Position, SKILL_RESULT_TYPE.BUFF_REMOVE, this.buffId);
			list.Add(item);
		}
		// A positive effect_type selects a special undo. Tags not listed in the switch fall
		// through to the value withdrawal below.
		if (this.mBuffData.effect_type > 0)
		{
			switch (this.mBuffData.effect_type)
			{
			case BuffModel.BUFF_TAG_TRANSFORM://12
				// Reports the recovery first and clears the transformed flag, then appends the
				// entries from turning back into the stored base card; this case goes on to the
				// value withdrawal.
				item = new SkillTargetInfo(this.unitBuff.Owner.IsPlayer, this.unitBuff.Owner.Position, SKILL_RESULT_TYPE.TRANSFORM_RECOVER, this.unitBuff.Owner.PropBak.BaseCardId);
				list.Add(item);
				this.unitBuff.Owner.transformed = false;

				list.AddRange(this.unitBuff.Owner.transForm(this.unitBuff.Owner.PropBak.BaseCardId, true));			
				break;
			case BuffModel.BUFF_TAG_REVIVE://307
                // The full current HP is logged as lost before Hp is zeroed, so the logged amount
                // equals what the unit had.
                list.Add(new SkillTargetInfo(this.unitBuff.Owner.IsPlayer, this.unitBuff.Owner.Position, SKILL_RESULT_TYPE.HP, -this.unitBuff.Owner.Hp));
                this.unitBuff.Owner.Dead = true;
                this.unitBuff.Owner.Hp = 0;
                item = new SkillTargetInfo(this.unitBuff.Owner.IsPlayer, this.unitBuff.Owner.Position, SKILL_RESULT_TYPE.REVIVE, 2);
				list.Add(item);
				break;
			case BuffModel.BUFF_TAG_CONFUSE:
			case BuffModel.BUFF_TAG_CONTROL://13 16控制类
				List<NewLog.RemoveBuffLog> list2;
                // list2 is overwritten by the second call; only the report entries from both calls
                // are kept.
                list.AddRange(this.unitBuff.cleanHeloBuffToOther(out list2));

				list.AddRange(this.unitBuff.cleanHeloBuffToSelf(out list2));
				Position propBakPosition = this.unitBuff.Owner.PropBak.Position;
				UnitModel[,] array;
				UnitModel[,] array2;
				// array is the side opposite the unit's current side and array2 is its current
				// side; the unit moves from array2 back to its backed-up cell in array.
				if (this.unitBuff.Owner.IsPlayer)
				{
					array = BattleController.Instance.EnemyUnits;
					array2 = BattleController.Instance.PlayerUnits;
				}
				else
				{
					array = BattleController.Instance.PlayerUnits;
					array2 = BattleController.Instance.EnemyUnits;
				}
				// The index uses the flipped side flag because the unit is about to change sides.
				item = new SkillTargetInfo(this.unitBuff.Owner.IsPlayer, this.unitBuff.Owner.Position, SKILL_RESULT_TYPE.CONFUSE_RECOVER, PlayerModel.Pos2IdxPlus1(!this.unitBuff.Owner.IsPlayer, propBakPosition));
				list.Add(item);
				if (this.unitBuff.Owner.deadBody != null)
				{
					array2[this.unitBuff.Owner.Position.row, this.unitBuff.Owner.Position.column] = this.unitBuff.Owner.deadBody;//之前的位置作为空城计后的墓地备份
					this.unitBuff.Owner.deadBody = null;
				}
				else
				{
					array2[this.unitBuff.Owner.Position.row, this.unitBuff.Owner.Position.column] = null;
				}
				array[propBakPosition.row, propBakPosition.column] = this.unitBuff.Owner;
				// The side flag and position change only after both grids are written, because the
				// grid writes above use the old values.
				this.unitBuff.Owner.IsPlayer = !this.unitBuff.Owner.IsPlayer;
				this.unitBuff.Owner.Position = propBakPosition;
				this.unitBuff.cancelSkill = true;
				if (this.mBuffData.effect_type == BuffModel.BUFF_TAG_CONFUSE)
				{
					this.unitBuff.Owner.Confused = false;
					// These two counters, irremove and no_avoid by slot, were raised when
					// confusion began and are lowered here by hand.
					this.unitBuff.Owner.GetUnitBuff().TempBuffProp.boolBuffMembL[BOOL_BUFF_MEM.irremove]--;
					this.unitBuff.Owner.GetUnitBuff().TempBuffProp.boolBuffMembL[BOOL_BUFF_MEM.no_avoid]--;
				}
				else
				{
					this.unitBuff.Owner.Controled = false;
				}
				list.AddRange(this.unitBuff.callbackUnit());
				// Returns early, so this call does not withdraw the buff values of a confused or
				// controlled unit.
				return list;
			case BuffModel.BUFF_TAG_SUMMON://308
			{
				UnitModel[,] array3;
				if (this.unitBuff.Owner.IsPlayer)
				{
					array3 = BattleController.Instance.PlayerUnits;
				}
				else
				{
					array3 = BattleController.Instance.EnemyUnits;
				}
				item = new SkillTargetInfo(this.unitBuff.Owner.IsPlayer, this.unitBuff.Owner.Position, SKILL_RESULT_TYPE.SUMMON_DISPEAR, 1);
				list.Add(item);
				this.unitBuff.Owner.Dead = true;
				this.unitBuff.Owner.Hp = 0;
				// The grid cell is rewritten only when a dead body is stored; this case also
				// returns before the value withdrawal.
				if (this.unitBuff.Owner.deadBody != null)
				{
					array3[this.unitBuff.Owner.Position.row, this.unitBuff.Owner.Position.column] = this.unitBuff.Owner.deadBody;
					this.unitBuff.Owner.deadBody = null;
				}
				return list;
			}
			}
		}
		if (EffectAdd != 0)
		{
			// skill_type is capped at 5 to fit the six slots 0 to 5; for example, skill_type 7
			// uses slot 5.
			int index = (mBuffData.skill_type > 5) ? 5 : mBuffData.skill_type;
			// DelBuffVal returns how much the stacked total really falls. That amount replaces
			// EffectAdd, is taken from the container's slot and is logged as a negative.
			EffectAdd = unitBuff.buffValManager.DelBuffVal(mBuffData.effect_type, BuffValManager.BuffType.EffectAdd, index, EffectAdd);
			unitBuff.EffectAdd[index] = unitBuff.EffectAdd[index] - EffectAdd;
			attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.EffectAdd, index, -EffectAdd));

		}
		if (EffectAddIngnore != 0)
		{
			int index = (mBuffData.skill_type > 5) ? 5 : mBuffData.skill_type;
			EffectAddIngnore = unitBuff.buffValManager.DelBuffVal(mBuffData.effect_type, BuffValManager.BuffType.EffectAddIngn, index, EffectAddIngnore);
			unitBuff.EffectAddIngnore[index] = unitBuff.EffectAddIngnore[index] - EffectAddIngnore;
			attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.EffectAddIng, index, -EffectAddIngnore));

		}
		if (ResistRatio != 0)
		{
			// The stacking list is keyed by ResistType, while the container is told the row's
			// resist type.
			ResistRatio = unitBuff.buffValManager.DelBuffVal(mBuffData.effect_type, BuffValManager.BuffType.Resist, ResistType, ResistRatio);
			unitBuff.removeFromResist(this.mBuffData.resist, ResistRatio);
			attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.Resist, this.mBuffData.resist, -ResistRatio));
		}
		if (DefSklRepeatRatio > 0 && DefSklRepeatTime > 0)
		{
			// Keyed by the repeat time with the ratio as the value, the same order that
			// addDefSklRepeatL uses.
			DefSklRepeatRatio = unitBuff.buffValManager.DelBuffVal(mBuffData.effect_type, BuffValManager.BuffType.DefSklRepeat, DefSklRepeatTime, DefSklRepeatRatio);
			unitBuff.removeFromDefSklRepeat(DefSklRepeatTime, DefSklRepeatRatio);
			attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.DefSklRepeat, DefSklRepeatTime, -DefSklRepeatRatio));
		}
		//复活生命 = 19
		if (this.GetValBuff(BUFF_MEMBERS.reviveOneself) != 0)
		{
			// Walks backwards so RemoveAt does not skip entries; one copy equal to this buff's
			// revive value is removed and logged.
			for (int i = this.unitBuff.TempBuffProp.ValBuffMembL[BUFF_MEMBERS.reviveOneself].Count - 1; i >= 0; i--)
			{
				if (this.unitBuff.TempBuffProp.ValBuffMembL[BUFF_MEMBERS.reviveOneself][i] == this.GetValBuff(BUFF_MEMBERS.reviveOneself))
				{
					this.unitBuff.TempBuffProp.ValBuffMembL[BUFF_MEMBERS.reviveOneself].RemoveAt(i);
					attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.ReviveSelf, -this.GetValBuff(BUFF_MEMBERS.reviveOneself)));
					break;
				}
			}
		}
		//出牌奖励 = 16
		if (GetValBuff(BUFF_MEMBERS.alterAward) != 0)
		{
			int val = GetValBuff(BUFF_MEMBERS.alterAward);
			// Each numeric member follows the same steps: ask BuffValManager for the real drop,
			// subtract it from the container, and log it as a negative.
			val = unitBuff.buffValManager.DelBuffVal(mBuffData.effect_type, BuffValManager.BuffType.ValBuff, BUFF_MEMBERS.alterAward, val);
			unitBuff.AddValBuff(BUFF_MEMBERS.alterAward, -val);
			attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.alterAward, -val));
		}
		if (GetValBuff(BUFF_MEMBERS.powerAdd) != 0)
		{
			int val = GetValBuff(BUFF_MEMBERS.powerAdd);
			val = unitBuff.buffValManager.DelBuffVal(mBuffData.effect_type, BuffValManager.BuffType.ValBuff, BUFF_MEMBERS.powerAdd, val);
			unitBuff.AddValBuff(BUFF_MEMBERS.powerAdd, -val);
			attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.Power, -val));
		}
		//防御 = 18
		if (GetValBuff(BUFF_MEMBERS.defence) != 0)
		{
			int val = GetValBuff(BUFF_MEMBERS.defence);
			val = unitBuff.buffValManager.DelBuffVal(mBuffData.effect_type, BuffValManager.BuffType.ValBuff, BUFF_MEMBERS.defence, val);
			unitBuff.AddValBuff(BUFF_MEMBERS.defence, -val);
			attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.defence, -val));
		}
		// Handles indices 0 to 13 generically; the log name is found by adding i to noIngnBuff.
		for (int i = 0; i <= 13; i++)
		{
			if (this.GetValBuff(i) != 0)
			{
				int val = this.GetValBuff(i);
				val = unitBuff.buffValManager.DelBuffVal(mBuffData.effect_type, BuffValManager.BuffType.ValBuff, i, val);
				this.unitBuff.AddValBuff(i, -val);
				attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.noIngnBuff + i, -val));
			}
		}

		for (int i = 0; i <= 13; i++)
		{
			// Each flag this buff set lowers the container's counter by one, never below 0. The
			// log entry carries 0 as its value.
			if (this.GetBoolBuff(i) && this.unitBuff.TempBuffProp.boolBuffMembL[i] > 0)
			{
				this.unitBuff.TempBuffProp.boolBuffMembL[i]--;
				attrChanges.Add(new NewLog.AttributeChanged(NewLog.AttributeName.boolBuffStart + i, 0));
			}
		}
		return list;
	}

	public int EffectRound
	{
		get
		{
			return this.effectRound;
		}
		set
		{
			this.effectRound = value;
		}
	}

	public int BuffId
	{
		get
		{
			return this.buffId;
		}
	}

	public DB_Buff GetBuffData()
	{
		return this.mBuffData;
	}

	public void SetBuffData(DB_Buff buffData)
	{
		this.mBuffData = buffData;
	}
}
