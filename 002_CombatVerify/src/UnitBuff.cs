/*
 * Holds the buffs, shield, resistances and stat modifiers of one combat unit, and applies, counts
 * down and strips them. A buff enters through appendBuff, which turns the skill bonus into a
 * percentage and rolls resistance for enemy-applied buffs. It then passes to buffEffect, which
 * applies the HP change, and to appendBuffEnd, which applies the other stats and files the
 * BuffModel into one of nine buckets. roundFlushBuff counts buckets down by round and
 * roundFlushBuff2 by BuffCastSkillCnt, undoing expired buffs through removeBuff and the
 * BuffValManager. Several methods reach into other units' buckets through the BattleController
 * grids and write to the LogManager, NewLogManager and CombatLogManager singletons, whose create
 * and end calls must stay paired.
 */
using System;
using System.Collections.Generic;
using CombatVerify;
using NewLog;

/// <summary>
/// Owner is the unit these buffs act on; methods here write its Hp, MaxHp and Power directly rather
/// than through a separate stat layer.
/// </summary>
[System.Serializable]
public class UnitBuff
{
    /// <summary>
    /// Supplies position, side, card id, HP and Power for every log entry and stat change made
    /// here.
    /// </summary>
    public UnitModel Owner;

    /// <summary>
    /// Tracks the lists and counters added by timed buffs, separate from the permanent values in
    /// ValBuffMemb and BoolBuffMemb; CheckBoolBuffMem and appendBuff combine both sources.
    /// </summary>
    public TempBuffMems TempBuffProp;

    /// <summary>
    /// Each numeric effect in appendBuffEnd passes through AddBuffVal, and the value it returns,
    /// not the raw table value, is what gets added to the unit. AddBuff is called once per append
    /// and DelBuff once per removed main model.
    /// </summary>
    public BuffValManager buffValManager;

    /// <summary>
    /// Cleared by roundFlushBuff only when the owner is still alive.
    /// </summary>
    public bool cancelDefSkill = false;

    /// <summary>
    /// Cleared at the start of every roundFlushBuff call, even for a dead owner, because the reset
    /// comes before the alive check.
    /// </summary>
    public bool cancelSkill = false;

    public const int SUCCESS_RATIO_OF_BLIND = 50;

    /// <summary>
    /// Match the kind argument of cleanNiceOrDevilBuff: 0 strips buffs the owner's own side
    /// applied, 1 strips those applied by the enemy.
    /// </summary>
    public const int CLEAN_NICE_BUFF = 0;

    public const int CLEAN_DEVIL_BUFF = 1;

    /// <summary>
    /// Nine buckets, indexed by number throughout: 0 own-side timed buffs, 1 enemy-applied timed
    /// buffs, 2 HP-per-round models, 3 wake_by_hurt, 5 mark, 6 exile, 7 helo, 8 a single shield
    /// model at index 0. Nothing in this class adds to bucket 4, though the loops over 3 to 7 visit
    /// it.
    /// </summary>
    private List<BuffModel>[] buffs = new List<BuffModel>[]
    {
        new List<BuffModel>(), new List<BuffModel>(), new List<BuffModel>(), new List<BuffModel>(), new List<BuffModel>(), new List<BuffModel>(), new List<BuffModel>(), new List<BuffModel>(), new List<BuffModel>()
    };

    /// <summary>
    /// Maps a repeat count to the summed ratio of all buffs granting it. removeFromDefSklRepeat
    /// only subtracts, so a key can stay behind with value 0.
    /// </summary>
    public Dictionary<int, int> DefSklRepeat = new Dictionary<int, int>();

    /// <summary>
    /// Reset to true at the start of each roundFlushBuff call, before the alive check.
    /// </summary>
    public bool canCastPasSkl = true;

    public bool deadPasSklCasted = false;

    /// <summary>
    /// Indexed by the buff's skill_type capped at 5, so six slots cover 0 to 5; filled by
    /// appendBuffEnd for buffs whose range is not 1.
    /// </summary>
    public int[] EffectAdd = new int[6];

    /// <summary>
    /// Same indexing as EffectAdd, filled only by buffs with range 1.
    /// </summary>
    public int[] EffectAddIngnore = new int[6];

    /// <summary>
    /// Keyed by resist type. appendBuff adds the entry under key 99 to the entry for the buff's own
    /// effect type on every enemy-applied roll, so 99 acts as a bonus against all types.
    /// </summary>
    public Dictionary<int, int> Resist = new Dictionary<int, int>();

    /// <summary>
    /// Permanent numeric members, including the shield amount, defence, alterAward and the best
    /// permanent revive ratio; timed contributions sit in TempBuffProp instead.
    /// </summary>
    private int[] ValBuffMemb = new int[BUFF_MEMBERS.ValBuffLen];

    /// <summary>
    /// Permanent flags; appendBuffEnd raises timed flags as counters in TempBuffProp, so readers
    /// should go through CheckBoolBuffMem.
    /// </summary>
    private bool[] BoolBuffMemb = new bool[BOOL_BUFF_MEM.Len];

    /// <summary>
    /// Returns the live array itself, so code working on another unit (removeAllBuff, callbackUnit,
    /// the mark step) removes entries from that unit's lists directly.
    /// </summary>
    public List<BuffModel>[] Buffs
    {
        get { return this.buffs; }
    }

    /// <summary>
    /// Buckets and arrays come from field initialisers; the constructor only binds the owner and
    /// creates the temp store and value manager.
    /// </summary>
    public UnitBuff(UnitModel owner)
    {
        this.Owner = owner;
        this.TempBuffProp = new TempBuffMems();
        this.buffValManager = new BuffValManager();
    }

    /// <summary>
    /// Creates the key on first use and sums after that; two buffs with repeat 2 and ratios 30 and
    /// 20 leave DefSklRepeat[2] at 50.
    /// </summary>
    public void addDefSklRepeat(int repeatCnt, int ratio)
    {
        if (this.DefSklRepeat.ContainsKey(repeatCnt))
        {
            this.DefSklRepeat[repeatCnt] += ratio;
        }
        else
        {
            this.DefSklRepeat.Add(repeatCnt, ratio);
        }
    }

    /// <summary>
    /// An unknown key is ignored; after the example above, removing ratio 30 for repeat 2 leaves 20
    /// and keeps the key.
    /// </summary>
    public void removeFromDefSklRepeat(int repeatCnt, int ratio)
    {
        if (!this.DefSklRepeat.ContainsKey(repeatCnt))
        {
            return;
        }

        this.DefSklRepeat[repeatCnt] -= ratio;
    }

    /// <summary>
    /// Returns 0 for a repeat count no buff has granted.
    /// </summary>
    public int getFromDefSklRepeat(int repeatCnt)
    {
        if (this.DefSklRepeat.ContainsKey(repeatCnt))
        {
            return this.DefSklRepeat[repeatCnt];
        }

        return 0;
    }

    /// <summary>
    /// Sums per type like addDefSklRepeat; two buffs adding 15 to type 3 give Resist[3] = 30.
    /// </summary>
    public void addToResist(int type, int value)
    {
        if (!this.Resist.ContainsKey(type))
        {
            this.Resist.Add(type, value);
        }
        else
        {
            this.Resist[type] += value;
        }
    }

    /// <summary>
    /// Returns 0 for an unknown type, so the resistance roll can add absent keys without a check.
    /// </summary>
    public int getFromResist(int type)
    {
        if (this.Resist.ContainsKey(type))
        {
            return this.Resist[type];
        }

        return 0;
    }

    /// <summary>
    /// Subtracts only from an existing key and keeps the key even when the total reaches 0.
    /// </summary>
    public void removeFromResist(int type, int value)
    {
        if (this.Resist.ContainsKey(type))
        {
            this.Resist[type] -= value;
        }
    }

    /// <summary>
    /// No range check here or in the other accessors; an index outside the array throws
    /// IndexOutOfRangeException.
    /// </summary>
    public int GetValBuff(int index)
    {
        return this.ValBuffMemb[index];
    }

    /// <summary>
    /// Overwrites the member; the shield-expiry paths use it to zero the shield after reporting its
    /// loss.
    /// </summary>
    public void SetValBuff(int index, int value)
    {
        this.ValBuffMemb[index] = value;
    }

    /// <summary>
    /// Used for stacking members such as shield, defence and alterAward, where each append adds to
    /// the running total.
    /// </summary>
    public void AddValBuff(int index, int value)
    {
        this.ValBuffMemb[index] += value;
    }

    /// <summary>
    /// Reads only the permanent flag; timed flags are counters in TempBuffProp and are seen only by
    /// CheckBoolBuffMem.
    /// </summary>
    public bool GetBoolBuff(int index)
    {
        return this.BoolBuffMemb[index];
    }

    public void SetBoolBuff(int index, bool value)
    {
        this.BoolBuffMemb[index] = value;
    }

