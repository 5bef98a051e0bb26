/*
 * Runs one card battle between a 3x2 player grid and a 3x2 enemy grid of UnitModel, from unit
 * setup to the result request. One of the InitBattleUnits overloads, or InitBattleUnitsSimulator,
 * fills the grids and the two six-slot treasure-skill tables. Init must supply the CombatState,
 * CombatUI and hand-card controller before DoBattle runs. DoBattle is a coroutine that alternates
 * player and enemy half-turns. Each half-turn runs half-turn start, card handout, morale skills,
 * default skills and half-turn end, and the combat log is replayed after each step through
 * DemoPhaseLog. DemoPhaseLog detects a wiped-out side, sets mBreakDoBattle and calls EndBattle,
 * and every following step of DoBattle checks that flag and stops.
 */
using System;
using System.Collections.Generic;

using NewLog;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 战斗控制器
/// </summary>
public class BattleController
{
    /// <summary>
    /// Lazily created single instance. It lives for the whole process, so grids, treasure tables
    /// and flags carry over from one battle to the next unless an init method resets them.
    /// </summary>
    private static BattleController sInstance;
    public static BattleController Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new BattleController();
            }
            return sInstance;
        }
    }
    /// <summary>
    /// The constructor is private, so Instance is the only way to obtain the controller.
    /// </summary>
    private BattleController() { }
    //战斗过程中需要用到的相关控制器(这些控制器只用于战斗过程)
    private HandCardController mHandCardController;

    //战斗状态
    private CombatState mCombatState;
    /// <summary>
    /// Set by Init. DoBattle, EndBattle and the handout display use it without a null check, so
    /// Init must run before a battle starts.
    /// </summary>
    private CombatUI mCombatUI;
    private PlayerUnit mDummyUnit;

    /// <summary>
    /// The player grid is indexed [row, column], with 3 rows and 2 columns. Empty slots are null,
    /// and several loops below hard-code the bounds 3 and 2.
    /// </summary>
    private UnitModel[,] mPlayerUnits = new UnitModel[3, 2];
    private UnitModel[,] mEnemyUnits = new UnitModel[3, 2];
    /// <summary>
    /// Treasure skills for each side, indexed by treasure slot or by (int)TreasureType. Key is the
    /// skill built on mDummyUnit and Value is the card that supplies its power. An empty slot has a
    /// null Key, and CastTreasureSkill skips it.
    /// </summary>
    private KeyValuePair<SkillModel, TreasureCard>[] mTreSkillPlayer = new KeyValuePair<SkillModel, TreasureCard>[6];
    private KeyValuePair<SkillModel, TreasureCard>[] mTreSkillEny = new KeyValuePair<SkillModel, TreasureCard>[6];

    /// <summary>
    /// Returns the live array, not a copy, so callers that write into it change the battle state
    /// directly.
    /// </summary>
    public UnitModel[,] PlayerUnits { get { return mPlayerUnits; } }
    public UnitModel[,] EnemyUnits { get { return mEnemyUnits; } }

    /// <summary>
    /// Only stored here and never read inside this class.
    /// </summary>
    public bool InBattle { get; set; }

    private bool mAutoHandout;
    /// <summary>
    /// 是否使用自动手牌出牌(玩家AI)
    /// </summary>
    public bool AutoHandout { get { return mAutoHandout; } }

    /// <summary>
    /// Passed to PickCardsByAI for the player's automatic picks. The enemy side always picks with
    /// this enhanced option set to true.
    /// </summary>
    private bool mEnhanceHandoutAI;

    /// <summary>
    /// 设置自动战斗状态
    /// </summary>
    public void SetAutoBattleStatus(bool autoHandout, bool enhanceAI)
    {
        // Turning auto mode on while the UI exists hides the player's card controls immediately,
        // so a half-finished manual selection cannot be submitted alongside the AI's pick.
        if (autoHandout && mCombatUI != null)
        { mCombatUI.SetCardsActive(false); }
        mAutoHandout = autoHandout;
        mEnhanceHandoutAI = enhanceAI;
    }

    /// <summary>
    /// Multiplier read by each avatar's AdjustAnimSpeed. It starts at 1.3 and is not reset by the
    /// battle init methods.
    /// </summary>
    private float mBatSpeed = 1.3f;

    /// <summary>
    /// 战斗速度修正
    /// </summary>
    public float BatSpeed { get { return mBatSpeed; } }

    /// <summary>
    /// 调节战斗修正速度
    /// </summary>
    public void AdjustBatSpeed(float delta, float max)
    {
        // Cycles the speed. If the step would exceed max, the speed wraps to 1 instead of
        // clamping. Example with delta 0.5 and max 2: 1.3 becomes 1.8, and the next call gives
        // 2.3, which exceeds 2, so the speed becomes 1.0.
        if (mBatSpeed + delta > max)
        { mBatSpeed = 1f; }
        else
        { mBatSpeed += delta; }
        //调节动画播放速度
        UnitModel unit;
        // Every placed unit on both sides that has an avatar rereads the new speed right away, so
        // animations already playing change pace too.
        foreach (UnitModel[,] units in new UnitModel[][,] {mPlayerUnits, mEnemyUnits})
        {
            int ii, jj;
            int ii_end = units.GetLength(0);
            int jj_end = units.GetLength(1);
            for (ii = 0; ii < ii_end; ii++)
            {
                for (jj = 0; jj < jj_end; jj++)
                {
                    unit = units[ii, jj];
                    if (unit != null && unit.AvatarCrtl != null)
                    { unit.AvatarCrtl.AdjustAnimSpeed(); }
                }
            }
        }
    }

    /// <summary>
    /// 是否为BOSS战
    /// </summary>
    public Boolean IsBossBattle { get; private set; }

    /// <summary>
    /// 战斗轮数计数器
    /// </summary>
    public int BatTurnNum { get; private set; }

    /// <summary>
    /// Only raises the break flag. DoBattle notices it at its next check after a log replay and
    /// exits without calling EndBattle.
    /// </summary>
    public void ForceEndBattle()
    {
        mBreakDoBattle = true;
    }

    public void Init(CombatState state, CombatUI ui)
    {
        mCombatState = state;
        mCombatUI = ui;
        mHandCardController = HandCardController.Instance;
    }

    /// <summary>
    /// Converts a flat slot index into the grid position through PlayerModel.Idx2Pos and returns
    /// the unit there, which may be null.
    /// </summary>
    public UnitModel GetPlayerUnits(int index)
    {
        Position pos = PlayerModel.Idx2Pos(index);
        return mPlayerUnits[pos.row, pos.column];
    }

    public UnitModel GetEnemyUnits(int index)
    {
        Position pos = PlayerModel.Idx2Pos(index);
        return mEnemyUnits[pos.row, pos.column];
    }

    /// <summary>
    /// （选关界面）刷新参与战斗的双方职员资料(战斗开始做一次即可)
    /// </summary>
    public void InitBattleUnits(BatUserInfo usrInfo, BatUserInfo enyInfo)
    {
        // Both grids are emptied first, so units from a previous battle cannot remain in slots
        // that the new data leaves empty.
        Array.Clear(mPlayerUnits, 0, mPlayerUnits.Length);
        Array.Clear(mEnemyUnits, 0, mEnemyUnits.Length);
        IsBossBattle = false; //reset
        // The slot index i sets both the grid position and the unit id. Player ids run 1, 2, 3…
        // and enemy ids run -1, -2, -3…, so slot 0 gives id 1 on the player side and -1 on the
        // enemy side.
        for (int i = 0; i < usrInfo.BatUnits.Length; i++)
        {
            BatUserInfo.UnitInfo unitInfo = usrInfo.BatUnits[i];
            if (unitInfo != null)
            {
                UnitModel unit = new UnitModel(i + 1, unitInfo.BaseId, unitInfo.Lv, PlayerModel.Idx2Pos(i), true);
                unit.UType = unitInfo.UType;//主角  武将  英雄
                // MaxHp, BaseHP and OriginHp all start from the same value. resetHp and BattleInit
                // then run on top of these stats, so the order of the assignments matters.
                unit.MaxHp = unit.BaseHP = unit.OriginHp = unitInfo.Hp;
                unit.Power = unit.BasePower = unit.OriginPower = unitInfo.Power;
                unit.resetHp();
                unit.BattleInit();
                mPlayerUnits[unit.Position.row, unit.Position.column] = unit;
                if (unit.ActiveSkill != null)
                {
                    // Passing false means morale is not kept from an earlier fight, unlike the
                    // overload below, which lets the caller choose.
                    unit.ActiveSkill.InitMorale(false);
                }
            }
        }
        for (int i = 0; i < enyInfo.BatUnits.Length; i++)
        {
            BatUserInfo.UnitInfo unitInfo = enyInfo.BatUnits[i];
            if (unitInfo != null)
            {
                UnitModel unit = new UnitModel(-1 - i, unitInfo.BaseId, unitInfo.Lv, PlayerModel.Idx2Pos(i), false);
                unit.UType = unitInfo.UType;
                // Enemy stats add their correction values. For example, Hp 1000 with HpCorrect 200
                // gives 1200 for MaxHp, BaseHP and OriginHp.
                unit.MaxHp = unit.BaseHP = unit.OriginHp = unitInfo.Hp + unitInfo.HpCorrect;
                unit.Power = unit.BasePower = unit.OriginPower = unitInfo.Power + unitInfo.PowerCorrect;
                unit.resetHp();
                unit.BattleInit();
                mEnemyUnits[unit.Position.row, unit.Position.column] = unit;
                if (unit.ActiveSkill != null)
                {
                    unit.ActiveSkill.InitMorale(false);
                }
                // A single Boss-type enemy is enough to mark the whole battle as a boss battle.
                // The flag was cleared above, so it reflects only the current data.
                if (unitInfo.UType == UnitType.Boss)
                {
                    IsBossBattle = true;
                }
            }
        }
        if (mDummyUnit == null)
        { mDummyUnit = new PlayerUnit(true); }
        // The loop length comes from the user's treasure array, and the same index reads the
        // enemy's treasure array. Each non-null entry becomes a TreasureCard whose skill is bound
        // to the shared dummy caster.
        for (int i = 0; i < usrInfo.Treasures.Length; i++)
        {
            BatUserInfo.TreasureInfo trswork = usrInfo.Treasures[i];
            if (trswork != null)
            {
                TreasureCard card = new TreasureCard(i, trswork.BaseId, trswork.Lv);
                mTreSkillPlayer[i] = new KeyValuePair<SkillModel, TreasureCard>(
                    new SkillModel(card.SkillId, mDummyUnit)/*Skill*/, card/*Card*/);
            }
            trswork = enyInfo.Treasures[i];
            if (trswork != null)
            {
                TreasureCard card = new TreasureCard(i, trswork.BaseId, trswork.Lv);
                mTreSkillEny[i] = new KeyValuePair<SkillModel, TreasureCard>(
                    new SkillModel(card.SkillId, mDummyUnit)/*Skill*/, card/*Card*/);
            }
        }
    }

    /// <summary>
    /// （选关界面）刷新参与战斗的双方职员资料(战斗开始做一次即可)
    /// </summary>
    public void InitBattleUnits(bool isPlayer, BatUserInfo usrInfo, bool keepLastMorale)
    {
        // Rebuilds one side only, so the other grid and its treasure table keep their current
        // contents.
        UnitModel[,] units = isPlayer ? mPlayerUnits : mEnemyUnits;
        // The boss flag is cleared even when only the player side is rebuilt. Rebuilding a side
        // with no Boss unit therefore clears a flag that the other side had set.
        IsBossBattle = false; //reset
        Array.Clear(units, 0, units.Length);
        for (int i = 0; i < usrInfo.BatUnits.Length; i++)
        {
            BatUserInfo.UnitInfo unitInfo = usrInfo.BatUnits[i];
            if (unitInfo != null)
            {
                Position pos = PlayerModel.Idx2Pos(i);
                // Units made here take ids -1, -2…, whichever side they belong to.
                UnitModel unit = new UnitModel(-1 - i, unitInfo.BaseId, unitInfo.Lv, pos, isPlayer);
                unit.UType = unitInfo.UType;
                if (unit.UType == UnitType.Boss) { IsBossBattle = true; }
                // Only non-player units get the Hp and Power corrections. Both branches then copy
                // the final values into the Origin and Base fields.
                if (!unit.IsPlayer)
                {
                    unit.MaxHp = unitInfo.Hp + unitInfo.HpCorrect;
                    unit.Power = unitInfo.Power + unitInfo.PowerCorrect;

                    unit.OriginHp = unit.BaseHP = unit.MaxHp;
                    unit.OriginPower = unit.BasePower = unit.Power;
                }
                else
                {
                    unit.MaxHp = unitInfo.Hp;
                    unit.Power = unitInfo.Power;

                    unit.OriginHp = unit.BaseHP = unit.MaxHp;
                    unit.OriginPower = unit.BasePower = unit.Power;
                }
                unit.resetHp();
                unit.BattleInit();
                units[pos.row, pos.column] = unit;
                if (unit.ActiveSkill != null)
                {
                    // keepLastMorale is passed to InitMorale, so the caller decides whether
                    // active-skill morale carries over into this rebuild.
                    unit.ActiveSkill.InitMorale(keepLastMorale);
                }
            }
        }
        if (mDummyUnit == null)
        { mDummyUnit = new PlayerUnit(true); }
        KeyValuePair<SkillModel, TreasureCard>[] treswork = isPlayer ? mTreSkillPlayer : mTreSkillEny;
        // This side's treasure table is cleared before it is refilled, so a slot that is now empty
        // cannot keep an old skill.
        Array.Clear(treswork, 0, treswork.Length);
        for (int i = 0; i < usrInfo.Treasures.Length; i++)
        {
            BatUserInfo.TreasureInfo trswork = usrInfo.Treasures[i];
            if (trswork != null)
            {
                TreasureCard card = new TreasureCard(i, trswork.BaseId, trswork.Lv);
                treswork[i] = new KeyValuePair<SkillModel, TreasureCard>(
                    new SkillModel(card.SkillId, mDummyUnit)/*Skill*/, card/*Card*/);
            }
        }
    }

    /// <summary>
    /// 战场再次初始化
    /// </summary>
    public void ResetBattleUnits(bool isPlayer, bool keepLastMorale)
    {
        // Rebuilds nothing. Units stay in their slots and only have their Hp, battle state and,
        // optionally, morale reset.
        UnitModel[,] units = isPlayer ? mPlayerUnits : mEnemyUnits;
        int ii, jj;
        int ii_end = units.GetLength(0);
        int jj_end = units.GetLength(1);
        for (ii = 0; ii < ii_end; ii++)
        {
            for (jj = 0; jj < jj_end; jj++)
            {
                UnitModel unit = units[ii, jj];
                if (unit != null)
                {
                    unit.resetHp();
                    unit.BattleInit();
                    if (unit.ActiveSkill != null)
                        unit.ActiveSkill.InitMorale(keepLastMorale);
                }
            }
        }
    }

    /// <summary>
    /// Places ready-made units at their own Position, so two units in a list with the same position
    /// end with the later one in the slot. Null entries are skipped, but the lists themselves must
    /// not be null. Treasure slots are chosen by (int)TresType. This method does not clear the
    /// treasure tables, reset IsBossBattle or initialise morale.
    /// </summary>
    public void InitBattleUnitsSimulator(List<UnitModel> playerUnits, List<TreasureCard> playerTreasure, List<UnitModel> enyUnits, List<TreasureCard> enyTreasure)
    {
        Array.Clear(mPlayerUnits, 0, mPlayerUnits.Length);
        Array.Clear(mEnemyUnits, 0, mEnemyUnits.Length);

        foreach (UnitModel unit in playerUnits)
        {
            if (unit != null)
            {
                mPlayerUnits[unit.Position.row, unit.Position.column] = unit;
                unit.resetHp();
                unit.BattleInit();
            }
        }
        foreach (UnitModel enyUnit in enyUnits)
        {
            if (enyUnit != null)
            {
                mEnemyUnits[enyUnit.Position.row, enyUnit.Position.column] = enyUnit;
                enyUnit.resetHp();
                enyUnit.BattleInit();
            }
        }

        if (mDummyUnit == null)
        { mDummyUnit = new PlayerUnit(true); }
        foreach (TreasureCard card in playerTreasure)
        {
            mTreSkillPlayer[(int)card.TresType] = new KeyValuePair<SkillModel, TreasureCard>(
                    new SkillModel(card.SkillId, mDummyUnit)/*Skill*/, card/*Card*/);
        }
        foreach (TreasureCard card in enyTreasure)
        {
            mTreSkillEny[(int)card.TresType] = new KeyValuePair<SkillModel, TreasureCard>(
                    new SkillModel(card.SkillId, mDummyUnit)/*Skill*/, card/*Card*/);
        }

    }
    /// <summary>
    /// 一次批斗的执行过程,执行结束后一场战斗结束(提供协同)
    /// </summary>
    public System.Collections.IEnumerator DoBattle()
    {
        //战斗开始,到战斗结束战斗打断方式运行
        BattleStart();

        // The cards stay hidden during the opening delay and the pre-battle log replay. They are
        // shown again only inside the player's half-turn.
        mCombatUI.SetCardsActive(false);
        yield return new WaitForSeconds(1f);

        // Replays the pre-battle phase opened in BattleStart, which includes any passive skills
        // cast at the start. One side can already be wiped out at this point.
        yield return CardGame.RunCoroutine(DemoPhaseLog(0));

        if (mBreakDoBattle)
        { yield break; }

        // Records the starting Hp for the HP log after the pre-battle effects have been applied.
        CombatLogManager.Instance().MCombatHpLog.getInitHp();

        // Each pass of this loop is one full round: a player half-turn followed by an enemy
        // half-turn. The loop has no other exit; it ends only through the yield break after a
        // DemoPhaseLog or ForceEndBattle has set mBreakDoBattle.
        while (true)
        {
            ++BatTurnNum; //战斗轮数增加
            mCombatUI.ShowMessage(true, true);
            //玩家的回合
            HalfTurnStart(true);
            yield return CardGame.RunCoroutine(DemoPhaseLog(0));
            if (mBreakDoBattle)
            { yield break; }
            {
                UnitModel unit;
                // Shows Hp bars for living units on both sides while cards are chosen. The
                // matching block after the handout hides them again.
                foreach (UnitModel[,] units in new UnitModel[][,] { mPlayerUnits, mEnemyUnits })
                {
                    int ii, jj;
                    int ii_end = units.GetLength(0);
                    int jj_end = units.GetLength(1);
                    for (ii = 0; ii < ii_end; ii++)
                    {
                        for (jj = 0; jj < jj_end; jj++)
                        {
                            unit = units[ii, jj];
                            if (unit != null && unit.AvatarCrtl != null && !unit.Dead)
                            { unit.AvatarCrtl.SetHpVisible(true); }
                        }
                    }
                }
            }
            SetCardBonusHintVisible(true);
            // The cards are enabled only in manual mode. In auto mode they stay inactive and the
            // AI selects on the player's behalf.
            if (!AutoHandout)
            { mCombatUI.SetCardsActive(/*isPlayer*/true); }
            //循环直到玩家提交为止(并且在这期间进行显示)
            while (!mHandCardController.PlayerHasHandout)
            {
                if (AutoHandout)
                {
                    // Auto mode: the AI marks the cards it picks, and each pick is highlighted 0.1
                    // s apart so the choice is visible. The cards are then recoloured and the hand
                    // is submitted after 0.2 s, which ends the loop.
                    mHandCardController.PickCardsByAI(true, mEnhanceHandoutAI);
                    for (int i = 0; i < mHandCardController.CardPickState.Length; i++)
                    {
                        if (mHandCardController.CardPickState[i])
                        {
                            mCombatUI.ChangeCardSelectState(i, true);
                            yield return new WaitForSeconds(0.1f);
                        }
                    }
                    mCombatUI.ToggleCardsColor();
                    yield return new WaitForSeconds(0.2f);
                    mHandCardController.Handout(true);
                }
                else
                {
                    yield return new WaitForEndOfFrame(); //wait
                }
            }
            if (!AutoHandout)
            { mCombatUI.SetCardsActive(false); }
            // The bonus value is pushed to the player's avatars with visible false, then the hand
            // is refilled and the class auras are turned off.
            UpdateHandcardBonus(/*isPlayer*/true,/*visible*/false);
            mHandCardController.ReplishCards(/*isPlayer*/true);
            SetCardBonusHintVisible(false);
            {
                UnitModel unit;
                foreach (UnitModel[,] units in new UnitModel[][,] {mPlayerUnits, mEnemyUnits})
                {
                    int ii, jj;
                    int ii_end = units.GetLength(0);
                    int jj_end = units.GetLength(1);
                    for (ii = 0; ii < ii_end; ii++)
                    {
                        for (jj = 0; jj < jj_end; jj++)
                        {
                            unit = units[ii, jj];
                            if (unit != null && unit.AvatarCrtl != null && !unit.Dead)
                            { unit.AvatarCrtl.SetHpVisible(false); }
                        }
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
            yield return CardGame.RunCoroutine(DemoPhaseLog(0.5f));
            if (mBreakDoBattle)
            { yield break; }

            // Morale (active) skills come before default skills. Both are limited to units whose
            // card type was in this handout, which ClearHandoutCardType resets only after both
            // steps.
            CastMoraleSkills(/*isPlayer*/true);
            yield return CardGame.RunCoroutine(DemoPhaseLog(0.5f));
            if (mBreakDoBattle)
            { yield break; }


            CastDefaultSkills(/*isPlayer*/true);
            yield return CardGame.RunCoroutine(DemoPhaseLog(1));
            if (mBreakDoBattle)
            { yield break; }

            mHandCardController.ClearHandoutCardType(/*isPlayer*/true);
            // HalfTurnEnd grants this round's morale and then the enemy half-turn begins.
            HalfTurnEnd(/*isPlayer*/true);

            //敌人的回合
            HalfTurnStart(false);
            yield return CardGame.RunCoroutine(DemoPhaseLog(0));
            if (mBreakDoBattle)
            {
                yield break;
            }

            SetCardBonusHintVisible(true);
            // The enemy always picks by AI with the enhanced option set to true. Its picks are
            // highlighted in the same timed way as the player's auto mode.
            mHandCardController.PickCardsByAI(false, true);
            for (int i = 0; i < mHandCardController.CardPickState.Length; i++)
            {
                if (mHandCardController.CardPickState[i])
                {
                    mCombatUI.ChangeCardSelectState(i, true);
                    yield return new WaitForSeconds(0.1f);
                }
            }
            mCombatUI.ToggleCardsColor();
            yield return new WaitForSeconds(0.2f);
            mHandCardController.Handout(false);
            UpdateHandcardBonus(/*isPlayer*/false,/*visible*/false);
            mHandCardController.ReplishCards(/*isPlayer*/false);
            SetCardBonusHintVisible(false);
            yield return new WaitForSeconds(0.5f);
            yield return CardGame.RunCoroutine(DemoPhaseLog(0.5f));
            if (mBreakDoBattle)
            {
                yield break;
            }

            CastMoraleSkills(false);
            yield return CardGame.RunCoroutine(DemoPhaseLog(0.5f));
            if (mBreakDoBattle)
            {
                yield break;
            }

            CastDefaultSkills(false);
            yield return CardGame.RunCoroutine(DemoPhaseLog(1f));
            if (mBreakDoBattle)
            {
                yield break;
            }
            mHandCardController.ClearHandoutCardType(false);
            HalfTurnEnd(false);
        }
    }

    /// <summary>
    /// Replays the current log phase, then checks whether the battle is over. delayAfter adds a
    /// pause only when the phase actually logged something.
    /// </summary>
    System.Collections.IEnumerator DemoPhaseLog(float delayAfter)
    {
        // Whether the phase is empty is read before the replay runs. A missing phase log counts as
        // empty.
        bool isEmptyPhase = CombatLogManager.Instance().CurrentPhaseLog == null ? true :
            CombatLogManager.Instance().CurrentPhaseLog.IsEmpty();
        yield return CardGame.RunCoroutine( mCombatState.DemostateCombat());
        // A side counts as wiped out when none of its six slots holds a unit with Hp above 0;
        // empty slots count as dead. The loop bounds 3 and 2 match the grid size.
        bool playerDieout = true;
        bool enemyDieout = true;
        for (int i = 0; i < 3; ++i)
        {
            for (int j = 0; j < 2; ++j)
            {
                if (mPlayerUnits[i, j] != null && mPlayerUnits[i, j].Hp > 0)
                {
                    playerDieout = false;
                }
                if (mEnemyUnits[i, j] != null && mEnemyUnits[i, j].Hp > 0)
                {
                    enemyDieout = false;
                }
            }
        }
        if (playerDieout || enemyDieout)
        {
            // The result is Win only when the enemy is wiped out and the player is not. If both
            // sides are wiped out together, the result is Fail.
            if (!playerDieout && enemyDieout)
            { CombatStatistics.BatResult = CombatStatistics.ResultType.Win; }
            else
            { CombatStatistics.BatResult = CombatStatistics.ResultType.Fail; }

            // Waits 2 s so the final replay can be seen. The break flag is then raised before
            // EndBattle, so DoBattle exits at its next check.
            yield return new WaitForSeconds(2f);

            mBreakDoBattle = true;

            EndBattle();
        }
        else if (!isEmptyPhase && delayAfter > 0f)
        {
            yield return new WaitForSeconds(delayAfter);
        }

    }
    void EndBattle()
    {
        // Stops camera movement and clears the cards. It then closes the verify log with a
        // BattleEnd phase, saves the combat log and turns off all effects before requesting result
        // validation.
        CardGame.Instance().MainCamera.CanMove = false;
        //结束战斗
        mCombatUI.ClearCards();
        CombatVerify.LogManager.Instance.LogPhase(CombatVerify.PhaseName.BattleEnd);
        CombatLogManager.Instance().SaveLog();
        EffectManager.Instance().DeActiveAllEffect();

        // Passes a Win flag derived from CombatStatistics.BatResult, which DemoPhaseLog set just
        // before calling this method.
        mCombatState.OnReqBatResultValidation(0, true, CombatStatistics.BatResult == CombatStatistics.ResultType.Win, CombatState.Instance.CurSecID);

    }

    /// <summary>
    /// Shared stop signal for DoBattle. BattleStart clears it, and DemoPhaseLog and ForceEndBattle
    /// raise it.
    /// </summary>
    private bool mBreakDoBattle = false;

    //战斗开始前部分
    #region 战斗开始前
    /// <summary>
    /// 战斗开始前
    /// </summary>
    private void BattleStart()
    {
        // Deals the opening hands and resets the round counter and break flag. It then opens a
        // PreBattle phase in all three log systems, so everything done below is logged as
        // pre-battle.
        mHandCardController.InitHandCards();
        mCombatUI.Enter();

        BatTurnNum = 0; //战斗轮数计数
        mBreakDoBattle = false;

        CombatLogManager.Instance().BeginLogPhase(LogPhaseName.PreBattle);
        NewLogManager.Instance.BeginLogPhase(NewLog.LogPhaseName.PreBattle);
        CombatVerify.LogManager.Instance.LogPhase(CombatVerify.PhaseName.BattleStart);
        CombatVerify.LogManager.Instance.CreateNewLog(CombatVerify.LogType.UnitValLog);
        NewLogManager.Instance.newMoraleLog();
        // 战斗开始回调(己如何，敌如何)
        int jj, jj_end;
        // Walks the grids column by column (outer jj, inner ii) and records each unit's id,
        // position, MaxHp, shield buff and Power. Only enemy units get a starting
        // roundAddMorale(true) here.
        for (jj = 0, jj_end = mPlayerUnits.GetLength(1); jj < jj_end; ++jj)
        {
            for (int ii = 0, ii_end = mPlayerUnits.GetLength(0); ii < ii_end; ++ii)
            {
                if (mPlayerUnits[ii, jj] != null)
                {
                    UnitModel unit = mPlayerUnits[ii, jj];
                    CombatVerify.LogManager.Instance.CurUnitValLog.AddUnitData(unit.BaseCardId,
                                                                               CombatVerify.LogManager.ConvertPos(unit.Position, unit.IsPlayer),
                                                                               unit.MaxHp,
                                                                               unit.GetUnitBuff().GetValBuff(BUFF_MEMBERS.shield), unit.Power);
                }
                if (mEnemyUnits[ii, jj] != null)
                {
                    UnitModel unit = mEnemyUnits[ii, jj];
                    CombatVerify.LogManager.Instance.CurUnitValLog.AddUnitData(unit.BaseCardId,
                                                                               CombatVerify.LogManager.ConvertPos(unit.Position, unit.IsPlayer),
                                                                               unit.MaxHp,
                                                                               unit.GetUnitBuff().GetValBuff(BUFF_MEMBERS.shield), unit.Power);

                    unit.roundAddMorale(true);
                }

            }
        }
        NewLogManager.Instance.endMoraleLog();

        CombatVerify.LogManager.Instance.EndCurLog();

        // After logging, living units with an UNCONDITION passive skill cast it. All player units
        // go first, then all enemy units, so the player's effects are applied first.
        for (jj = 0, jj_end = mPlayerUnits.GetLength(1); jj < jj_end; ++jj)
        {
            for (int ii = 0, ii_end = mPlayerUnits.GetLength(0); ii < ii_end; ++ii)
            {
                if (mPlayerUnits[ii, jj] != null && !mPlayerUnits[ii, jj].Dead)
                {
                    // 场上人物的回合开始
                    if (mPlayerUnits[ii, jj].shouldUsePasSkill("UNCONDITION", 0))
                        mPlayerUnits[ii, jj].castPassSkills();
                }
            }
        }
        for (jj = 0, jj_end = mEnemyUnits.GetLength(1); jj < jj_end; ++jj)
        {
            for (int ii = 0, ii_end = mEnemyUnits.GetLength(0); ii < ii_end; ++ii)
            {
                if (mEnemyUnits[ii, jj] != null && !mEnemyUnits[ii, jj].Dead)
                {
                    // 场上人物的回合开始
                    if (mEnemyUnits[ii, jj].shouldUsePasSkill("UNCONDITION", 0))
                        mEnemyUnits[ii, jj].castPassSkills();
                }
            }
        }
    }


    #endregion

    //每半轮开始
    #region 每半轮开始
    /// <summary>
    /// 每半轮开始(是否是玩家的)
    /// </summary>
    private void HalfTurnStart(bool isPlayerTurn)
    {
        // Opens a turn-start phase for whichever side is acting. Before anything happens in the
        // turn, it takes a snapshot of every placed unit on both sides (dead ones included) for
        // the BaseInfo log and the unit-value log.
        CombatLogManager.Instance().BeginLogPhase(isPlayerTurn ? LogPhaseName.PlayerTurnStart : LogPhaseName.EnemyTurnStart);
        NewLogManager.Instance.BeginLogPhase(isPlayerTurn ? NewLog.LogPhaseName.PlayerTurnStart : NewLog.LogPhaseName.EnemyTurnStart);
        CombatVerify.LogManager.Instance.LogPhase(isPlayerTurn ? CombatVerify.PhaseName.PlayerTurnStart : CombatVerify.PhaseName.EnemyTurnStart);
        NewLogManager.Instance.CreateNewLog(NewLog.LogActionType.BaseInfo);
        List<NewLog.BaseInfoLog.BaseInfo> list = new List<NewLog.BaseInfoLog.BaseInfo>();
        CombatVerify.LogManager.Instance.CreateNewLog(CombatVerify.LogType.UnitValLog);
        int jj, jj_end;
        for (jj = 0, jj_end = mPlayerUnits.GetLength(1); jj < jj_end; ++jj)
        {
            for (int ii = 0, ii_end = mPlayerUnits.GetLength(0); ii < ii_end; ++ii)
            {
                if (mPlayerUnits[ii, jj] != null)
                {
                    UnitModel unit = mPlayerUnits[ii, jj];
                    list.Add(new NewLog.BaseInfoLog.BaseInfo(NewLog.NewLogManager.Pos2Idx(mPlayerUnits[ii, jj].Position, true), mPlayerUnits[ii, jj].BaseCardId, mPlayerUnits[ii, jj].MaxHp, mPlayerUnits[ii, jj].OriginPower, mPlayerUnits[ii, jj].Hp, mPlayerUnits[ii, jj].Power));

                    CombatVerify.LogManager.Instance.CurUnitValLog.AddUnitData(unit.BaseCardId,
                                                                               CombatVerify.LogManager.ConvertPos(unit.Position, unit.IsPlayer),
                                                                               unit.MaxHp,
                                                                               unit.GetUnitBuff().GetValBuff(BUFF_MEMBERS.shield), unit.Power);
                }
                if (mEnemyUnits[ii, jj] != null)
                {
                    UnitModel unit = mEnemyUnits[ii, jj];
                    list.Add(new NewLog.BaseInfoLog.BaseInfo(NewLog.NewLogManager.Pos2Idx(mEnemyUnits[ii, jj].Position, false), mEnemyUnits[ii, jj].BaseCardId, mEnemyUnits[ii, jj].MaxHp, mEnemyUnits[ii, jj].OriginPower, mEnemyUnits[ii, jj].Hp, mEnemyUnits[ii, jj].Power));

                    CombatVerify.LogManager.Instance.CurUnitValLog.AddUnitData(unit.BaseCardId,
                                                                               CombatVerify.LogManager.ConvertPos(unit.Position, unit.IsPlayer),
                                                                               unit.MaxHp,
                                                                               unit.GetUnitBuff().GetValBuff(BUFF_MEMBERS.shield), unit.Power);


                }

            }
        }
        CombatVerify.LogManager.Instance.EndCurLog();
        // The collected list is copied into the BaseInfo log as an array before the log is closed.
        // Clearing the list afterwards does not affect the stored array.
        NewLogManager.Instance.CurBaseInfoLog.baseInfoes = list.ToArray();
        list.Clear();
        NewLogManager.Instance.EndCurLog();
        // Every living unit on both sides gets roundFlush. The flag is true only for the side
        // whose turn it is: for a player turn, player units get true and enemy units get false.
        for (jj = 0; jj < 2; ++jj)
        {
            for (int ii = 0; ii < 3; ++ii)
            {
                // 场上人物的回合开始
                if (mPlayerUnits[ii, jj] != null && !mPlayerUnits[ii, jj].Dead)
                {
                    mPlayerUnits[ii, jj].roundFlush(isPlayerTurn);
                }
                // 场上人物的回合开始
                if (mEnemyUnits[ii, jj] != null && !mEnemyUnits[ii, jj].Dead)
                {
                    mEnemyUnits[ii, jj].roundFlush(!isPlayerTurn);
                }
            }
        }
        // Passive-skill round updates run as a separate pass after all roundFlush calls, so every
        // unit's round state is already updated when passives are refreshed.
        for (jj = 0; jj < 2; ++jj)
        {
            for (int ii = 0; ii < 3; ++ii)
            {
                // 场上人物的回合开始
                if (mPlayerUnits[ii, jj] != null && !mPlayerUnits[ii, jj].Dead)
                {
                    mPlayerUnits[ii, jj].roundFlushPasSkill(isPlayerTurn);
                }
                // 场上人物的回合开始
                if (mEnemyUnits[ii, jj] != null && !mEnemyUnits[ii, jj].Dead)
                {
                    mEnemyUnits[ii, jj].roundFlushPasSkill(!isPlayerTurn);
                }
            }
        }
        UnitModel[,] units = isPlayerTurn ? mPlayerUnits : mEnemyUnits;

        // Only the acting side casts its passive skills. Its active-skill hint is shown only when
        // morale has reached its maximum.
        for (jj = 0; jj < 2; ++jj)
        {
            for (int ii = 0; ii < 3; ++ii)
            {
                UnitModel curUnit = units[ii, jj];
                if (curUnit != null && !curUnit.Dead)
                {
                    curUnit.castPassSkills();

                    if (curUnit.AvatarCrtl != null)
                    {
                        SkillModel skill = curUnit.ActiveSkill;
                        if (skill != null) //有的干员可能是没有大招的
                        {
                            curUnit.AvatarCrtl.ToggleActiveSkillHint(skill.Morale == skill.MaxMorale);
                        }
                    }
                }
            }
        }
    }

    #endregion

    //每半轮结束
    #region 每半轮结束
    /// <summary>
    /// 每半轮结束(是否是玩家的)
    /// </summary>
    private void HalfTurnEnd(bool isPlayerTurn)
    {
        // Gives each living unit its morale gain inside one morale log. The argument is true for
        // the side that just acted. The full-morale hint is refreshed only for the acting side.
        NewLogManager.Instance.newMoraleLog();
        UnitModel[,] units = isPlayerTurn ? mPlayerUnits : mEnemyUnits;

        for (int jj = 0; jj < 2; ++jj)
        {
            for (int ii = 0; ii < 3; ++ii)
            {
                if (mPlayerUnits[ii, jj] != null && !mPlayerUnits[ii, jj].Dead)
                {
                    mPlayerUnits[ii, jj].roundAddMorale(isPlayerTurn);
                }
                if (mEnemyUnits[ii, jj] != null && !mEnemyUnits[ii, jj].Dead)
                {
                    mEnemyUnits[ii, jj].roundAddMorale(!isPlayerTurn);
                }
                UnitModel curUnit = units[ii, jj];
                if (curUnit != null && !curUnit.Dead)
                {
                    if (curUnit.AvatarCrtl != null)
                    {
                        SkillModel skill = curUnit.ActiveSkill;
                        if (skill != null) //有的干员可能是没有大招的
                        {
                            curUnit.AvatarCrtl.ToggleActiveSkillHint(skill.Morale == skill.MaxMorale);
                        }
                    }
                }
            }
        }
        NewLogManager.Instance.endMoraleLog();
    }

    #endregion

    #region 宝物诱因
    /// <summary>
    /// 释放宝物特技
    /// </summary>
    public void CastTreasureSkill(TreasureType type, bool isPlayer)
    {
        // type is cast to an index, so it must be within the six slots. A null skill, a skill id
        // of 0 or a dead dummy caster skips the cast.
        SkillModel skill = isPlayer ? mTreSkillPlayer[(int)type].Key : mTreSkillEny[(int)type].Key;
        if (skill != null && skill.SkillId != 0 && mDummyUnit != null && !mDummyUnit.Dead)
        {
            TreasureCard treCard = (isPlayer ? mTreSkillPlayer[(int)type].Value : mTreSkillEny[(int)type].Value);
            // The shared dummy caster is reassigned to the casting side before each use. An enemy
            // treasure gets a negated card id, so BaseId 305 is cast as -305. This mirrors the
            // negative ids given to enemy units.
            mDummyUnit.IsPlayer = isPlayer;
            mDummyUnit.BaseCardId = isPlayer ? treCard.BaseId : -treCard.BaseId;
            if (isPlayer)
            {
                skill.castSkill(mPlayerUnits, mEnemyUnits, treCard.Power);
            }
            else
            {
                skill.castSkill(mEnemyUnits, mPlayerUnits, treCard.Power);
            }
        }
    }


    #endregion

    //战斗部分开始
    #region 战斗回合过程

    /// <summary>
    /// 释放主动技能
    /// </summary>
    private void CastMoraleSkills(bool isPlayer)
    {
        // Only living units whose card type appeared in this side's handout, and which have an
        // active skill, cast it. The bonus for their card type is passed along with the cast.
        CombatLogManager.Instance().BeginLogPhase(isPlayer ? LogPhaseName.PlayerMorale : LogPhaseName.EnemyMorale);
        NewLogManager.Instance.BeginLogPhase(isPlayer ? NewLog.LogPhaseName.PlayerMorale : NewLog.LogPhaseName.EnemyMorale);
        UnitModel[,] units = isPlayer ? mPlayerUnits : mEnemyUnits;
        List<UnitModel> singleTargetQueue = new List<UnitModel>(units.Length);
        for (int jj = 0; jj < 2; ++jj)
        {
            for (int ii = 0; ii < 3; ++ii)
            {
                if (units[ii, jj] != null && !units[ii, jj].Dead)
                {
                    if (units[ii, jj].ActiveSkill != null && mHandCardController.IsCardTypeInHandout(isPlayer, units[ii, jj].CardType))
                    {
                        // Skills with target 0 are deferred and cast after every other qualifying
                        // unit has acted. For example, if [0,0] has target 0 and [1,0] has target
                        // 1, [1,0] casts first and [0,0] casts afterwards.
                        if (units[ii, jj].ActiveSkill.GetSkillData().target == 0)
                        {
                            singleTargetQueue.Add(units[ii, jj]);
                        }
                        else
                        {
                            units[ii, jj].castActiveSkill(isPlayer ? mPlayerUnits : mEnemyUnits,
                                                          !isPlayer ? mPlayerUnits : mEnemyUnits,
                                                          mHandCardController.GetBonusValue(isPlayer, true, units[ii, jj].CardType));
                        }
                    }
                }
            }
        }
        // The deferred queue is iterated over a copy in the order units were found, which is
        // column by column.
        foreach (UnitModel unit in singleTargetQueue.ToArray())
        {
            unit.castActiveSkill(isPlayer ? mPlayerUnits : mEnemyUnits,
                                 !isPlayer ? mPlayerUnits : mEnemyUnits,
                                  mHandCardController.GetBonusValue(isPlayer, true, unit.CardType));
        }
    }


    /// <summary>
    /// 释放起始技能 - 如果达到了被动触发条件将会释放
    /// </summary>
    private void CastDefaultSkills(bool isPlayer)
    {
        // Same selection and deferral rules as CastMoraleSkills, but for default skills. Each cast
        // also passes the skill's own DefSkillCardType.
        CombatLogManager.Instance().BeginLogPhase(isPlayer ? LogPhaseName.PlayerDefault : LogPhaseName.EnemyDefault);
        NewLogManager.Instance.BeginLogPhase(isPlayer ? NewLog.LogPhaseName.PlayerDefault : NewLog.LogPhaseName.EnemyDefault);
        UnitModel[,] units = isPlayer ? mPlayerUnits : mEnemyUnits;
        List<UnitModel> singleTargetQueue = new List<UnitModel>(units.Length);
        for (int jj = 0; jj < 2; ++jj)
        {
            for (int ii = 0; ii < 3; ++ii)
            {
                UnitModel curUnit = units[ii, jj];
                if (curUnit != null && (!curUnit.Dead))
                {
                    if (curUnit.DefaultSkill != null && mHandCardController.IsCardTypeInHandout(isPlayer, curUnit.CardType))
                    {
                        if (curUnit.DefaultSkill.GetSkillData().target == 0)
                        {
                            singleTargetQueue.Add(curUnit);
                        }
                        else
                        {
                            curUnit.castDefaultSkill(isPlayer ? mPlayerUnits : mEnemyUnits,
                                                    isPlayer ? mEnemyUnits : mPlayerUnits,
                                                    curUnit.DefaultSkill.DefSkillCardType,
                                                    mHandCardController.GetBonusValue(isPlayer, true, curUnit.CardType));
                        }
                    }
                }
            }
        }
        foreach (UnitModel unit in singleTargetQueue.ToArray())
        {
            // DefaultSkill is checked again here, because casting the earlier skills can change
            // units that are already waiting in the queue.
            if (unit.DefaultSkill != null)
            {
                unit.castDefaultSkill(isPlayer ? mPlayerUnits : mEnemyUnits,
                                      isPlayer ? mEnemyUnits : mPlayerUnits,
                                     unit.DefaultSkill.DefSkillCardType,
                                      mHandCardController.GetBonusValue(isPlayer, true, unit.CardType));
            }
        }
    }

    #endregion

    /// <summary>
    /// 更新出完牌后的牌型bonus渲染
    /// </summary>
    public void UpdateHandcardBonus(bool isPlayer, bool visible)
    {
        // Sets every avatar on one side to the bonus value for its card type, showing or hiding
        // the bonus according to visible.
        UnitModel[,] units = isPlayer ? mPlayerUnits : mEnemyUnits;
        int ii, jj;
        int ii_end = units.GetLength(0);
        int jj_end = units.GetLength(1);
        for (ii = 0; ii < ii_end; ii++)
        {
            for (jj = 0; jj < jj_end; jj++)
            {
                UnitModel unit = units[ii, jj];
                if (unit != null && unit.AvatarCrtl != null)
                {
                    unit.AvatarCrtl.SetPowerBonus(isPlayer, mHandCardController.GetBonusValue(isPlayer, true, unit.CardType), visible);
                }
            }
        }
    }

    /// <summary>
    /// 设置卡片类型高亮显示状态该方法用于开启和关闭牌型显示
    /// </summary>
    public void SetCardBonusHintVisible(bool visible)
    {
        // Marks which of the four card types are in each hand, then lights a unit's class aura
        // only if its type is present and visible is true. For example, a hand of types {0, 2}
        // with visible true lights type 0 and type 2 units and turns the others off. Card types
        // must be in the range 0–3.
        bool[] cardType = new bool[4];
        foreach (Poker hc in mHandCardController.PlayerHandCards)
        {
            cardType[hc.CardType] = true;
        }
        {//设置人物的bonus显示状态
            UnitModel unit;
            int ii, jj;
            int ii_end = mPlayerUnits.GetLength(0);
            int jj_end = mPlayerUnits.GetLength(1);
            for (ii = 0; ii < ii_end; ii++)
            {
                for (jj = 0; jj < jj_end; jj++)
                {
                    unit = mPlayerUnits[ii, jj];
                    if (unit != null && unit.AvatarCrtl != null)
                    {
                        unit.AvatarCrtl.SetClassAuraState(cardType[unit.CardType] && visible, false);
                    }
                }
            }
        }
        // The marker array is reused for the enemy hand, so it is cleared first to drop the
        // player's types.
        Array.Clear(cardType, 0, cardType.Length);
        foreach (Poker hc in mHandCardController.EnemyHandCards)
        {
            cardType[hc.CardType] = true;
        }
        {//设置人物的bonus显示状态
            UnitModel unit;
            int ii, jj;
            int ii_end = mEnemyUnits.GetLength(0);
            int jj_end = mEnemyUnits.GetLength(1);
            for (ii = 0; ii < ii_end; ii++)
            {
                for (jj = 0; jj < jj_end; jj++)
                {
                    unit = mEnemyUnits[ii, jj];
                    if (unit != null && unit.AvatarCrtl != null)
                    {
                        unit.AvatarCrtl.SetClassAuraState(cardType[unit.CardType] && visible, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 设置卡片类型高亮显示状态
    /// 该方法用于开启和关闭骑士之印的显示
    /// </summary>
    public void SetCardBonusHintState(bool isPlayer, int cardType, bool visible, bool active)
    {
        // Sets the aura state on one side's units whose card type equals cardType; other units are
        // left untouched.
        UnitModel unit;
        int ii, jj;
        int ii_end = isPlayer ? mPlayerUnits.GetLength(0) : mEnemyUnits.GetLength(0);
        int jj_end = isPlayer ? mPlayerUnits.GetLength(1) : mEnemyUnits.GetLength(1);
        for (ii = 0; ii < ii_end; ii++)
        {
            for (jj = 0; jj < jj_end; jj++)
            {
                unit = isPlayer ? mPlayerUnits[ii, jj] : mEnemyUnits[ii, jj];
                if (unit != null && unit.AvatarCrtl != null && cardType == unit.CardType)
                {
                    unit.AvatarCrtl.SetClassAuraState(visible, active);
                }
            }
        }
    }

    public void ReqBatResultValidation()
    {
    }

    /// <summary>
    /// 基于玩家需求临时做的一个功能
    /// </summary>
    public void SwapTwoSide()
    {
        // Swaps the two grid references. Each unit's IsPlayer is then set by checking which grid
        // now holds it. Only the unit grids and each unit's IsPlayer flag change; mTreSkillPlayer
        // and mTreSkillEny keep their contents.
        UnitModel[,] swapUnit = mPlayerUnits;
        mPlayerUnits = mEnemyUnits;
        mEnemyUnits = swapUnit;

        UnitModel unit;
        foreach (UnitModel[,] unitArray in new UnitModel[][,] { mPlayerUnits, mEnemyUnits })
        {
            int ii, jj;
            int ii_end = unitArray.GetLength(0);
            int jj_end = unitArray.GetLength(1);
            for (ii = 0; ii < ii_end; ii++)
            {
                for (jj = 0; jj < jj_end; jj++)
                {
                    unit = unitArray[ii, jj];
                    if (unit != null)
                        unit.IsPlayer = unitArray == mPlayerUnits;
                }
            }
        }
    }

    /// <summary>
    /// Empties every slot on both sides whose unit is Summoned, Confused or Controled. The unit
    /// objects themselves are not changed.
    /// </summary>
    private void clearFakeGuys()
    {
        UnitModel unit;
        for (int ii = 0; ii < 3; ++ii)
        {
            for (int jj = 0; jj < 2; ++jj)
            {
                unit = mPlayerUnits[ii, jj];
                if (unit != null)
                {
                    if (unit.Summoned || unit.Confused || unit.Controled)
                    {
                        mPlayerUnits[ii, jj] = null;
                    }
                }
            }
        }
        for (int ii = 0; ii < 3; ++ii)
        {
            for (int jj = 0; jj < 2; ++jj)
            {
                unit = mEnemyUnits[ii, jj];
                if (unit != null)
                {
                    if (unit.Summoned || unit.Confused || unit.Controled)
                    {
                        mEnemyUnits[ii, jj] = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the death passive-and-revive trigger for every unit whose Hp is 0 or that is marked
    /// Dead, player grid first, then enemy grid.
    /// </summary>
    public void trgAllCharsDeathPasSkill()
    {
        UnitModel unit;
        foreach (UnitModel[,] unitArray in new UnitModel[][,] { mPlayerUnits, mEnemyUnits })
        {
            int ii, jj;
            int ii_end = unitArray.GetLength(0);
            int jj_end = unitArray.GetLength(1);
            for (ii = 0; ii < ii_end; ii++)
            {
                for (jj = 0; jj < jj_end; jj++)
                {
                    unit = unitArray[ii, jj];
                    if (unit != null)
                    {
                        if (unit.Hp == 0 || unit.Dead)
                        {
                            unit.trgDeathPasSkillAndRevive();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts one side's units that pass checkCharCanBeAttack. The one-element outer array lets the
    /// same scan loop serve a single grid.
    /// </summary>
    public int countUsefulUnit(bool isPlayer)
    {
        int unitcount = 0;
        UnitModel[,] units = isPlayer ? mPlayerUnits : mEnemyUnits;
        UnitModel unit;
        foreach (UnitModel[,] unitArray in new UnitModel[][,] { units })
        {
            int ii, jj;
            int ii_end = unitArray.GetLength(0);
            int jj_end = unitArray.GetLength(1);
            for (ii = 0; ii < ii_end; ii++)
            {
                for (jj = 0; jj < jj_end; jj++)
                {
                    unit = unitArray[ii, jj];
                    if (unit != null && unit.checkCharCanBeAttack())
                    {
                        unitcount += 1;
                    }
                }
            }
        }
        return unitcount;
    }
}