    /// <summary>
    /// True when the flag is set permanently or at least one timed buff still holds it, so flags
    /// from both sources count.
    /// </summary>
    public bool CheckBoolBuffMem(int buffMemId)
    {
        // Ids outside 0 to 13 return false instead of throwing; the bound is fixed at 14 here
        // rather than read from BOOL_BUFF_MEM.Len.
        if (buffMemId < 0 || buffMemId >= 14)
        {
            return false;
        }

        if (this.GetBoolBuff(buffMemId) || this.TempBuffProp.boolBuffMembL[buffMemId] > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the combined check, so a timed mark counts as marked.
    /// </summary>
    public bool checkIsBeMarked()
    {
        return this.CheckBoolBuffMem(BOOL_BUFF_MEM.mark);
    }



    /// <summary>
    /// Merges several timed bonuses for one member into a single value: the largest positive plus
    /// the most negative when both signs appear, otherwise the extreme of the side present. An
    /// empty list gives 0.
    /// </summary>
    public static int getMaxPropAddByBuff(List<int> valList)
    {
        int nret = 0;
        if (valList.Count > 0)
        {
            // List.Sort reorders the caller's list in place, so the TempBuffProp lists passed in
            // by appendBuff are left sorted.
            valList.Sort();
            int max = valList[valList.Count - 1];
            int min = valList[0];
            // Examples: [-10, 5, 20] gives 20 + (-10) = 10; [5, 20] gives 20; [-10, -3] gives -10;
            // [0, -5] falls to the last branch because max is not above 0, giving -5.
            if (max > 0 && min < 0)
            {
                nret = max + min;
            }
            else if (max > 0)
            {
                nret = max;
            }
            else
            {
                nret = min;
            }
        }

        return nret;
    }

    /// <summary>
    /// Applies one tick of a bucket-2 HP buff to the owner and returns the result entries; it
    /// writes its own BuffRefresh entry and the HP and shield totals of the current BuffEffectlog.
    /// </summary>
    private List<SkillTargetInfo> addHpPerRound(BuffModel tempBuff)
    {
        List<SkillTargetInfo> list = new List<SkillTargetInfo>();
        // The refresh entry is opened before any check and closed at the end, so a tick that does
        // nothing (zero amount, full HP or invincible) still leaves an entry without SetLog data.
        NewLogManager.Instance.CreateNewLog(LogActionType.BuffRefresh,
            NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId);

        int perHp = 0;

        if (tempBuff.HpAddPoint != 0)
        {
            perHp += tempBuff.HpAddPoint;
        }

        // The side that applied the buff decides the direction: enemy-applied buffs always damage
        // and own-side buffs always heal, whatever the stored sign; HpAddPoint of 30 applied by an
        // enemy becomes -30.
        if (perHp > 0 && tempBuff.IsEnemyAppend || perHp < 0 && !tempBuff.IsEnemyAppend)
        {
            perHp = -perHp;
        }

        if (perHp != 0)
        {
            if (perHp > 0)
            {
                // Healing is capped at missing HP: MaxHp 100, Hp 90 and perHp 25 give addHpMax 10,
                // so the first branch reports 10 and sets Hp to 100. At full HP addHpMax is 0,
                // neither branch matches and no heal is logged.
                int addHpMax = this.Owner.MaxHp - this.Owner.Hp;
                if (perHp > addHpMax && addHpMax > 0)
                {
                    list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position, SKILL_RESULT_TYPE.BUFF_HP,
                        addHpMax));
                    NewLogManager.Instance.CurBuffRefreshLog.SetLog(tempBuff.BuffId, addHpMax, 0, tempBuff.EffectRound);
                    LogManager.Instance.CurBuffEffectlog.BuffHp += addHpMax;
                    this.Owner.Hp = this.Owner.MaxHp;
                }
                else if (perHp <= addHpMax)
                {
                    list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position, SKILL_RESULT_TYPE.BUFF_HP,
                        perHp));
                    NewLogManager.Instance.CurBuffRefreshLog.SetLog(tempBuff.BuffId, perHp, 0, tempBuff.EffectRound);
                    LogManager.Instance.CurBuffEffectlog.BuffHp += perHp;
                    this.Owner.Hp += perHp;
                }
            }
            else if (perHp < 0 && !this.CheckBoolBuffMem(BOOL_BUFF_MEM.invincible))
            {
                // Damage is skipped while the owner is invincible. Effect type 1 goes through
                // LossLifeWithoutDefence, type 21 through lossLifeWithoutBounce with 0, and every
                // other type through lossLifeWithoutBounce with 1. Only the last two report shield
                // loss.
                if (tempBuff.GetBuffData().effect_type == 1)
                {
                    UnitModel.HPLossInfo _out;
                    list.AddRange(this.Owner.LossLifeWithoutDefence(-perHp, out _out));
                    NewLogManager.Instance.CurBuffRefreshLog.SetLog(tempBuff.BuffId, -_out.defLoss, 0,
                        tempBuff.EffectRound);
                    LogManager.Instance.CurBuffEffectlog.BuffHp += -_out.defLoss;
                    // Morale is granted from the HP actually lost (defLoss), not from the
                    // requested amount, and only when the owner has an active skill.
                    if (this.Owner.ActiveSkill != null)
                    {
                        NewLogManager.Instance.CurBuffRefreshLog.MoraleAdd =
                            this.Owner.ActiveSkill.addMorale(_out.defLoss, 0);
                    }
                }
                else if (tempBuff.GetBuffData().effect_type == 21)
                {
                    UnitModel.HPLossInfo _out;
                    UnitModel.LogInfo _out2;
                    list.AddRange(this.Owner.lossLifeWithoutBounce(-perHp, 0, out _out, out _out2));
                    NewLogManager.Instance.CurBuffRefreshLog.SetLog(tempBuff.BuffId, -_out.defLoss, -_out2.shieldLost,
                        tempBuff.EffectRound);
                    LogManager.Instance.CurBuffEffectlog.BuffHp += -_out.defLoss;
                    LogManager.Instance.CurBuffEffectlog.BuffShield += -_out2.shieldLost;
                    if (this.Owner.ActiveSkill != null)
                    {
                        NewLogManager.Instance.CurBuffRefreshLog.MoraleAdd =
                            this.Owner.ActiveSkill.addMorale(_out.defLoss, 0);
                    }
                }
                else
                {
                    UnitModel.HPLossInfo _out;
                    UnitModel.LogInfo _out2;
                    list.AddRange(this.Owner.lossLifeWithoutBounce(-perHp, 1, out _out, out _out2));
                    NewLogManager.Instance.CurBuffRefreshLog.SetLog(tempBuff.BuffId, -_out.defLoss, -_out2.shieldLost,
                        tempBuff.EffectRound);
                    LogManager.Instance.CurBuffEffectlog.BuffHp += -_out.defLoss;
                    LogManager.Instance.CurBuffEffectlog.BuffShield += -_out2.shieldLost;
                    if (this.Owner.ActiveSkill != null)
                    {
                        NewLogManager.Instance.CurBuffRefreshLog.MoraleAdd =
                            this.Owner.ActiveSkill.addMorale(_out.defLoss, 0);
                    }
                }
            }
        }

        NewLogManager.Instance.EndCurLog();
        return list;
    }

    /// <summary>
    /// Round-end upkeep: counts down EffectRound, applies HP ticks, expires the shield and removes
    /// finished buffs. isMyRound chooses which side's buffs advance: own-side ones on the owner's
    /// round and enemy-applied ones on the other round.
    /// </summary>
    public void roundFlushBuff(bool isMyRound)
    {
        if (this.cancelSkill)
        {
            this.cancelSkill = false;
        }

        if (this.canCastPasSkl == false)
        {
            this.canCastPasSkl = true;
        }

        // A dead owner returns here, before any log is opened, so the create and end calls below
        // stay paired.
        if (!this.Owner.CheckCharAlive())
        {
            return;
        }

        if (this.cancelDefSkill)
        {
            this.cancelDefSkill = false;
        }

        // Opens the combat skill log and a BuffEffectlog for this unit; both stay open for the
        // whole method and are closed in the same order at the end.
        CombatLogManager.Instance().NewSkillLog(0);
        LogManager.Instance.CreateNewLog(LogType.BuffEffectlog);
        LogManager.Instance.CurBuffEffectlog.Init(LogManager.ConvertPos(this.Owner.Position, this.Owner.IsPlayer));
        // Loops walk backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int i = this.buffs[2].Count - 1; i >= 0; i--)
        {
            BuffModel tempBuff = this.buffs[2][i];
            // A bucket-2 buff ticks only on the round of the side that applied it, so enemy damage
            // lands on the enemy's round and own healing on the owner's round.
            if (tempBuff.IsEnemyAppend && !isMyRound)
            {
                // A buff with EffectRound 0 is never counted down here, so it ticks every matching
                // round until roundFlushBuff2 or a clean removes it.
                if (tempBuff.EffectRound > 0)
                {
                    int hpRoundPerRound;
                    tempBuff.EffectRound = hpRoundPerRound = tempBuff.EffectRound - 1;
                    if (hpRoundPerRound == 0)
                    {
                        List<AttributeChanged> attriChanges;
                        // removeBuff gets false here but true for every other bucket, and no
                        // DelBuff follows, because the HP model was never registered with AddBuff.
                        CombatLogManager.Instance().AddSkillTargetInfoes(tempBuff.removeBuff(false, out attriChanges));
                        this.buffs[2].RemoveAt(i);
                    }
                }

                // The tick still applies to a buff just removed on this pass, so a 3-round HP buff
                // deals all three ticks, the last one on the round it expires.
                CombatLogManager.Instance().AddSkillTargetInfoes(this.addHpPerRound(tempBuff));
                // Once the owner reaches 0 HP, later HP buffs in the bucket are not processed this
                // round; the shield and other buckets below still are.
                if (this.Owner.Hp == 0)
                {
                    break;
                }
            }
            else if (!tempBuff.IsEnemyAppend && isMyRound)
            {
                if (tempBuff.EffectRound > 0)
                {
                    int hpRoundPerRound;
                    tempBuff.EffectRound = hpRoundPerRound = tempBuff.EffectRound - 1;
                    if (hpRoundPerRound == 0)
                    {
                        List<AttributeChanged> attriChanges;
                        CombatLogManager.Instance().AddSkillTargetInfoes(tempBuff.removeBuff(false, out attriChanges));
                        this.buffs[2].RemoveAt(i);
                    }
                }

                CombatLogManager.Instance().AddSkillTargetInfoes(this.addHpPerRound(tempBuff));
                if (this.Owner.Hp == 0)
                {
                    break;
                }
            }
        }

        if (isMyRound)
        {
            // Only the first shield model is checked; appendBuffEnd keeps at most one and extends
            // its rounds when a longer shield arrives.
            if (this.buffs[8].Count > 0)
            {
                int shieldLost = 0;
                BuffModel shield = this.buffs[8][0];
                // The shield counts down only on the round of the side that applied it first,
                // since later shields change EffectRound but not IsEnemyAppend.
                if (!shield.IsEnemyAppend && shield.EffectRound > 0)
                {
                    int shieldRound;
                    shield.EffectRound = shieldRound = shield.EffectRound - 1;
                    if (shieldRound == 0)
                    {
                        // The loss is reported as the negated shield amount, so a shield of 120
                        // produces LOST_SHIELD -120 before the member is zeroed.
                        CombatLogManager.Instance()
                            .AddSkillTargetInfo(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                                SKILL_RESULT_TYPE.LOST_SHIELD, -this.GetValBuff(BUFF_MEMBERS.shield)));
                        shieldLost = -this.GetValBuff(BUFF_MEMBERS.shield);
                        LogManager.Instance.CurBuffEffectlog.BuffShield += shieldLost;
                        this.SetValBuff(BUFF_MEMBERS.shield, 0);
                        this.buffs[8].Clear();
                    }
                }

                // A refresh entry with the remaining rounds is written every round while a shield
                // exists, even when it did not count down.
                NewLogManager.Instance.CreateNewLog(LogActionType.BuffRefresh,
                    NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId);
                NewLogManager.Instance.CurBuffRefreshLog.SetLog(shield.BuffId, 0, shieldLost, shield.EffectRound);
                NewLogManager.Instance.EndCurLog();
            }

            // Bucket 0 holds only own-side buffs, so it advances only on the owner's round; bucket
            // 1 is handled in the other branch.
            for (int i = this.buffs[0].Count - 1; i >= 0; i--)
            {
                BuffModel nice = this.buffs[0][i];
                if (nice.EffectRound > 0)
                {
                    int niceRound;
                    nice.EffectRound = niceRound = nice.EffectRound - 1;
                    if (niceRound == 0)
                    {
                        List<AttributeChanged> attriChanges;
                        CombatLogManager.Instance().AddSkillTargetInfoes(nice.removeBuff(true, out attriChanges));
                        // Removal order is removeBuff, then DelBuff by effect type, then RemoveAt,
                        // then a BuffRemove entry built from the attribute changes removeBuff
                        // reported.
                        this.buffValManager.DelBuff(nice.GetBuffData().effect_type);
                        this.buffs[0].RemoveAt(i);
                        NewLogManager.Instance.CreateNewLog(LogActionType.BuffRemove,
                            NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                            nice.BuffId);
                        NewLogManager.Instance.CurRemoveBuffLog.AttriChanged = attriChanges.ToArray();
                        NewLogManager.Instance.EndCurLog();
                    }
                }

                // Every visited buff also gets a refresh entry; one removed on this pass is logged
                // with 0 rounds left.
                NewLogManager.Instance.CreateNewLog(LogActionType.BuffRefresh,
                    NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId);
                NewLogManager.Instance.CurBuffRefreshLog.SetLog(nice.BuffId, 0, 0, nice.EffectRound);
                NewLogManager.Instance.EndCurLog();
            }

            // Buckets 3 to 7 hold buffs from both sides, so only own-side ones are counted down
            // and logged on the owner's round.
            for (int k = 3; k <= 7; k++)
            {
                for (int i = this.buffs[k].Count - 1; i >= 0; i--)
                {
                    BuffModel friendDevil = this.buffs[k][i];
                    if (!friendDevil.IsEnemyAppend)
                    {
                        if (friendDevil.EffectRound > 0)
                        {
                            int friendDevilRound;
                            friendDevil.EffectRound = friendDevilRound = friendDevil.EffectRound - 1;
                            if (friendDevilRound == 0)
                            {
                                List<AttributeChanged> attriChanges;
                                CombatLogManager.Instance()
                                    .AddSkillTargetInfoes(friendDevil.removeBuff(true, out attriChanges));
                                this.buffValManager.DelBuff(friendDevil.GetBuffData().effect_type);
                                this.buffs[k].RemoveAt(i);
                                NewLogManager.Instance.CreateNewLog(LogActionType.BuffRemove,
                                    NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer),
                                    this.Owner.BaseCardId, friendDevil.BuffId);
                                NewLogManager.Instance.CurRemoveBuffLog.AttriChanged = attriChanges.ToArray();
                                NewLogManager.Instance.EndCurLog();
                            }
                        }

                        NewLogManager.Instance.CreateNewLog(LogActionType.BuffRefresh,
                            NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId);
                        NewLogManager.Instance.CurBuffRefreshLog.SetLog(friendDevil.BuffId, 0, 0,
                            friendDevil.EffectRound);
                        NewLogManager.Instance.EndCurLog();
                    }
                }
            }
        }
        else
        {
            if (this.buffs[8].Count > 0)
            {
                int shieldLost = 0;
                BuffModel shield = this.buffs[8][0];
                // Mirror of the shield step above for a shield the enemy applied.
                if (shield.IsEnemyAppend && shield.EffectRound > 0)
                {
                    int shieldRound;
                    shield.EffectRound = shieldRound = shield.EffectRound - 1;
                    if (shieldRound == 0)
                    {
                        CombatLogManager.Instance()
                            .AddSkillTargetInfo(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                                SKILL_RESULT_TYPE.LOST_SHIELD, -this.GetValBuff(BUFF_MEMBERS.shield)));
                        shieldLost = -this.GetValBuff(BUFF_MEMBERS.shield);
                        LogManager.Instance.CurBuffEffectlog.BuffShield += shieldLost;
                        this.SetValBuff(BUFF_MEMBERS.shield, 0);
                        this.buffs[8].Clear();
                    }
                }

                NewLogManager.Instance.CreateNewLog(LogActionType.BuffRefresh,
                    NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId);
                NewLogManager.Instance.CurBuffRefreshLog.SetLog(shield.BuffId, 0, shieldLost, shield.EffectRound);
                NewLogManager.Instance.EndCurLog();
            }

            // Enemy-applied timed buffs advance only on the enemy's round.
            for (int l = this.buffs[1].Count - 1; l >= 0; l--)
            {
                BuffModel evil = this.buffs[1][l];
                if (evil.EffectRound > 0)
                {
                    int evilRound;
                    evil.EffectRound = evilRound = evil.EffectRound - 1;
                    if (evilRound == 0)
                    {
                        List<AttributeChanged> attriChanges;
                        CombatLogManager.Instance().AddSkillTargetInfoes(evil.removeBuff(true, out attriChanges));
                        this.buffValManager.DelBuff(evil.GetBuffData().effect_type);
                        this.buffs[1].RemoveAt(l);
                        NewLogManager.Instance.CreateNewLog(LogActionType.BuffRemove,
                            NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                            evil.BuffId);
                        NewLogManager.Instance.CurRemoveBuffLog.AttriChanged = attriChanges.ToArray();
                        NewLogManager.Instance.EndCurLog();
                    }
                }

                NewLogManager.Instance.CreateNewLog(LogActionType.BuffRefresh,
                    NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId);
                NewLogManager.Instance.CurBuffRefreshLog.SetLog(evil.BuffId, 0, 0, evil.EffectRound);
                NewLogManager.Instance.EndCurLog();
            }

            // Only enemy-applied buffs in buckets 3 to 7 are counted down here.
            for (int m = 3; m <= 7; m++)
            {
                for (int i = this.buffs[m].Count - 1; i >= 0; i--)
                {
                    BuffModel enemyFriendDevil = this.buffs[m][i];
                    if (enemyFriendDevil.IsEnemyAppend && enemyFriendDevil.EffectRound > 0)
                    {
                        int enemyFriendDevilRound;
                        enemyFriendDevil.EffectRound = enemyFriendDevilRound = enemyFriendDevil.EffectRound - 1;
                        if (enemyFriendDevilRound == 0)
                        {
                            List<AttributeChanged> attriChanges;
                            CombatLogManager.Instance()
                                .AddSkillTargetInfoes(enemyFriendDevil.removeBuff(true, out attriChanges));
                            this.buffValManager.DelBuff(enemyFriendDevil.GetBuffData().effect_type);
                            this.buffs[m].RemoveAt(i);
                            NewLogManager.Instance.CreateNewLog(LogActionType.BuffRemove,
                                NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                                enemyFriendDevil.BuffId);
                            NewLogManager.Instance.CurRemoveBuffLog.AttriChanged = attriChanges.ToArray();
                            NewLogManager.Instance.EndCurLog();
                        }
                    }

                    // Unlike the owner's-round branch, this refresh entry is written for every
                    // buff in these buckets, including own-side ones that were not counted down.
                    NewLogManager.Instance.CreateNewLog(LogActionType.BuffRefresh,
                        NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId);
                    NewLogManager.Instance.CurBuffRefreshLog.SetLog(enemyFriendDevil.BuffId, 0, 0,
                        enemyFriendDevil.EffectRound);
                    NewLogManager.Instance.EndCurLog();
                }
            }
        }

        // Closes the BuffEffectlog and the combat skill log opened at the start, including when
        // the HP loop ended early.
        LogManager.Instance.EndCurLog();
        CombatLogManager.Instance().EndSkillLog();
    }

    /// <summary>
    /// Counts buffs down by BuffCastSkillCnt instead of EffectRound and removes those that reach
    /// zero. It applies no HP ticks, does not check which side applied a buff, writes no BuffRemove
    /// or refresh entries and does not visit bucket 1.
    /// </summary>
    public void roundFlushBuff2()
    {
        if (!this.Owner.CheckCharAlive())
        {
            return;
        }

        CombatLogManager.Instance().NewSkillLog(0);
        LogManager.Instance.CreateNewLog(LogType.BuffEffectlog);
        LogManager.Instance.CurBuffEffectlog.Init(LogManager.ConvertPos(this.Owner.Position, this.Owner.IsPlayer));
        for (int i = this.buffs[2].Count - 1; i >= 0; i--)
        {
            BuffModel tempBuff = this.buffs[2][i];
            if (tempBuff.BuffCastSkillCnt > 0)
            {
                // Only counts above 0 are decremented: a count of 2 becomes 1 on the first call
                // and 0 on the second, which removes the buff; a count of 0 means the buff is not
                // counted this way.
                if (--tempBuff.BuffCastSkillCnt == 0)
                {
                    List<AttributeChanged> attriChanges;
                    CombatLogManager.Instance().AddSkillTargetInfoes(tempBuff.removeBuff(false, out attriChanges));
                    this.buffs[2].RemoveAt(i);
                }
            }

            // The HP check stays from the round loop; nothing in this loop changes HP.
            if (this.Owner.Hp == 0)
            {
                break;
            }
        }

        if (this.buffs[8].Count > 0)
        {
            int shieldLost = 0;
            BuffModel shield = this.buffs[8][0];
            if (shield.BuffCastSkillCnt > 0)
            {
                // On expiry the shield is reported and zeroed exactly as in roundFlushBuff.
                if (--shield.BuffCastSkillCnt == 0)
                {
                    CombatLogManager.Instance()
                        .AddSkillTargetInfo(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                            SKILL_RESULT_TYPE.LOST_SHIELD, -this.GetValBuff(BUFF_MEMBERS.shield)));
                    shieldLost = -this.GetValBuff(BUFF_MEMBERS.shield);
                    LogManager.Instance.CurBuffEffectlog.BuffShield += shieldLost;
                    this.SetValBuff(BUFF_MEMBERS.shield, 0);
                    this.buffs[8].Clear();
                }
            }
        }

        for (int i = this.buffs[0].Count - 1; i >= 0; i--)
        {
            BuffModel nice = this.buffs[0][i];
            if (nice.BuffCastSkillCnt > 0)
            {
                if (--nice.BuffCastSkillCnt == 0)
                {
                    List<AttributeChanged> attriChanges;
                    CombatLogManager.Instance().AddSkillTargetInfoes(nice.removeBuff(true, out attriChanges));
                    this.buffValManager.DelBuff(nice.GetBuffData().effect_type);
                    this.buffs[0].RemoveAt(i);
                }
            }
        }

        // Any buff in buckets 3 to 7 with a positive count is decremented, whichever side applied
        // it.
        for (int k = 3; k <= 7; k++)
        {
            for (int i = this.buffs[k].Count - 1; i >= 0; i--)
            {
                BuffModel friendDevil = this.buffs[k][i];
                if (friendDevil.BuffCastSkillCnt > 0)
                {
                    if (--friendDevil.BuffCastSkillCnt == 0)
                    {
                        List<AttributeChanged> attriChanges;
                        CombatLogManager.Instance()
                            .AddSkillTargetInfoes(friendDevil.removeBuff(true, out attriChanges));
                        this.buffValManager.DelBuff(friendDevil.GetBuffData().effect_type);
                        this.buffs[k].RemoveAt(i);
                    }
                }
            }
        }

        LogManager.Instance.EndCurLog();
        CombatLogManager.Instance().EndSkillLog();
    }

    /// <summary>
    /// Applies everything in the buff row other than instant HP and morale, records each change in
    /// attrChanges and the returned list, and stores the BuffModel when the buff is timed.
    /// attrChanges is the caller's list and is extended in place. For SkillType 4, exParam is used
    /// as a base value; for other skills it is the percentage bonus computed in appendBuff.
    /// </summary>
    public List<SkillTargetInfo> appendBuffEnd(UnitModel appender, DB_Buff csvBuff, bool isEnemyAppend,
        SkillModel appendSkill, int buffRound, int buffCastSkillCnt, List<AttributeChanged> attrChanges, float exParam)
    {
        List<SkillTargetInfo> list = new List<SkillTargetInfo>();

        // 护盾处理
        if (csvBuff.shield_val != 0 || csvBuff.shield_power != 0)
        {
            // Adds a flat value and a percentage of the appender's Power (or of exParam for
            // SkillType 4). shield_val 100, shield_power 50 and Power 400 give 100 + 200 = 300.
            int shieldPointAdd = 0; // 护盾增加的总vlaue
            if (csvBuff.shield_val != 0)
            {
                shieldPointAdd += csvBuff.shield_val;
            }

            if (csvBuff.shield_power != 0)
            {
                if (appendSkill.SkillType != 4)
                {
                    shieldPointAdd += (int)(csvBuff.shield_power * appender.Power / 100f);
                }
                else
                {
                    shieldPointAdd += (int)(csvBuff.shield_power * exParam / 100f);
                }
            }

            // The bonus applies unless the target has no_award or the skill is SkillType 4; with
            // exParam 20 the 300 above becomes 360.
            if (!this.CheckBoolBuffMem(BOOL_BUFF_MEM.no_award) && appendSkill.SkillType != 4)
            {
                shieldPointAdd = (int)(shieldPointAdd * (1f + exParam / 100f));
            }

            // A single shield model is kept: the first shield creates it, and later shields only
            // lengthen its rounds when theirs is longer, while the amounts still add up in the
            // shield member.
            if (this.buffs[8].Count == 0)
            {
                BuffModel shieldBuffmodel = new BuffModel(csvBuff.id, this);
                shieldBuffmodel.EffectRound = buffRound;
                shieldBuffmodel.IsEnemyAppend = isEnemyAppend;
                this.buffs[8].Add(shieldBuffmodel);
            }
            else if (this.buffs[8][0].EffectRound < buffRound)
            {
                this.buffs[8][0].EffectRound = buffRound;
            }

            this.AddValBuff(BUFF_MEMBERS.shield, shieldPointAdd);
            list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position, SKILL_RESULT_TYPE.ADD_SHIELD,
                shieldPointAdd));
            attrChanges.Add(new AttributeChanged(AttributeName.shield, shieldPointAdd));
            LogManager.Instance.CurBuffAppendLog.TargetShield += shieldPointAdd;
        }

        // 实例化buff
        BuffModel buffmodel = new BuffModel(csvBuff.id, this);
        // This is the main model for the buff, separate from any shield model above and any HP
        // model buffEffect created.
        buffmodel.EffectRound = buffRound;
        // Own-side buffs get one more cast count than requested, so a count of 2 is stored as 3;
        // enemy-applied buffs keep the requested count.
        if (buffCastSkillCnt > 0)
        {
            if (isEnemyAppend)
            {
                buffmodel.BuffCastSkillCnt = buffCastSkillCnt;
            }
            else
            {
                buffmodel.BuffCastSkillCnt = buffCastSkillCnt + 1;
            }
        }

        // no_magic strips own-side buffs (kind 0, including the shield) and immune strips
        // enemy-applied ones (kind 1), both before this buff's stats are applied, so the new buff
        // is never removed by its own clean.
        if (csvBuff.no_magic > 0)
        {
            list.AddRange(this.cleanNiceOrDevilBuff(0));
        }

        if (csvBuff.immune > 0)
        {
            list.AddRange(this.cleanNiceOrDevilBuff(1));
        }

        // Power change = CalEffectSource part + flat power_add_point + power_add percent of the
        // target's Power (or of exParam for SkillType 4); power_add 10 on a target with Power 500
        // adds 50.
        int power = 0;
        if (csvBuff.effect_power_x > 0)
        {
            power += (int)SkillModel.CalEffectSource(appender, this.Owner, csvBuff.effect_power_x,
                (float)csvBuff.effect_power_ratio);
        }

        power += csvBuff.power_add_point;
        if (csvBuff.power_add != 0)
        {
            if (appendSkill.SkillType != 4)
            {
                power += (int)(csvBuff.power_add * this.Owner.Power / 100f);
            }
            else
            {
                power += (int)(csvBuff.power_add * exParam / 100f);
            }
        }

        if (power != 0)
        {
            // SkillType 4 scales the total again by the target's extra-attribute power percentage
            // when that data exists: 100 with nBase.power 20 becomes 120.
            if (appendSkill.SkillType == 4)
            {
                DB_BaseUnitTypeAttribute nBase = this.Owner.getExAttrData();
                if (nBase != null)
                {
                    power = (int)(power * (1f + nBase.power / 100f));
                }
            }

            // The raw value is kept on the model, while the value AddBuffVal returns is what
            // actually reaches the owner's Power and the logs.
            buffmodel.SetValBuff(BUFF_MEMBERS.powerAdd, power);
            power = this.buffValManager.AddBuffVal(csvBuff.effect_type, BuffValManager.BuffType.ValBuff,
                BUFF_MEMBERS.powerAdd, power);
            this.Owner.Power += power;
            // Power is clamped at 0, so a large debuff cannot drive it negative.
            if (this.Owner.Power < 0)
            {
                this.Owner.Power = 0;
            }

            list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                SKILL_RESULT_TYPE.BUFF_ADD_POWER, power));
            attrChanges.Add(new AttributeChanged(AttributeName.Power, power));
            LogManager.Instance.CurBuffAppendLog.TargetPow += power;
        }

        // Defence combines defence_power percent of the appender's Power with defence_hp percent
        // of the target's Power, and is stored in the defence member rather than on the owner.
        int defense = 0;
        if (csvBuff.defence_power != 0)
        {
            defense = (int)(csvBuff.defence_power * appender.Power / 100f);
        }

        if (csvBuff.defence_hp != 0)
        {
            defense += (int)(csvBuff.defence_hp * this.Owner.Power / 100f);
        }

        if (defense != 0)
        {
            buffmodel.SetValBuff(BUFF_MEMBERS.defence, defense);
            defense = this.buffValManager.AddBuffVal(csvBuff.effect_type, BuffValManager.BuffType.ValBuff,
                BUFF_MEMBERS.defence, defense);
            this.AddValBuff(BUFF_MEMBERS.defence, defense);
            attrChanges.Add(new AttributeChanged(AttributeName.defence, defense));
        }

        // Range 1 buffs feed EffectAddIngnore and others feed EffectAdd. The slot is skill_type
        // capped at 5, so skill_type 8 lands in slot 5.
        if (csvBuff.effect_add != 0)
        {
            if (csvBuff.range == 1)
            {
                int effectType;
                int friendEffectAdd;
                friendEffectAdd = buffmodel.EffectAddIngnore = csvBuff.effect_add;
                effectType = (csvBuff.skill_type > 5) ? 5 : csvBuff.skill_type;
                buffmodel.EffectType = effectType;
                friendEffectAdd = this.buffValManager.AddBuffVal(csvBuff.effect_type,
                    BuffValManager.BuffType.EffectAddIngn, effectType, friendEffectAdd);
                this.EffectAddIngnore[effectType] += friendEffectAdd;
                attrChanges.Add(new AttributeChanged(AttributeName.EffectAddIng, effectType,
                    friendEffectAdd));
            }
            else
            {
                int effectType;
                int effectAdd;
                effectAdd = buffmodel.EffectAdd = csvBuff.effect_add;
                effectType = (csvBuff.skill_type > 5) ? 5 : csvBuff.skill_type;
                buffmodel.EffectType = effectType;
                effectAdd = this.buffValManager.AddBuffVal(csvBuff.effect_type, BuffValManager.BuffType.EffectAdd,
                    effectType, effectAdd);
                this.EffectAdd[effectType] += effectAdd;
                attrChanges.Add(new AttributeChanged(AttributeName.EffectAdd, effectType, effectAdd));
            }
        }

        // The model records type and ratio for later removal, and the value AddBuffVal returns is
        // added under that resist type.
        if (csvBuff.resist != 0)
        {
            int resist = buffmodel.ResistType = csvBuff.resist;
            int resist_ratio = buffmodel.ResistRatio = csvBuff.resist_ratio;
            resist_ratio = this.buffValManager.AddBuffVal(csvBuff.effect_type, BuffValManager.BuffType.Resist, resist,
                resist_ratio);
            this.addToResist(resist, resist_ratio);
            attrChanges.Add(new AttributeChanged(AttributeName.Resist, resist, resist_ratio));
        }

        // Keyed by default_skill_repeat_time, so buffs granting the same repeat count share one
        // entry in DefSklRepeat.
        if (csvBuff.default_skill_repeat_ratio != 0)
        {
            int ratio = buffmodel.DefSklRepeatRatio = csvBuff.default_skill_repeat_ratio;
            int repeat = buffmodel.DefSklRepeatTime = csvBuff.default_skill_repeat_time;
            ratio = this.buffValManager.AddBuffVal(csvBuff.effect_type, BuffValManager.BuffType.DefSklRepeat, repeat,
                ratio);
            this.addDefSklRepeat(repeat, ratio);
            attrChanges.Add(new AttributeChanged(AttributeName.DefSklRepeat, repeat,
                ratio));
        }

        // A permanent buff (no rounds and no cast count) keeps only the highest revive ratio in
        // the member, so 30 then 20 leaves 30. A timed one adds its ratio to the TempBuffProp list
        // instead.
        if (csvBuff.revive_oneself != 0)
        {
            buffmodel.SetValBuff(BUFF_MEMBERS.reviveOneself, csvBuff.revive_hp_ratio);
            if (buffRound == 0 && buffCastSkillCnt == 0)
            {
                if (this.GetValBuff(BUFF_MEMBERS.reviveOneself) < csvBuff.revive_hp_ratio)
                {
                    this.SetValBuff(BUFF_MEMBERS.reviveOneself, csvBuff.revive_hp_ratio);
                }
            }
            else
            {
                this.TempBuffProp.ValBuffMembL[BUFF_MEMBERS.reviveOneself].Add(csvBuff.revive_hp_ratio);
            }

            attrChanges.Add(new AttributeChanged(AttributeName.ReviveSelf, csvBuff.revive_hp_ratio));
            LogManager.Instance.CurBuffAppendLog.TargetRiviveRatio = csvBuff.revive_hp_ratio;
        }

        // Only one mark per side: before marking, every living unit on the owner's side that is
        // already marked, the owner included, loses its bucket-5 buff.
        if (csvBuff.mark != 0)
        {
            UnitModel[,] orgOwnerGrid;
            if (this.Owner.IsPlayer)
            {
                orgOwnerGrid = BattleController.Instance.PlayerUnits;
            }
            else
            {
                orgOwnerGrid = BattleController.Instance.EnemyUnits;
            }

            foreach (UnitModel current in orgOwnerGrid)
            {
                if (!(current == null) && !current.Dead && current.GetUnitBuff().checkIsBeMarked())
                {
                    // Only the first bucket-5 entry is removed and then the whole bucket is
                    // cleared.
                    BuffModel tempBuff = current.GetUnitBuff().Buffs[5][0];
                    NewLog.NewLogManager.Instance.CurSkillLog.newRemoveBuffLog(
                        NewLogManager.Pos2Idx(current.Position, current.IsPlayer), current.BaseCardId, tempBuff.BuffId);
                    List<AttributeChanged> aclist;
                    list.AddRange(tempBuff.removeBuff(true, out aclist));
                    this.buffValManager.DelBuff(tempBuff.GetBuffData().effect_type);
                    current.GetUnitBuff().Buffs[5].Clear();
                    NewLog.NewLogManager.Instance.CurSkillLog.curRemoveBuffLog.AttriChanged = aclist.ToArray();
                    NewLog.NewLogManager.Instance.CurSkillLog.endRemoveBuffLog();
                }
            }

            // The flag is raised as a timed counter even on a permanent buff, so CheckBoolBuffMem
            // sees it either way.
            buffmodel.SetBoolBuff(BOOL_BUFF_MEM.mark, true);
            this.TempBuffProp.boolBuffMembL[BOOL_BUFF_MEM.mark]++;
            attrChanges.Add(new AttributeChanged(AttributeName.mark, 1));
        }

        if (csvBuff.alter_award != 0)
        {
            // The last digit of alter_award_type must match the owner's CardType, and 99 matches
            // every card: type 13 applies to CardType 3, type 99 to any.
            int cardType = csvBuff.alter_award_type % 10;
            if (csvBuff.alter_award_type == 99 || cardType == this.Owner.CardType)
            {
                int hasAwardVal = csvBuff.alter_award;
                buffmodel.SetValBuff(BUFF_MEMBERS.alterAward, hasAwardVal);
                hasAwardVal = this.buffValManager.AddBuffVal(csvBuff.effect_type, BuffValManager.BuffType.ValBuff,
                    BUFF_MEMBERS.alterAward, hasAwardVal);
                this.AddValBuff(BUFF_MEMBERS.alterAward, hasAwardVal);
                attrChanges.Add(new AttributeChanged(AttributeName.alterAward, hasAwardVal));
            }
        }

        // Range 1 buffs set value members 11 to 14, reported as result types 54 to 57 and
        // attribute ids 18 to 21. Other buffs set members 7 to 10, reported as result types 49 to
        // 52 and attributes 14 to 17.
        if (csvBuff.range == 1)
        {
            for (int i = 11; i <= 14; i++)
            {
                int bVal = BuffModel.GetValBuffMem(csvBuff, i);
                if (bVal != 0)
                {
                    buffmodel.SetValBuff(i, bVal);
                    bVal = this.buffValManager.AddBuffVal(csvBuff.effect_type, BuffValManager.BuffType.ValBuff, i,
                        bVal);
                    list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                        (SKILL_RESULT_TYPE)(53 + (i - 11) + 1), bVal));
                    this.AddValBuff(i, bVal);
                    attrChanges.Add(new AttributeChanged(18 + i - 11, bVal));
                }
            }
        }
        else
        {
            for (int i = 7; i < 11; i++)
            {
                int bVal = BuffModel.GetValBuffMem(csvBuff, i);
                if (bVal != 0)
                {
                    buffmodel.SetValBuff(i, bVal);
                    bVal = this.buffValManager.AddBuffVal(csvBuff.effect_type, BuffValManager.BuffType.ValBuff, i,
                        bVal);
                    list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                        (SKILL_RESULT_TYPE)(48 + (i - 7) + 1), bVal));
                    this.AddValBuff(i, bVal);
                    attrChanges.Add(new AttributeChanged(14 + i - 7, bVal));
                }
            }
        }

        // Members 0 to 6 apply for every range; member i is reported as result type 41 + i and as
        // attribute noIngnBuff + i.
        for (int i = 0; i <= 6; i++)
        {
            int bVal = BuffModel.GetValBuffMem(csvBuff, i);
            if (bVal != 0)
            {
                buffmodel.SetValBuff(i, bVal);
                bVal = this.buffValManager.AddBuffVal(csvBuff.effect_type, BuffValManager.BuffType.ValBuff, i, bVal);
                list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                    (SKILL_RESULT_TYPE)(40 + i + 1), bVal));
                this.AddValBuff(i, bVal);
                attrChanges.Add(new AttributeChanged(AttributeName.noIngnBuff + i, bVal));
            }
        }

        // Bool members 0 to 12 from the row raise timed counters; member 13 is not set by this
        // loop.
        for (int i = 0; i <= 12; i++)
        {
            if (BuffModel.GetBoolBuffData(csvBuff, i) > 0)
            {
                buffmodel.SetBoolBuff(i, true);
                this.TempBuffProp.boolBuffMembL[i]++;
                attrChanges.Add(new AttributeChanged(AttributeName.boolBuffStart + i, 1));
            }
        }

        // Only timed buffs (a round count or cast count) keep a model. A permanent buff has its
        // stats applied above but is stored in no bucket, so no removal method here can reach it.
        if (buffRound != 0 || buffCastSkillCnt != 0)
        {
            buffmodel.IsEnemyAppend = isEnemyAppend;
            // Bucket choice takes the first match: wake_by_hurt 3, helo 7, exile 6, mark 5, then 1
            // for enemy-applied and 0 for own-side buffs.
            if (csvBuff.wake_by_hurt > 0)
            {
                buffmodel.IsEnemyAppend = isEnemyAppend;
                this.buffs[3].Add(buffmodel);
                list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                    SKILL_RESULT_TYPE.BUFF_WAKE_BY_HURT, 1));
            }
            else if (csvBuff.helo != 0)
            {
                this.buffs[7].Add(buffmodel);
                // Helo buffs remember the caster's UnitId so removeAllBuff and
                // cleanHeloBuffToOther can find them on other units.
                buffmodel.CasterUnitId = appendSkill.getOwner().UnitId;
                list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position, SKILL_RESULT_TYPE.HELO, 1));
            }
            else if (csvBuff.exile != 0)
            {
                this.buffs[6].Add(buffmodel);
            }
            else if (csvBuff.mark != 0)
            {
                this.buffs[5].Add(buffmodel);
            }
            else if (isEnemyAppend)
            {
                this.buffs[1].Add(buffmodel);
            }
            else
            {
                this.buffs[0].Add(buffmodel);
            }
        }

        // Registered once per append, stored or not; the closing BUFF_APPEND entry carries the
        // buff id.
        this.buffValManager.AddBuff(csvBuff.effect_type);
        list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position, SKILL_RESULT_TYPE.BUFF_APPEND,
            buffmodel.BuffId));

        return list;
    }

    /// <summary>
    /// Applies the buff's HP and morale effects, then hands over to appendBuffEnd with the same
    /// attrChanges list, and finally attaches that list to the current target of the NewLogManager
    /// buff log.
    /// </summary>
    public List<SkillTargetInfo> buffEffect(UnitModel appender, DB_Buff csvBuff, bool isEnemyAppend,
        SkillModel appendSkill, int buffRound, int buffCastSkillCnt, float exParam)
    {
        List<SkillTargetInfo> list = new List<SkillTargetInfo>();
        List<AttributeChanged> attrChanges = new List<AttributeChanged>();

        int hpResultVal = 0;
        // Three parts: CalEffectSource, flat hp_add_point, and hp_add percent of the target's
        // MaxHp; the percentage part is skipped for SkillType 4.
        int[] hpChangedVal = new int[3];
        if (csvBuff.effect_hp_x > 0)
        {
            hpChangedVal[0] += (int)SkillModel.CalEffectSource(appender, this.Owner, csvBuff.effect_hp_x,
                (float)csvBuff.effect_hp_ratio);
        }

        hpChangedVal[1] += csvBuff.hp_add_point;
        if (csvBuff.hp_add > 0 && appendSkill.SkillType != 4)
        {
            hpChangedVal[2] += (int)(csvBuff.hp_add * (double)this.Owner.MaxHp / 100.0);
        }

        // For an enemy-applied buff only positive parts flip to negative. Parts 0, 50 and 100 give
        // -150, while a part already negative stays as it is.
        if (isEnemyAppend)
        {
            for (int i = 0; i < hpChangedVal.Length; i++)
            {
                if (hpChangedVal[i] > 0)
                {
                    hpChangedVal[i] *= -1;
                }
            }
        }

        hpResultVal = hpChangedVal[0] + hpChangedVal[1] + hpChangedVal[2];
        // Same bonus rule as shields: -150 with exParam 20 becomes -180, unless no_award is set or
        // the skill is SkillType 4.
        if (!this.CheckBoolBuffMem(BOOL_BUFF_MEM.no_award) && appendSkill.SkillType != 4)
        {
            hpResultVal = (int)(hpResultVal * (1f + exParam / 100f));
        }

        // add_one_time 0 means the HP change happens now; any other value stores it as a bucket-2
        // model that ticks each round.
        if (csvBuff.add_one_time == 0)
        {
            if (hpResultVal > 0)
            {
                // Over-healing is capped at missing HP except for SkillType 4; at full HP neither
                // branch matches and nothing is applied.
                int addHpMax = this.Owner.MaxHp - this.Owner.Hp;
                if (hpResultVal > addHpMax && addHpMax > 0)
                {
                    // SkillType 4 raises MaxHp instead of capping: Hp 80, MaxHp 100 and 50 healing
                    // with nBase.hp 20 give 60, so MaxHp and Hp both become 140.
                    if (appendSkill.SkillType == 4)
                    {
                        var nBase = this.Owner.getExAttrData();
                        if (nBase != null)
                        {
                            hpResultVal = (int)(hpResultVal * (1f + nBase.hp / 100f));
                        }

                        this.Owner.MaxHp = this.Owner.Hp + hpResultVal;
                        this.Owner.Hp = this.Owner.MaxHp;
                        list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position, SKILL_RESULT_TYPE.HP,
                            hpResultVal));
                        attrChanges.Add(new AttributeChanged(AttributeName.Hp, hpResultVal));
                        LogManager.Instance.CurBuffAppendLog.TargetHp = hpResultVal;
                    }
                    else
                    {
                        this.Owner.Hp = this.Owner.MaxHp;
                        list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position, SKILL_RESULT_TYPE.HP,
                            addHpMax));
                        attrChanges.Add(new AttributeChanged(AttributeName.Hp, addHpMax));
                        LogManager.Instance.CurBuffAppendLog.TargetHp = addHpMax;
                    }
                }
                else if (hpResultVal <= addHpMax)
                {
                    list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position, SKILL_RESULT_TYPE.HP,
                        hpResultVal));
                    attrChanges.Add(new AttributeChanged(AttributeName.Hp, hpResultVal));
                    LogManager.Instance.CurBuffAppendLog.TargetHp = hpResultVal;
                    this.Owner.Hp += hpResultVal;
                }
            }
            else if (hpResultVal < 0 && !this.CheckBoolBuffMem(BOOL_BUFF_MEM.invincible))
            {
                // Invincibility blocks instant damage. Effect type 1 bypasses defence; other types
                // use lossLifeWithoutBounce with 1, whose shield loss is logged as well.
                UnitModel.HPLossInfo _out;
                if (csvBuff.effect_type == 1)
                {
                    list.AddRange(this.Owner.LossLifeWithoutDefence(-hpResultVal, out _out));
                }
                else
                {
                    UnitModel.LogInfo _out2;
                    list.AddRange(this.Owner.lossLifeWithoutBounce(-hpResultVal, 1, out _out, out _out2));
                    attrChanges.Add(new AttributeChanged(AttributeName.shield, -_out2.shieldLost));
                    LogManager.Instance.CurBuffAppendLog.TargetShield += -_out2.shieldLost;
                }

                // The logged HP change is the HP actually lost, not the requested amount.
                attrChanges.Add(new AttributeChanged(AttributeName.Hp, -_out.defLoss));
                LogManager.Instance.CurBuffAppendLog.TargetHp = -_out.defLoss;

                if (this.Owner.ActiveSkill != null)
                {
                    attrChanges.Add(new AttributeChanged(AttributeName.Morale,
                        this.Owner.ActiveSkill.addMorale(_out.defLoss, 0)));
                }
            }
        }
        else if (hpResultVal != 0)
        {
            // The stored amount already carries its sign and bonus, and addHpPerRound flips it
            // again by IsEnemyAppend on each tick. Round and cast count follow the same rules as
            // the main model.
            BuffModel buffmodel = new BuffModel(csvBuff.id, this);
            buffmodel.EffectRound = buffRound;
            if (buffCastSkillCnt > 0)
            {
                if (isEnemyAppend)
                {
                    buffmodel.BuffCastSkillCnt = buffCastSkillCnt;
                }
                else
                {
                    buffmodel.BuffCastSkillCnt = buffCastSkillCnt + 1;
                }
            }

            buffmodel.IsEnemyAppend = isEnemyAppend;
            if (hpResultVal != 0)
            {
                buffmodel.HpAddPoint = hpResultVal;
            }

            this.buffs[2].Add(buffmodel);
            LogManager.Instance.CurBuffAppendLog.TargetHpRnd = hpResultVal;
        }

        // Flat morale is added only when the owner has an active skill, whatever side applied the
        // buff.
        if (this.Owner.ActiveSkill != null)
        {
            if (csvBuff.morale > 0)
            {
                this.Owner.ActiveSkill.addMorale(csvBuff.morale, 1);
                attrChanges.Add(new AttributeChanged(AttributeName.Morale, csvBuff.morale));
            }
        }

        // appendBuffEnd must run before the ToArray below so that its shield, stat and flag
        // changes are included in the target's log.
        list.AddRange(this.appendBuffEnd(appender, csvBuff, isEnemyAppend, appendSkill, buffRound, buffCastSkillCnt,
            attrChanges, exParam));
        NewLogManager.Instance.CurSkillLog.CurBuffLog.CurTarget.AttriChanged = attrChanges.ToArray();

        return list;
    }

    /// <summary>
    /// Entry point for applying a buff from the table: converts exParam, rolls resistance for
    /// enemy-applied buffs, fires passive-skill triggers and then calls buffEffect. A resisted buff
    /// returns only BUFF_RESIST_SUC and changes nothing.
    /// </summary>
    public List<SkillTargetInfo> appendBuff(int buffId, UnitModel appender, bool isEnemyAppend,
        SkillModel appendSkill, int buffRound, int buffCastSkillCnt, float exParam)
    {
        List<SkillTargetInfo> list = new List<SkillTargetInfo>();

        if (appendSkill.SkillType != 4)
        {
            // For other skill types, exParam becomes a percentage plus the alterAward bonuses,
            // then is limited: 0.2 with alterAward 10 and timed [5, -3] gives 20 + 10 + 2 = 32.
            // SkillType 4 keeps the raw value as a base.
            exParam = exParam * 100f + this.GetValBuff(BUFF_MEMBERS.alterAward) +
                      getMaxPropAddByBuff(this.TempBuffProp.ValBuffMembL[BUFF_MEMBERS.alterAward]);
            exParam = AttributeDef.checkLimit(16 /* hasawardvalue */, (int)exParam);
        }

        DB_Buff csvBuff;
        DBManager.Instance().FindBuffData(buffId, out csvBuff);

        if (isEnemyAppend)
        {
            if (csvBuff.effect_type != 0)
            {
                // Resistance adds the all-types entry 99 and the entry for this effect type, each
                // from permanent and timed sources, then limits the sum. Buffs with effect_type 0
                // skip the roll.
                int val = this.getFromResist(99) + getMaxPropAddByBuff(this.TempBuffProp.getFromResistL(99)) +
                          this.getFromResist(csvBuff.effect_type) +
                          getMaxPropAddByBuff(this.TempBuffProp.getFromResistL(csvBuff.effect_type));
                val = AttributeDef.checkLimit(21 /* resist */, val);
                int random = RandomMaker.SkillRand.Next(100);
                NewLogManager.Instance.CurSkillLog.CurBuffLog.CurTarget.Resist = val;
                NewLogManager.Instance.CurSkillLog.CurBuffLog.CurTarget.ResistRnd = random;
                // The buff is resisted when val is above a roll in 0 to 99, so val 30 resists on
                // rolls 0 to 29 (30%), and val 0 or less never resists.
                if (val <= random)
                {
                    // BE_WEAKEN fires only for enemy buffs that got through the roll; own-side
                    // buffs fire BE_ENHANCE instead.
                    this.Owner.shouldUsePasSkill("BE_WEAKEN", appendSkill.SkillType);
                }
                else
                {
                    list.Add(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                        SKILL_RESULT_TYPE.BUFF_RESIST_SUC, 1));
                    return list;
                }
            }
        }
        else
        {
            this.Owner.shouldUsePasSkill("BE_ENHANCE", appendSkill.SkillType);
        }

        // IRREMOVE and WITH_SHIELD triggers fire before buffEffect, so a passive they set off runs
        // before this buff's stats are applied.
        if (csvBuff.irremove > 0)
        {
            this.Owner.shouldUsePasSkill("IRREMOVE", appendSkill.SkillType);
        }

        if (csvBuff.shield_val != 0 || csvBuff.shield_power != 0)
        {
            this.Owner.shouldUsePasSkill("WITH_SHIELD", appendSkill.SkillType);
        }

        list.AddRange(this.buffEffect(appender, csvBuff, isEnemyAppend, appendSkill, buffRound, buffCastSkillCnt,
            exParam));

        return list;
    }

    /// <summary>
    /// Strips every buff from the owner and every helo buff it cast on living units of either side,
    /// returning the removal results; no log entries are written here.
    /// </summary>
    public List<SkillTargetInfo> removeAllBuff()
    {
        List<SkillTargetInfo> result = new List<SkillTargetInfo>();

        UnitModel[,] friendGrid;
        UnitModel[,] enemyGrid;
        if (this.Owner.IsPlayer)
        {
            friendGrid = BattleController.Instance.PlayerUnits;
            enemyGrid = BattleController.Instance.EnemyUnits;
        }
        else
        {
            friendGrid = BattleController.Instance.EnemyUnits;
            enemyGrid = BattleController.Instance.PlayerUnits;
        }

        // On the enemy side only helo buffs marked enemy-applied are taken, and on the friendly
        // side only own-side ones, each matched by this owner's UnitId.
        foreach (UnitModel current in enemyGrid)
        {
            if (!(current == null) && !current.Dead)
            {
                for (int i = current.GetUnitBuff().Buffs[7].Count - 1; i >= 0; i--)
                {
                    if (current.GetUnitBuff().Buffs[7][i].CasterUnitId == this.Owner.UnitId &&
                        current.GetUnitBuff().Buffs[7][i].IsEnemyAppend)
                    {
                        BuffModel tempBuff = current.GetUnitBuff().Buffs[7][i];
                        List<AttributeChanged> attriChanges;
                        result.AddRange(tempBuff.removeBuff(true, out attriChanges));
                        this.buffValManager.DelBuff(tempBuff.GetBuffData().effect_type);
                        current.GetUnitBuff().Buffs[7].RemoveAt(i);
                    }
                }
            }
        }

        foreach (UnitModel current in friendGrid)
        {
            if (!(current == null) && !current.Dead)
            {
                for (int i = current.GetUnitBuff().Buffs[7].Count - 1; i >= 0; i--)
                {
                    if (current.GetUnitBuff().Buffs[7][i].CasterUnitId == this.Owner.UnitId &&
                        !current.GetUnitBuff().Buffs[7][i].IsEnemyAppend)
                    {
                        BuffModel tempBuff = current.GetUnitBuff().Buffs[7][i];
                        List<AttributeChanged> attriChanges;
                        result.AddRange(tempBuff.removeBuff(true, out attriChanges));
                        this.buffValManager.DelBuff(tempBuff.GetBuffData().effect_type);
                        current.GetUnitBuff().Buffs[7].RemoveAt(i);
                    }
                }
            }
        }

        // Walks all nine buckets of the owner, including the shield and HP models.
        for (int i = 0; i < 9; i++)
        {
            for (int j = this.buffs[i].Count - 1; j >= 0; j--)
            {
                List<AttributeChanged> attriChanges;
                result.AddRange(this.buffs[i][j].removeBuff(true, out attriChanges));
                // Only one AddBuff is made per append, for the main model, so the extra HP and
                // shield models in buckets 2 and 8 are removed without a DelBuff.
                if (i != 2 && i != 8)
                {
                    this.buffValManager.DelBuff(this.buffs[i][j].GetBuffData().effect_type);
                }

                this.buffs[i].RemoveAt(j);
            }
        }

        return result;
    }

    /// <summary>
    /// Removes the helo buffs this owner cast on living units of both sides, using the same side
    /// matching as removeAllBuff, and returns a RemoveBuffLog for each through removeBuffs instead
    /// of writing to NewLogManager.
    /// </summary>
    public List<SkillTargetInfo> cleanHeloBuffToOther(out List<RemoveBuffLog> removeBuffs)
    {
        removeBuffs = new List<RemoveBuffLog>();
        List<SkillTargetInfo> list = new List<SkillTargetInfo>();

        UnitModel[,] friendGrid;
        UnitModel[,] enemyGrid;
        if (this.Owner.IsPlayer)
        {
            friendGrid = BattleController.Instance.PlayerUnits;
            enemyGrid = BattleController.Instance.EnemyUnits;
        }
        else
        {
            friendGrid = BattleController.Instance.EnemyUnits;
            enemyGrid = BattleController.Instance.PlayerUnits;
        }

        foreach (UnitModel current in enemyGrid)
        {
            if (!(current == null) && !current.Dead)
            {
                for (int i = current.GetUnitBuff().Buffs[7].Count - 1; i >= 0; i--)
                {
                    BuffModel tempBuff = current.GetUnitBuff().Buffs[7][i];
                    if (tempBuff.IsEnemyAppend && tempBuff.CasterUnitId == this.Owner.UnitId)
                    {
                        // The entry carries this owner's position and card id with the removed
                        // buff's id.
                        RemoveBuffLog removeBuffLog = new RemoveBuffLog(LogActionType.BuffRemove,
                            NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                            tempBuff.BuffId);
                        List<AttributeChanged> attriChanges;
                        list.AddRange(tempBuff.removeBuff(true, out attriChanges));
                        this.buffValManager.DelBuff(tempBuff.GetBuffData().effect_type);
                        current.GetUnitBuff().Buffs[7].RemoveAt(i);
                        removeBuffLog.AttriChanged = attriChanges.ToArray();
                        removeBuffs.Add(removeBuffLog);
                    }
                }
            }
        }

        foreach (UnitModel current in friendGrid)
        {
            if (!(current == null) && !current.Dead)
            {
                for (int i = current.GetUnitBuff().Buffs[7].Count - 1; i >= 0; i--)
                {
                    BuffModel tempBuff = current.GetUnitBuff().Buffs[7][i];
                    if (!tempBuff.IsEnemyAppend && tempBuff.CasterUnitId == this.Owner.UnitId)
                    {
                        RemoveBuffLog removeBuffLog = new RemoveBuffLog(LogActionType.BuffRemove,
                            NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                            tempBuff.BuffId);
                        List<AttributeChanged> attriChanges;
                        list.AddRange(tempBuff.removeBuff(true, out attriChanges));
                        this.buffValManager.DelBuff(tempBuff.GetBuffData().effect_type);
                        current.GetUnitBuff().Buffs[7].RemoveAt(i);
                        removeBuffLog.AttriChanged = attriChanges.ToArray();
                        removeBuffs.Add(removeBuffLog);
                    }
                }
            }
        }

        return list;
    }

    // helo
    public List<SkillTargetInfo> cleanHeloBuffToSelf(out List<RemoveBuffLog> removeBuffs)
    {
        // Removes every helo buff on this unit, whoever cast it, and returns a RemoveBuffLog for
        // each.
        List<SkillTargetInfo> list = new List<SkillTargetInfo>();
        removeBuffs = new List<RemoveBuffLog>();

        foreach (var each in this.Buffs[7])
        {
            List<AttributeChanged> attriChanges;
            RemoveBuffLog removeBuffLog = new RemoveBuffLog(LogActionType.BuffRemove,
                NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId, each.BuffId);
            list.AddRange(each.removeBuff(true, out attriChanges));
            this.buffValManager.DelBuff(each.GetBuffData().effect_type);
            removeBuffLog.AttriChanged = attriChanges.ToArray();
            removeBuffs.Add(removeBuffLog);
        }

        // The bucket is cleared after the loop, since removing inside a foreach over the same list
        // would throw.
        this.Buffs[7].Clear();

        return list;
    }

    /// <summary>
    /// Strips the timed buffs of one side: kind 1 removes enemy-applied buffs from bucket 1 and
    /// buckets 2 to 7, and kind 0 removes own-side buffs from bucket 0, buckets 2 to 7 and the
    /// shield. Any other kind returns an empty list.
    /// </summary>
    private List<SkillTargetInfo> cleanNiceOrDevilBuff(int kind)
    {
        List<SkillTargetInfo> list = new List<SkillTargetInfo>();

        if (kind == 1)
        {
            for (int i = this.buffs[1].Count - 1; i >= 0; i--)
            {
                // Buffs with EffectRound 0, such as those counted only by cast count, are left in
                // place by both kinds.
                if (this.buffs[1][i].EffectRound != 0)
                {
                    NewLog.NewLogManager.Instance.CurSkillLog.newRemoveBuffLog(
                        NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                        this.buffs[1][i].BuffId);
                    List<AttributeChanged> aclist;
                    list.AddRange(this.buffs[1][i].removeBuff(true, out aclist));
                    this.buffValManager.DelBuff(this.buffs[1][i].GetBuffData().effect_type);
                    this.buffs[1].RemoveAt(i);
                    NewLog.NewLogManager.Instance.CurSkillLog.curRemoveBuffLog.AttriChanged = aclist.ToArray();
                    NewLog.NewLogManager.Instance.CurSkillLog.endRemoveBuffLog();
                }
            }

            // Buckets 2 to 7 mix both sides, so the side is checked per buff, and bucket-2 HP
            // models skip DelBuff for the reason given in removeAllBuff.
            for (int k = 2; k <= 7; k++)
            {
                for (int i = this.buffs[k].Count - 1; i >= 0; i--)
                {
                    if (this.buffs[k][i].EffectRound != 0)
                    {
                        if (this.buffs[k][i].IsEnemyAppend)
                        {
                            NewLog.NewLogManager.Instance.CurSkillLog.newRemoveBuffLog(
                                NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                                this.buffs[k][i].BuffId);
                            List<AttributeChanged> aclist;
                            list.AddRange(this.buffs[k][i].removeBuff(true, out aclist));
                            if (k != 2 && k != 8)
                            {
                                this.buffValManager.DelBuff(this.buffs[k][i].GetBuffData().effect_type);
                            }

                            this.buffs[k].RemoveAt(i);
                            NewLog.NewLogManager.Instance.CurSkillLog.curRemoveBuffLog.AttriChanged = aclist.ToArray();
                            NewLog.NewLogManager.Instance.CurSkillLog.endRemoveBuffLog();
                        }
                    }
                }
            }
        }
        else if (kind == 0)
        {
            for (int i = this.buffs[0].Count - 1; i >= 0; i--)
            {
                if (this.buffs[0][i].EffectRound != 0)
                {
                    NewLog.NewLogManager.Instance.CurSkillLog.newRemoveBuffLog(
                        NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                        this.buffs[0][i].BuffId);
                    List<AttributeChanged> aclist;
                    list.AddRange(this.buffs[0][i].removeBuff(true, out aclist));
                    this.buffValManager.DelBuff(this.buffs[0][i].GetBuffData().effect_type);
                    this.buffs[0].RemoveAt(i);
                    NewLog.NewLogManager.Instance.CurSkillLog.curRemoveBuffLog.AttriChanged = aclist.ToArray();
                    NewLog.NewLogManager.Instance.CurSkillLog.endRemoveBuffLog();
                }
            }

            for (int k = 2; k <= 7; k++)
            {
                for (int i = this.buffs[k].Count - 1; i >= 0; i--)
                {
                    if (this.buffs[k][i].EffectRound != 0)
                    {
                        if (!this.buffs[k][i].IsEnemyAppend)
                        {
                            NewLog.NewLogManager.Instance.CurSkillLog.newRemoveBuffLog(
                                NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                                this.buffs[k][i].BuffId);
                            List<AttributeChanged> aclist;
                            list.AddRange(this.buffs[k][i].removeBuff(true, out aclist));
                            if (k != 2 && k != 8)
                            {
                                this.buffValManager.DelBuff(this.buffs[k][i].GetBuffData().effect_type);
                            }

                            this.buffs[k].RemoveAt(i);
                            NewLog.NewLogManager.Instance.CurSkillLog.curRemoveBuffLog.AttriChanged = aclist.ToArray();
                            NewLog.NewLogManager.Instance.CurSkillLog.endRemoveBuffLog();
                        }
                    }
                }
            }

            // The shield goes regardless of who applied it or how many rounds are left; its loss
            // goes straight to CombatLogManager rather than into the returned list, along with a
            // remove entry carrying the negated amount.
            if (this.buffs[8].Count > 0)
            {
                int shieldLost = 0;
                BuffModel shield = this.buffs[8][0];
                CombatLogManager.Instance()
                    .AddSkillTargetInfo(new SkillTargetInfo(this.Owner.IsPlayer, this.Owner.Position,
                        SKILL_RESULT_TYPE.LOST_SHIELD, -this.GetValBuff(BUFF_MEMBERS.shield)));
                shieldLost = -this.GetValBuff(BUFF_MEMBERS.shield);
                this.SetValBuff(BUFF_MEMBERS.shield, 0);
                this.buffs[8].Clear();
                NewLog.NewLogManager.Instance.CurSkillLog.newRemoveBuffLog(
                    NewLogManager.Pos2Idx(this.Owner.Position, this.Owner.IsPlayer), this.Owner.BaseCardId,
                    shield.BuffId);
                NewLog.NewLogManager.Instance.CurSkillLog.curRemoveBuffLog.AttriChanged = new AttributeChanged[]
                {
                    new AttributeChanged(AttributeName.shield, shieldLost)
                };
                NewLog.NewLogManager.Instance.CurSkillLog.endRemoveBuffLog();
            }
        }

        return list;
    }

    /// <summary>
    /// Runs only when BattleController reports no useful unit left on the owner's side. It then
    /// frees exiled units on that side and drops one confuse or control buff from each affected
    /// enemy.
    /// </summary>
    public List<SkillTargetInfo> callbackUnit()
    {
        List<SkillTargetInfo> list = new List<SkillTargetInfo>();
        if (BattleController.Instance.countUsefulUnit(this.Owner.IsPlayer) > 0)
        {
            return list;
        }

        UnitModel[,] friendGrid;
        UnitModel[,] enemyGrid;
        if (this.Owner.IsPlayer)
        {
            friendGrid = BattleController.Instance.PlayerUnits;
            enemyGrid = BattleController.Instance.EnemyUnits;
        }
        else
        {
            friendGrid = BattleController.Instance.EnemyUnits;
            enemyGrid = BattleController.Instance.PlayerUnits;
        }

        // Exile is lifted from every unit on the owner's side, dead ones included, since this loop
        // does not check Dead.
        foreach (UnitModel current in friendGrid)
        {
            if (!(current == null))
            {
                if (current.GetUnitBuff().CheckBoolBuffMem(BOOL_BUFF_MEM.exile))
                {
                    BuffModel tempBuff = current.GetUnitBuff().Buffs[6][0];
                    List<AttributeChanged> attriChanges;
                    list.AddRange(tempBuff.removeBuff(true, out attriChanges));
                    this.buffValManager.DelBuff(tempBuff.GetBuffData().effect_type);
                    current.GetUnitBuff().Buffs[6].Clear();
                }
            }
        }

        // An enemy that is confused or controlled loses bucket-3 buffs of effect type 13 or 16.
        foreach (UnitModel current in enemyGrid)
        {
            if (!(current == null))
            {
                if (current.Confused || current.Controled)
                {
                    for (int i = current.GetUnitBuff().Buffs[3].Count - 1; i >= 0; i--)
                    {
                        BuffModel scBuff = current.GetUnitBuff().Buffs[3][i];
                        if (scBuff.GetBuffData().effect_type == 13 || scBuff.GetBuffData().effect_type == 16)
                        {
                            List<AttributeChanged> attriChanges;
                            list.AddRange(scBuff.removeBuff(true, out attriChanges));
                            this.buffValManager.DelBuff(scBuff.GetBuffData().effect_type);
                            current.GetUnitBuff().Buffs[3].Remove(scBuff);

                            // At most one such buff is removed per unit; the break also prevents
                            // the loop from continuing over a list that was just changed by
                            // Remove.
                            break;
                        }
                    }
                }
            }
        }

        return list;
    }
}
