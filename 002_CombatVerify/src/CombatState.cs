/*
 * Runs one combat session as a game state, from collecting formations to returning to the menu.
 * Player and enemy formations come from server callbacks or from a saved snapshot, and
 * EnterBattleField uses the restored save point in mCurPhase to decide where to resume. BattleLoop
 * then plays one battle per pass, first loading the scene and reusing or creating avatars. The
 * coroutines poll the flags mReadyForNextBattle and mIsFmtConfigReady, which UI and server
 * callbacks set. After each battle, OnReqBatResultValidation advances CurBatIndex and calls
 * BattleEnd, which picks the next step: drops, the next battle, a summary or the menu. Leaving
 * goes through SwitchToState, which tears down avatars, the scene and assets before the base state
 * switch.
 */
using System.Collections.Generic;
using System;
using System.Text;
using CombatVerify;
using System.Linq;
using UnityEngine;
using System.Collections;

public class CombatState : GSBase, ICombatStateNetListener
{
    #region KeyWord
    /// <summary>
    /// Child names looked up under the loaded scene root. LoadScene uses the normal force roots,
    /// BattleLoop uses the boss roots when the battle controller reports a boss battle, and
    /// PickSlot checks a hit slot's parent against the player root name.
    /// </summary>
    private const string PLAYER_FORCE_NAME = "PlayerForce";
    private const string PLAYER_FORCE_BOSS_NAME = "PlayerForceBoss";
    private const string ENEMY_FORCE_NAME = "EnemyForce";
    private const string ENEMY_FORCE_BOSS_NAME = "EnemyForceBoss";
    /// <summary>
    /// With i + 1 the format gives "slot1" to "slot6", so slot names are 1-based while the slot
    /// arrays are 0-based.
    /// </summary>
    private const string SLOT_NAME = "slot{0:d}";
    /// <summary>
    /// Upper bound for ChoosePvpOppIndex: only opponent choices 0, 1 and 2 are accepted.
    /// </summary>
    private const int MAX_PVP_OPP_COUNT = 3;
    /// <summary>
    /// Fixes six slots per side. It sizes the slot and avatar arrays and bounds every slot index
    /// check in the utility methods.
    /// </summary>
    private const int MAX_UNIT_NUM = 6;
    #endregion

    #region Flags
    /// <summary>
    /// Gate polled by BattleLoop and by the simulator and guide branch of EnterBattleField.
    /// BattleLoop clears it on each pass. SetGuideCombatEnemy, the simulator callbacks, BattleEnd,
    /// BattleRevive, StartBattle, OnItemDropAnimEnd and the friend-help callback set it to release
    /// the next battle.
    /// </summary>
    private bool mReadyForNextBattle = false;
    /// <summary>
    /// Set by StartBattle when the player confirms a formation. BattleLoop clears it before it
    /// shows the formation UI and then spins until StartBattle sets it again.
    /// </summary>
    private bool mIsFmtConfigReady = false;
    /// <summary>
    /// Raised at the start of DemostateCombat and lowered when the phase log has been played
    /// through.
    /// </summary>
    private bool mIsDemostrating = false;
    /// <summary>
    /// True while a friend-help battle is pending for the current index. LoadBatSvData sets it only
    /// when both help entries were saved, OnReqFriendHelpBattleStart also sets it, and BattleEnd
    /// resets it after the help battle.
    /// </summary>
    private bool mIsHelpBattle = false;
    #endregion

    #region Object fields
    /// <summary>
    /// Slot arrays are filled by LoadScene and re-pointed to boss slots by BattleLoop. The avatar
    /// arrays use the same 0-based slot index, so mPlayerAvatar[i] is parented under
    /// mPlayerSlots[i].
    /// </summary>
    private Transform[] mPlayerSlots = new Transform[MAX_UNIT_NUM];
    private AvatarController[] mPlayerAvatar = new AvatarController[MAX_UNIT_NUM];
    private Transform[] mEnemySlots = new Transform[MAX_UNIT_NUM];
    private AvatarController[] mEnemyAvatar = new AvatarController[MAX_UNIT_NUM];

    /// <summary>
    /// Latest save point reached. SaveBatSvData does not move it backward unless forced, and
    /// IsDropItemGot compares it by enum order.
    /// </summary>
    private BatSvPoint mCurPhase;
    private BatUserInfo mBatPlayerInfo;
    /// <summary>
    /// Enemy entries. Adventure, activity and arena level mode keep one entry per battle. Gold and
    /// elimination arena keep twice as many entries as TotalBatNum, and BattleLoop shows three
    /// consecutive entries as the opponent choice.
    /// </summary>
    private BatUserInfo[] mBatEnyInfoList;
    private BatUserInfo mHelpBatFriendInfo = null;
    private BatUserInfo mHelpBatEnyInfo = null;
    /// <summary>
    /// Jagged array indexed by 0-based battle index. A battle with no drops keeps a null row.
    /// </summary>
    private DropItem[][] mDropItemEachBattle;

    private Transform mScene;
    private PlayerController mPlayerController;
    private BattleController mBattleController;
    private CombatUI mCombatUI;
    private GameObject mNamingPanel;
    #endregion

    #region Properties
    public int CurBatIndex { get; private set; } // Index of battle in current section battle
    public int TotalBatNum { get; private set; } // Total battle num in current section battle
    public int CurSecID { get; private set; } // Section ID of current section battle
    /// <summary>
    /// Static with a public setter, so callers set the combat type before the state is entered.
    /// LoadBatSvData overwrites it from a save.
    /// </summary>
    public static BatType CombatType { get; set;} // Combat type, could be adv, arena or simulator
    #endregion

    #region Static
    /// <summary>
    /// Set by the constructor, so the most recently constructed CombatState is the one returned by
    /// Instance.
    /// </summary>
    private static CombatState sInstance = null;
    public static CombatState Instance 
    {
        get { return sInstance; }
    }
    #endregion

    public CombatState() : base(GameState.GS_COMBAT)
    {
        sInstance = this;
    }

    /// <summary>
    /// True only on battle index 0 while the statistics still count no validated battles.
    /// StartBattle uses it to send the section start request only once, and BattleLoop uses it to
    /// skip formation editing before the first battle.
    /// </summary>
    private bool IsFirstBat()
    {
        return CurBatIndex == 0 && CombatStatistics.TotalBatNum == 0;
    }

    /// <summary>
    /// A result other than Win has nothing to collect. After a win, the drops count as received
    /// once the save point has reached ItemDropEnd in enum order.
    /// </summary>
    public bool IsDropItemGot()
    {
        return (CombatStatistics.BatResult != CombatStatistics.ResultType.Win) ||
            (mCurPhase >= BatSvPoint.ItemDropEnd);
    }

    #region Save/Load

    /// <summary>
    /// Restores a saved session and returns false when there is no save, the save belongs to
    /// another server or user, the combat type is unsupported, or the entry count does not match
    /// the saved battle total. On success it refills every field, the drop table, the statistics
    /// and both random generators.
    /// </summary>
    public bool LoadBatSvData()
    {
        BatSvData svObj = CSSaver.LoadBatInfoBase();

        if (svObj == null)
            return false;

        // The identity is an MD5 of "serverURL_userId", the same value SaveBatSvData writes, so a
        // save from another account or server is ignored.
        if (svObj.GUID != CardGame.ComputeMD5(string.Format("{0}_{1}", NetDef.ServerURL, PlayerController.Instance.UserId)))
        {
            return false;
        }

        // Auto-battle status is restored here, ahead of the count checks below.
        BattleController.Instance.SetAutoBattleStatus(svObj.AutoBattle, DBManager.Instance().IsSection3Star(Instance.CurSecID));

        switch (svObj.BattleType)
        {
            case BatType.PVE_ADVENTURE:
            case BatType.PVE_ACTVITY:
                // Adventure and activity saves lay out the list as player, help friend, help
                // enemy, then one enemy per battle. For example, 3 + 4 entries must match a saved
                // total of 4.
                if (svObj.BatUserInfoList == null || svObj.BatUserInfoList.Count - 3 != svObj.TotalBatNum)
                {
                    return false;
                }
                TotalBatNum = svObj.BatUserInfoList.Count - 3;
                break;
            case BatType.PVP_GOLD:
            case BatType.PVP_ELIMINATION:
            case BatType.PVP_LEVEL:
                // Arena saves hold two enemy entries per counted battle, one in level mode, so a
                // list of 3 + 6 entries gives (6) / 2 = 3 battles; a count that does not divide
                // back to the saved total rejects the save.
                if (svObj.BatUserInfoList == null || (svObj.BatUserInfoList.Count - 3) / (svObj.BattleType == BatType.PVP_LEVEL ? 1 : 2) != svObj.TotalBatNum)
                {
                    return false;
                }
                TotalBatNum = (svObj.BatUserInfoList.Count - 3) / (svObj.BattleType == BatType.PVP_LEVEL ? 1 : 2);
                break;
            default:
                return false;
        }

        mCurPhase = svObj.CurSavePoint;
        CurBatIndex = svObj.CurBatIndex;
        CurSecID = svObj.BattleSecId;
        CombatType = svObj.BattleType;

        // The three header slots may hold null. That is how SaveBatSvData writes them when no help
        // battle is pending.
        mBatPlayerInfo = svObj.BatUserInfoList[0];
        mHelpBatFriendInfo = svObj.BatUserInfoList[1];
        mHelpBatEnyInfo = svObj.BatUserInfoList[2];
        if(mHelpBatFriendInfo != null && mHelpBatEnyInfo != null)
        {
            mIsHelpBattle = true;
        }
        // Dropping the three header entries leaves only enemies, so enemy index N again means
        // battle N, as the rest of the class expects.
        svObj.BatUserInfoList.RemoveRange(0, 3);
        mBatEnyInfoList = svObj.BatUserInfoList.ToArray();

        // Drops were saved flat with a per-battle count. Counts [2, 0, 1] over three items give
        // battle 0 items 0 and 1, leave battle 1 null, and give battle 2 item 2, with idx walking
        // through the flat list.
        if (svObj.DropItemNumEachBattle != null && svObj.DropItemList != null)
        {
            mDropItemEachBattle = new DropItem[this.TotalBatNum][];
            int idx = 0;
            for (int i = 0; i < svObj.DropItemNumEachBattle.Length; i++)
            {
                if (svObj.DropItemNumEachBattle[i] > 0)
                {
                    mDropItemEachBattle[i] = svObj.DropItemList.GetRange(idx, svObj.DropItemNumEachBattle[i]).ToArray();
                    idx += svObj.DropItemNumEachBattle[i];
                }
            }
        }

        CombatStatistics.SetData(svObj.BatStatistic);

        // Each generator is given back its saved seed and the number of values it had produced
        // (RandList.Count at save time).
        RandomMaker.HandCardRand.Simulate(svObj.CardSeed, svObj.CardRndNum);
        RandomMaker.SkillRand.Simulate(svObj.SkillSeed, svObj.SkillRndNum);

        return true;
    }

    /// <summary>
    /// A non-forced save is skipped when the current point already orders after the requested one.
    /// For example, BattleEnd's non-forced BatEnd save does not pull a session that has reached
    /// ItemDropEnd back to BatEnd. Forced saves always overwrite.
    /// </summary>
    public void SaveBatSvData(BatSvPoint sv, bool forceReplace)
    {
        if (!forceReplace && mCurPhase > sv)
            return;

        mCurPhase = sv;

        BatSvData svObj = new BatSvData();
        svObj.GUID = CardGame.ComputeMD5(string.Format("{0}_{1}", NetDef.ServerURL, PlayerController.Instance.UserId));
        svObj.AutoBattle = BattleController.Instance.AutoHandout;
        svObj.CurSavePoint = sv;
        svObj.CurBatIndex = CurBatIndex;
        svObj.TotalBatNum = TotalBatNum;
        svObj.BattleSecId = CurSecID;
        svObj.BattleType = CombatType;
        // The list is built in the layout LoadBatSvData expects: player, help friend and help
        // enemy (null when unused), followed by every enemy entry.
        svObj.BatUserInfoList = new List<BatUserInfo>();
        svObj.BatUserInfoList.Add(mBatPlayerInfo);
        svObj.BatUserInfoList.Add(mHelpBatFriendInfo);
        svObj.BatUserInfoList.Add(mHelpBatEnyInfo);
        svObj.BatUserInfoList.AddRange(mBatEnyInfoList);
        // Drops are flattened into one list plus a count per battle. A null or empty row keeps
        // count 0 and adds no items.
        if(mDropItemEachBattle != null)
        {
            svObj.DropItemNumEachBattle = new int[mDropItemEachBattle.Length];
            svObj.DropItemList = new List<DropItem>();
            for (int i = 0; i < mDropItemEachBattle.Length; i++)
            {
                DropItem[] items = mDropItemEachBattle[i];
                if (items != null && items.Length > 0)
                {
                    svObj.DropItemNumEachBattle[i] = items.Length;
                    svObj.DropItemList.AddRange(items);
                }
            }
        }
        svObj.BatStatistic = CombatStatistics.GetData();
        // The seed and the count of values drawn so far let LoadBatSvData hand both generators the
        // same position back.
        svObj.CardSeed = RandomMaker.HandCardRand.GetSeed();
        svObj.CardRndNum = RandomMaker.HandCardRand.RandList.Count;
        svObj.SkillSeed = RandomMaker.SkillRand.GetSeed();
        svObj.SkillRndNum = RandomMaker.SkillRand.RandList.Count;

        CSSaver.SaveBatInfoBase(svObj);
    }

    /// <summary>
    /// Removes the stored session and resets the save point, so the next entry starts from
    /// PreBattle.
    /// </summary>
    public void ClearBatSvData()
    {
        CSSaver.ClearBatInfo();
        mCurPhase = BatSvPoint.PreBattle;
    }
    #endregion

    #region GS overrides

    public override void Init()
    {
        mCombatUI = CombatUI.Instance();
        mCombatUI.Init();
        mPlayerController = PlayerController.Instance;
    }

    /// <summary>
    /// Resets the per-entry flags but not mReadyForNextBattle. A true value set before entry by
    /// SetGuideCombatEnemy or a simulator callback is still seen by EnterBattleField, and ExitState
    /// clears it.
    /// </summary>
    public override void EnterState()
    {
        SoundManager.Instance().UnloadSoundGroup(SoundManager.SoundGroup.Menu);
        SoundManager.Instance().LoadSoundGroup(SoundManager.SoundGroup.Battle);
        // Keeps the screen awake during combat. ExitState restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ReadyToSwitchState = false;
        mBattleController = BattleController.Instance;
        mBattleController.Init(this, mCombatUI);
        mIsFmtConfigReady = false;
        mIsDemostrating = false;
        // Camera movement stays off until BattleLoop has finished loading avatars for the first
        // battle.
        AvatarController.StopPrevAnim = true;
        CardGame.Instance().MainCamera.CanMove = false;
        CardGame.RunCoroutine(EnterBattleField()); // The main flow
        
        // Util just for convenience
        GUIDebug.ShowBatUtil = true;
    }

    public override void ExitState()
    {
        // Stops every coroutine run through CardGame, including BattleLoop and any pending avatar
        // or demonstration routine.
        CardGame.StopAllCoroutine();
        SoundManager.Instance().UnloadSoundGroup(SoundManager.SoundGroup.Battle);
        SoundManager.Instance().LoadSoundGroup(SoundManager.SoundGroup.Menu);
        SoundManager.Instance().PlayBGM("MenuBGM", true, true);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        mReadyForNextBattle = false;
        AvatarController.StopPrevAnim = false;
        CardGame.Instance().MainCamera.CanMove = false;
        GUIDebug.ShowBatUtil = false;
    }

    public override void UpdateState()
    {
    }

    #endregion

    #region battle data setting

    /// <summary>
    /// Guide setup: one battle per enemy entry, no section. The ready flag is set up front because
    /// the guide branch of EnterBattleField waits on it.
    /// </summary>
    public void SetGuideCombatEnemy(BatUserInfo ply, BatUserInfo[] eny)
    {
        mBatPlayerInfo = ply;
        mBatEnyInfoList = eny;
        CurSecID = 0;
        TotalBatNum = eny.Length;
        mReadyForNextBattle = true;
    }

    /// <summary>
    /// Section enemies arrive as flat unit rows with 1-based battleId and position. The array grows
    /// to the largest battleId seen. Rows with battleIds 1, 1, 2 and 3 give three entries, and
    /// position 2 fills unit slot 1.
    /// </summary>
    public void SetupCombatEnyList(Section_MonsterGet.nest_data[] enyUnits)
    {
        mBatEnyInfoList = new BatUserInfo[1];
        
        foreach (var u in enyUnits)
        {
            if (u.battleId > mBatEnyInfoList.Length)
            {
                Array.Resize(ref mBatEnyInfoList, u.battleId);
            }
            // A battle's entry is created on its first unit row. A battleId that never appears
            // leaves its entry null.
            if (null == mBatEnyInfoList[u.battleId - 1])
            {
                mBatEnyInfoList[u.battleId - 1] = new BatUserInfo();
            }
            var units = mBatEnyInfoList[u.battleId - 1].BatUnits;
            units[u.position - 1] = new BatUserInfo.UnitInfo(u.base_card_id, u.level, u.hp, u.hpCorrect, u.power, u.powerCorrect, u.isBoss != 0 ? UnitType.Boss : UnitType.Normal);
        }
    }

    /// <summary>
    /// Same layout as the section overload, but built from the activity response rows.
    /// </summary>
    public void SetupCombatEnyList(Activity_MonsterGet.nest_data[] enyUnits)
    {
        mBatEnyInfoList = new BatUserInfo[1];

        foreach (var u in enyUnits)
        {
            if (u.battleId > mBatEnyInfoList.Length)
            {
                Array.Resize(ref mBatEnyInfoList, u.battleId);
            }
            if (null == mBatEnyInfoList[u.battleId - 1])
            {
                mBatEnyInfoList[u.battleId - 1] = new BatUserInfo();
            }
            var units = mBatEnyInfoList[u.battleId - 1].BatUnits;
            units[u.position - 1] = new BatUserInfo.UnitInfo(u.base_card_id, u.level, u.hp, u.hpCorrect, u.power, u.powerCorrect, u.isBoss != 0 ? UnitType.Boss : UnitType.Normal);
        }
    }

    /// <summary>
    /// One entry per arena opponent, in server order. For gold and elimination arena, OnReqPvpEnemy
    /// later halves the count to get the battle total.
    /// </summary>
    public void SetupCombatEnyList(Pvp_GameEnter.nest_data[] usrFmt)
    {
        mBatEnyInfoList = new BatUserInfo[usrFmt.Length];
        for (int i = 0; i < usrFmt.Length; ++i)
        {
            mBatEnyInfoList[i] = new BatUserInfo(usrFmt[i].userName, usrFmt[i].userLevel, usrFmt[i].userId, usrFmt[i].userIcon, (float)usrFmt[i].winRatio);
            mBatEnyInfoList[i].LoadConfig(usrFmt[i].formation, usrFmt[i].treasures);
        }
    }
    #endregion

    #region battle control

    /// <summary>
    /// Resume dispatcher for the session. For a fresh adventure, PreBattle only shows the formation
    /// UI. StartBattle then requests the section start, and OnReqStartSecBattle saves BatStart and
    /// runs this coroutine again, which now takes the BatStart branch, loads the scene and starts
    /// BattleLoop.
    /// </summary>
    private IEnumerator EnterBattleField()
    {  // main battle flow
        SoundManager.Instance().PlayBGM("BattleBGM", true, true);
        CombatVerify.LogManager.Instance.LogPhase(CombatVerify.PhaseName.SectionStart);
        switch (mCurPhase)
        {
            case BatSvPoint.PreBattle:
                switch (CombatType)
                {
                    case BatType.PVE_ADVENTURE:
                    case BatType.PVE_ACTVITY:
                        mCombatUI.ChangeRoleStance(mBatEnyInfoList[CurBatIndex], true);
                        break;
                    case BatType.PVP_GOLD:
                    case BatType.PVP_ELIMINATION:
                    case BatType.PVP_LEVEL:
                        // Arena builds the player's side from the default formation and equipped
                        // treasure, loads the scene, then lets BattleLoop open the opponent
                        // choice, because the save point is still PreBattle.
                        LoadingPanel.Instance().NewPhase();
                        mBatPlayerInfo = new BatUserInfo(mPlayerController.UserName, mPlayerController.UserLevel, mPlayerController.UserId, mPlayerController.UserIconId, mPlayerController.PvpWinRate);
                        mBatPlayerInfo.LoadConfig(mPlayerController.GetUnitsByFmtIndex(mPlayerController.DefaultFmtIndex), mPlayerController.EquipedTreasure);
                        yield return CardGame.RunCoroutine(LoadScene(true));
                        mReadyForNextBattle = true;
                        CardGame.RunCoroutine(BattleLoop());
                        break;
                    case BatType.SIMULATOR:
                    case BatType.GUIDE:
                        // Simulator and guide wait for their setup callbacks to raise the ready
                        // flag. The loading phase is left open so that BattleLoop can close it
                        // after the avatars load.
                        while (!mReadyForNextBattle) { yield return null; }
                        yield return CardGame.RunCoroutine(LoadScene(false));
                        CardGame.RunCoroutine(BattleLoop());
                        break;
                    default:
                        break;
                }
                break;
            case BatSvPoint.FmtEdit:
            case BatSvPoint.BatStart:
                // A session resumed at formation editing ends the loading phase right away. A
                // session resumed at battle start leaves it open for BattleLoop, which replays
                // that battle.
                yield return CardGame.RunCoroutine(LoadScene(mCurPhase == BatSvPoint.FmtEdit));
                mReadyForNextBattle = true;
                CardGame.RunCoroutine(BattleLoop());
                break;
            case BatSvPoint.BatEnd:
                // A session saved after a battle reloads the scene and reruns the after-battle
                // step with the saved result before the loop continues. At ItemDropEnd only the
                // after-battle step runs, and BattleLoop is not started.
                yield return CardGame.RunCoroutine(LoadScene(true));
                BattleEnd(CombatStatistics.BatResult == CombatStatistics.ResultType.Win);
                CardGame.RunCoroutine(BattleLoop());
                break;
            case BatSvPoint.ItemDropEnd:
                yield return CardGame.RunCoroutine(LoadScene(true));
                BattleEnd(CombatStatistics.BatResult == CombatStatistics.ResultType.Win);
                break;
        }
    }

    /// <summary>
    /// Sums download sizes of avatars missing from the player side and every enemy battle,
    /// deduplicated by id through the HashSet, plus the section's scene. With nothing to download
    /// it starts at once and returns true. Otherwise it asks for confirmation, returns false, and
    /// starts later from DownloadAndStartBattle.
    /// </summary>
    public bool CheckAssetAndStartBattle(bool autoBat, Action<bool> readyStartBattle)
    {
        // collect assets info and check downloading
        HashSet<int> unitIds = new HashSet<int>();
        int unitBytes = 0;
        foreach (var u in mBatPlayerInfo.BatUnits)
        {
            if (null == u)
                continue;
            if (ResourceManager.Instance.IsAssetNeedDownload(AssetType.avatar, u.BaseId))
            {
                unitIds.Add(u.BaseId);
                unitBytes += ResourceManager.Instance.GetAssetInfo(AssetType.avatar, u.BaseId).BundleSize;
            }
        }

        foreach (var enyUsr in mBatEnyInfoList)
        {
            foreach(var u in enyUsr.BatUnits)
            {
                if (null == u)
                    continue;
                if (ResourceManager.Instance.IsAssetNeedDownload(AssetType.avatar, u.BaseId) && unitIds.Add(u.BaseId))
                {
                    unitBytes += ResourceManager.Instance.GetAssetInfo(AssetType.avatar, u.BaseId).BundleSize;
                }
            }
        }

        DB_SectionInfo sectionData = null;
        if (DBManager.Instance().FindSectionData(CurSecID, out sectionData) 
            && ResourceManager.Instance.IsAssetNeedDownload(AssetType.scene, sectionData.environment))
        {
            unitBytes += ResourceManager.Instance.GetAssetInfo(AssetType.scene, sectionData.environment).BundleSize;
        }

        // Only missing avatars trigger the prompt. The count shown is the avatar count plus one
        // when section data was found.
        if (unitIds.Count > 0)
        {
            MessageBox.ShowMessage(Localization.instance.Get("Warn")
                , string.Format(Localization.instance.Get("_DownloadConfirm"), unitIds.Count + (sectionData != null ? 1 : 0)
                    , NetworkManager.FormatBytes(unitBytes), NetworkManager.Instance().NetTypeNameString)
                , delegate(GameObject btn) { CardGame.RunCoroutine(DownloadAndStartBattle(unitIds, sectionData != null ? sectionData.environment : -1, autoBat, readyStartBattle)); });

            return false;
        }
        else
        {
            readyStartBattle(autoBat);
            return true;
        }
    }

    /// <summary>
    /// After the download, any avatar or the scene still missing ends the coroutine without calling
    /// readyStartBattle, so the battle does not start. sceneId is -1 when no section data was
    /// found.
    /// </summary>
    private IEnumerator DownloadAndStartBattle(HashSet<int> unitIds, int sceneId, bool autoBat, Action<bool> readyStartBattle)
    {
        yield return CardGame.RunCoroutine(ResourceManager.Instance.LoadAssets(unitIds, sceneId, false));

        foreach (int id in unitIds)
        {
            if (ResourceManager.Instance.IsAssetNeedDownload(AssetType.avatar, id))
            {
                yield break;
            }
        }
        if (ResourceManager.Instance.IsAssetNeedDownload(AssetType.scene, sceneId))
        {
            yield break;
        }

        readyStartBattle(autoBat);
    }

    /// <summary>
    /// Moves the chosen opponent to CurBatIndex and reverses the rest. With CurBatIndex 0, list
    /// [A,B,C,D,E,F] and idx 2, the swap gives [C,B,A,D,E,F] and the reverse of indices 1 to 5
    /// gives [C,F,E,D,A,B]. Level mode and indices outside 0 to 2 leave the list unchanged.
    /// </summary>
    public void ChoosePvpOppIndex(int idx)
    {
        if (idx < MAX_PVP_OPP_COUNT && idx >= 0 && CombatType != BatType.PVP_LEVEL)
        {
            var tmp = mBatEnyInfoList[CurBatIndex + idx];
            mBatEnyInfoList[CurBatIndex + idx] = mBatEnyInfoList[CurBatIndex];
            mBatEnyInfoList[CurBatIndex] = tmp;

            Array.Reverse(mBatEnyInfoList, CurBatIndex + 1, mBatEnyInfoList.Length - CurBatIndex - 1);
        }
    }

    /// <summary>
    /// fmt holds, per slot, a 1-based index into the source unit list, with zero or less meaning an
    /// empty slot. fmt [2,0,1] puts source unit 1 in slot 0, leaves slot 1 empty and puts source
    /// unit 0 in slot 2. A help battle reorders only the friend's units, and otherwise the player's
    /// info is rebuilt and the formation stored.
    /// </summary>
    public void ChangeBatFmt(int fmtIdx, int[] fmt)
    {
        if (mIsHelpBattle)
        {
            var unitInfos = new BatUserInfo.UnitInfo[MAX_UNIT_NUM];
            for (int i = 0; i < fmt.Length; ++i)
            {
                if (fmt[i] > 0)
                {
                    unitInfos[i] = mHelpBatFriendInfo.BatUnits[fmt[i] - 1];
                }
                else
                {
                    unitInfos[i] = null;
                }
            }
            mHelpBatFriendInfo.BatUnits = unitInfos;
        }
        else
        {
            mBatPlayerInfo = new BatUserInfo(mPlayerController.UserName, mPlayerController.UserLevel, mPlayerController.UserId, mPlayerController.UserIconId, mPlayerController.PvpWinRate);
            var uModels = mPlayerController.GetUnitsByFmtIndex(fmtIdx);
            UnitModel[] bUnits = new UnitModel[MAX_UNIT_NUM] { null, null, null, null, null, null };
            for (int i = 0; i < fmt.Length; ++i)
            {
                if (fmt[i] > 0)
                {
                    bUnits[i] = uModels[fmt[i] - 1];
                }
            }

            mBatPlayerInfo.LoadConfig(bUnits, mPlayerController.EquipedTreasure);

            // save new fmt
            int[] fmtTuple = Array.ConvertAll<UnitModel, int>(bUnits, u => u == null ? 0 : u.UnitId);
            mPlayerController.SetFmtStrByUnitIds(fmtIdx, fmtTuple);
        }
    }

    /// <summary>
    /// Called when a formation is confirmed. The ready flag releases BattleLoop if it is waiting on
    /// formation editing. Adventure and activity open a loading phase only at battle index 0 and
    /// request the section start only from PreBattle before the first validated battle. Arena also
    /// raises the ready flag.
    /// </summary>
    public void StartBattle(bool autoBat)
    {
        mIsFmtConfigReady = true;

        switch (CombatType)
        {
            case BatType.PVE_ADVENTURE:
            case BatType.PVE_ACTVITY:
                if (CurBatIndex == 0)
                {
                    LoadingPanel.Instance().NewPhase();
                }
                if (IsFirstBat() && mCurPhase == BatSvPoint.PreBattle)
                {
                    ReqStartSecBattle();
                }
                break;
            case BatType.PVP_GOLD:
            case BatType.PVP_ELIMINATION:
            case BatType.PVP_LEVEL:
                LoadingPanel.Instance().NewPhase();
                mReadyForNextBattle = true;
                break;
        }

        BattleController.Instance.SetAutoBattleStatus(autoBat, DBManager.Instance().IsSection3Star(Instance.CurSecID));
    }

    /// <summary>
    /// Runs one battle per pass until CurBatIndex reaches TotalBatNum. Only
    /// OnReqBatResultValidation advances the index here, so a loss that does not advance it makes
    /// the next release replay the same battle, which is how revive and guide retries repeat a
    /// fight.
    /// </summary>
    private IEnumerator BattleLoop()
    {
        while (CurBatIndex < TotalBatNum)
        {
            while (!mReadyForNextBattle)
            {
                yield return null;
            }
            mReadyForNextBattle = false;

            switch (CombatType)
            {
                case BatType.PVE_ADVENTURE:
                case BatType.PVE_ACTVITY:
                    // Formation editing between adventure battles appears only when the point is
                    // FmtEdit or BatEnd. A session resumed at BatStart skips straight to unit
                    // setup.
                    if (!IsFirstBat())
                    {
                        if (mCurPhase == BatSvPoint.FmtEdit || mCurPhase == BatSvPoint.BatEnd)
                        {
                            // Forcing FmtEdit means a session killed during editing resumes on the
                            // formation screen rather than inside a battle.
                            SaveBatSvData(BatSvPoint.FmtEdit, true);
                            mIsFmtConfigReady = false;
                            if (mIsHelpBattle)
                            {
                                mCombatUI.ChangeRoleStance(mHelpBatFriendInfo, mHelpBatEnyInfo);
                            }
                            else
                            {
                                mCombatUI.ChangeRoleStance(mBatEnyInfoList[CurBatIndex], false);
                            }
                            while (!mIsFmtConfigReady)
                            {
                                yield return null;
                            }
                        }
                    }
                    // A pending help battle fights with the friend's units against the help enemy
                    // and does not use the enemy entry at CurBatIndex.
                    if (mIsHelpBattle)
                    {
                        mBattleController.InitBattleUnits(mHelpBatFriendInfo, mHelpBatEnyInfo);
                    }
                    else
                    {
                        mBattleController.InitBattleUnits(true, mBatPlayerInfo, false);
                        mBattleController.InitBattleUnits(false, mBatEnyInfoList[CurBatIndex], false);      
                    }
                    
                    // The forced BatStart save means a resume reloads the scene and replays this
                    // battle from the start.
                    SaveBatSvData(BatSvPoint.BatStart, true);
                    break;
                case BatType.PVP_GOLD:
                case BatType.PVP_ELIMINATION:
                case BatType.PVP_LEVEL:
                    // Arena shows the opponent choice before each battle. Level mode passes the
                    // same opponent three times, and the other modes pass the next three entries,
                    // which ChoosePvpOppIndex reorders.
                    if (mCurPhase == BatSvPoint.PreBattle || mCurPhase == BatSvPoint.FmtEdit || mCurPhase == BatSvPoint.BatEnd)
                    {
                        SaveBatSvData(BatSvPoint.FmtEdit, true);

                        mIsFmtConfigReady = false;
                        if (CombatType == BatType.PVP_LEVEL)
                        {
                            mCombatUI.ChangeArenaStance(mBatPlayerInfo, mBatEnyInfoList[CurBatIndex], mBatEnyInfoList[CurBatIndex], mBatEnyInfoList[CurBatIndex]);
                        }
                        else
                        {
                            mCombatUI.ChangeArenaStance(mBatPlayerInfo, mBatEnyInfoList[CurBatIndex], mBatEnyInfoList[CurBatIndex + 1], mBatEnyInfoList[CurBatIndex + 2]);
                        }
                        while (!mIsFmtConfigReady)
                        {
                            yield return null;
                        }
                    }
                    mBattleController.InitBattleUnits(true, mBatPlayerInfo, false);
                    mBattleController.InitBattleUnits(false, mBatEnyInfoList[CurBatIndex], false);   

                    SaveBatSvData(BatSvPoint.BatStart, true);
                    break;
                // Simulator units were already set by OnReqSimulatorEnemy through
                // InitBattleUnitsSimulator.
                case BatType.SIMULATOR:
                    break;
                case BatType.GUIDE:
                    mBattleController.InitBattleUnits(true, mBatPlayerInfo, false);
                    mBattleController.InitBattleUnits(false, mBatEnyInfoList[CurBatIndex], false);   
                    break;
            }

            // LoadScene points the slots at the normal force roots. A boss battle re-points them
            // to the boss roots before avatars load, so avatars are parented under the boss slots.
            if (mBattleController.IsBossBattle)
            {
                var pf = mScene.Find(PLAYER_FORCE_BOSS_NAME);
                var ef = mScene.Find(ENEMY_FORCE_BOSS_NAME);
                for (var i = 0; i < MAX_UNIT_NUM; ++i)
                {
                    var slotName = string.Format(SLOT_NAME, i + 1);
                    mPlayerSlots[i] = pf.Find(slotName);
                    mEnemySlots[i] = ef.Find(slotName);;
                }
            }

            // Switch camera view according to battle type
            CardGame.Instance().MainCamera.SwitchViewTransform(mBattleController.IsBossBattle, mScene.FindChild("CameraNodeBoss"));

            // show battle title for guide
            if (CombatType == BatType.GUIDE && CurBatIndex == 1)
            {
                SubtitleControl.Instance().Show(Localization.instance.Get("m_GuideBattleMessage2"));
                yield return new WaitForSeconds(2.5f);
            }
            
            // Avatars load before the loading phase closes and the camera is released, so the
            // player does not see avatars being swapped.
            yield return CardGame.RunCoroutine(LoadAvatars());
            yield return LoadingPanel.Instance().EndPhase();
            CardGame.Instance().MainCamera.CanMove = true;
            // show battle description for guide
            if (CombatType == BatType.GUIDE && CurBatIndex == 0)
            {
                SubtitleControl.Instance().Show(Localization.instance.Get("m_GuideBattleMessage1"));
            }
            
            // InBattle is raised only for the span of DoBattle.
            BattleController.Instance.InBattle = true;
            yield return CardGame.RunCoroutine(mBattleController.DoBattle());
            BattleController.Instance.InBattle = false;
        }
    }

    /// <summary>
    /// A successful revive releases the loop, which replays the same battle index because it was
    /// not advanced. A failed revive clears the save and returns to the menu.
    /// </summary>
    public void BattleRevive(bool succeed)
    {
        if (succeed)
        {
            mReadyForNextBattle = true;
            SoundManager.Instance().PlayBGM("BattleBGM", true, true);
        }
        else
        {
            BackToMenuPane(BackToUIPanel.None);
        }
    }

    /// <summary>
    /// Replaces the battle scene. Adventure uses the section's environment and activity uses its
    /// chapter's scene, and both keep 0 if the lookup fails. Guide uses 0. Other types pick from
    /// the built-in list with Random.Range's exclusive upper bound, so a list of 5 yields indices 1
    /// to 3.
    /// </summary>
    private IEnumerator LoadScene(bool endLoadingPhase)
    {
        if (mScene != null)
        {
            GameObject.Destroy(mScene.gameObject);
            mScene = null;
        }

        int sceneId = 0;
        switch (CombatType)
        {
            case BatType.PVE_ADVENTURE:
                DB_SectionInfo secDta;
                if (DBManager.Instance().FindSectionData(CurSecID, out secDta))
                {
                    sceneId = secDta.environment;
                }
                break;
            case BatType.PVE_ACTVITY:
                DBManager.ActivitySectionData secData;
                DBManager.ActivityChapterData acData;
                if (DBManager.Instance().FindActivitySectionData(CurSecID, out secData)
                    && DBManager.Instance().FindActivityChapterData(secData.chaperId, out acData))
                {
                    sceneId = acData.sceneId;
                }
                break;
            case BatType.GUIDE:
                sceneId = 0;
                break;
            default:
                if (ResourceManager.SceneIDBuildIn.Length > 0)
                {
                    sceneId = ResourceManager.SceneIDBuildIn[UnityEngine.Random.Range(1, ResourceManager.SceneIDBuildIn.Length - 1)];
                }
                else
                {
                    sceneId = 1;
                }
                break;
        }

        // download
        yield return CardGame.RunCoroutine(ResourceManager.Instance.LoadAssets(null, sceneId, false));

        // load scene after unload current scene's gameobjects (stage objects, avatars)
        yield return Application.LoadLevelAdditiveAsync(ResourceManager.Instance.GetAssetName(AssetType.scene, sceneId));
        yield return LoadingPanel.Instance().ProcessPhase();

        GameObject sceneObj = GameObject.Find("Prefab_Scene");
        mScene = sceneObj != null ? sceneObj.transform : null;
        if (mScene != null)
        {
            mScene.localPosition = Vector3.zero;
            mScene.localScale = Vector3.one;
            mScene.localRotation = Quaternion.identity;

            // Any baked-light object under the scene root is destroyed once the scene loads.
            Transform light = mScene.transform.Find("BakeLights");
            if (light != null)
                GameObject.Destroy(light.gameObject);
            
            var pf = mScene.Find(PLAYER_FORCE_NAME);
            var ef = mScene.Find(ENEMY_FORCE_NAME);
            for (var i = 0; i < MAX_UNIT_NUM; ++i)
            {
                var slotName = string.Format(SLOT_NAME, i + 1);
                mPlayerSlots[i] = pf.Find(slotName);
                mEnemySlots[i] = ef.Find(slotName);
                
                // Slot colliders are removed once the slots are found.
                GameObject.Destroy(mPlayerSlots[i].collider);
                GameObject.Destroy(mEnemySlots[i].collider);
            }
        }
        else
        {
            Debug.LogError("Load Scene Fail");
        }

        // Passing true closes the loading phase here. Passing false leaves it open so that
        // BattleLoop closes it after avatars load.
        if (endLoadingPhase) 
        {
            yield return LoadingPanel.Instance().EndPhase();
        } 
        else 
        {
            yield return LoadingPanel.Instance().ProcessPhase();
        }
    }

    /// <summary>
    /// Moves each slot's first child 9999 units up instead of deactivating it. The avatars stay
    /// loaded and can be reused by LoadAvatars in the next battle.
    /// </summary>
    private void HideAvatarsByTranslation(bool playerVisible, bool enemyVisible)
    {
        for (var i = 0; i < MAX_UNIT_NUM; ++i)
        {
            if (mPlayerSlots[i] != null && mPlayerSlots[i].childCount > 0)
            {
                mPlayerSlots[i].transform.GetChild(0).localPosition = new Vector3(0, playerVisible ? 0 : 9999, 0);
            }
            if (mEnemySlots[i] != null && mEnemySlots[i].childCount > 0)
            {
                mEnemySlots[i].transform.GetChild(0).localPosition = new Vector3(0, enemyVisible ? 0 : 9999, 0);
            }
        }
    }

    /// <summary>
    /// Works in four steps: it downloads missing avatar bundles, detaches every current avatar into
    /// a reuse pool, hands pooled avatars to units with the same base id, then destroys the rest
    /// and creates new ones. With old avatars 101, 101 and 205 and new units 101 and 330, one 101
    /// is reused, the other is destroyed but its asset kept, 205 is destroyed and unloaded, and 330
    /// is created.
    /// </summary>
    private IEnumerator LoadAvatars()
    {
        if (mScene != null)
        {
            var idSet = new HashSet<int>();
            for (int i = 0; i < MAX_UNIT_NUM; ++i )
            {
                var u = mBattleController.GetPlayerUnits(i);
                if (u != null && ResourceManager.Instance.IsAssetNeedDownload(AssetType.avatar, u.BaseCardId))
                {
                    idSet.Add(u.BaseCardId);
                }
                u = mBattleController.GetEnemyUnits(i);
                if (u != null && ResourceManager.Instance.IsAssetNeedDownload(AssetType.avatar, u.BaseCardId))
                {
                    idSet.Add(u.BaseCardId);
                }
            }

            // download
            if (idSet.Count > 0)
            {
                yield return CardGame.RunCoroutine(ResourceManager.Instance.LoadAssets(idSet, -1, true));
            }

            
            var avatarList = new List<AvatarController>();
            var unitList = new List<UnitModel>();
            for (int i = 0; i < MAX_UNIT_NUM; ++i)
            {
                if (mPlayerAvatar[i] != null)
                { 
                    avatarList.Add(mPlayerAvatar[i]);
                }
                if (mEnemyAvatar[i] != null)
                {
                    avatarList.Add(mEnemyAvatar[i]);
                }
                // Both avatar arrays are emptied here, so only reused or newly created avatars are
                // registered for this battle.
                mPlayerAvatar[i] = mEnemyAvatar[i] = null;
                mPlayerSlots[i].DetachChildren();
                mEnemySlots[i].DetachChildren();

                // Note: add avatar to srouce list
                var u = mBattleController.GetPlayerUnits(i);
                if (u != null)
                {
                    unitList.Add(u);
                }
                u = mBattleController.GetEnemyUnits(i);
                if (u != null)
                {
                    unitList.Add(u);
                }
            }

            // create unit avatar (if necessary)
            idSet.Clear();
            for (int i = 0; i < unitList.Count; ++i)
            {
                var u = unitList[i];
                idSet.Add(u.BaseCardId);
                // Null pool entries are skipped. Claimed avatars are nulled out, and matched units
                // are nulled in unitList so that LoadAvatarRoutine does not create them again.
                int idx = avatarList.FindIndex(ac => ac != null ? ac.UnitBaseId == u.BaseCardId : false);
                if (idx >= 0)
                {
                    AvatarController ac = avatarList[idx];
                    avatarList[idx] = null;
                    unitList[i] = null;
                    int posIdx = PlayerModel.Pos2Idx(u.Position);
                    if (u.IsPlayer)
                    {
                        mPlayerAvatar[posIdx] = ac;
                        ac.transform.parent = mPlayerSlots[posIdx];
                    }
                    else
                    {
                        mEnemyAvatar[posIdx] = ac;
                        ac.transform.parent = mEnemySlots[posIdx];
                    }
                    ac.Init(u);
                }
            }

            foreach (AvatarController ac in avatarList)
            {
                if (ac != null)
                {
                    ac.DestroyAvatar();
                    int baseId = ac.UnitBaseId;
                    // An asset is unloaded only when no unit in this battle uses the same base id.
                    if (idSet.Contains(baseId) == false)
                    {
                        yield return CardGame.RunCoroutine(ResourceManager.Instance.UnloadAvatarAsset(baseId, true));
                    }
                }
            }

            yield return CardGame.RunCoroutine(LoadAvatarRoutine(unitList));
        }
    }

    /// <summary>
    /// Creates avatars one at a time, waiting for each creation to finish, and skips units that
    /// already got a reused avatar. A null avatar in the callback leaves that slot empty. Skill
    /// effects are preloaded as each avatar arrives.
    /// </summary>
    IEnumerator LoadAvatarRoutine(List<UnitModel> unitList)
    {
        foreach (var u in unitList)
        {
            if (u != null)
            {
                yield return CardGame.RunCoroutine(ResourceManager.Instance.CreateAvatar(u.BaseCardId, u.UType, UnloadPolicy.NoUnload, 
                    (baseId, ac) =>
                    {
                        if (ac != null)
                        {
                            List<DB_UnitSkillInfo> sl;
                            if (DBManager.Instance().FindUnitSkillData(u.BaseCardId, out sl))
                            {
                                foreach (DB_UnitSkillInfo s in sl)
                                {
                                    EffectManager.Instance().PreloadEffectResource(s.skill_id);
                                }
                            }
                            int posIdx = PlayerModel.Pos2Idx(u.Position);
                            if (u.IsPlayer)
                            {
                                ac.transform.parent = mPlayerSlots[posIdx];
                                mPlayerAvatar[posIdx] = ac;
                            }
                            else
                            {
                                ac.transform.parent = mEnemySlots[posIdx];
                                mEnemyAvatar[posIdx] = ac;
                            }
                            ac.Init(u);
                        }
                    }));
            }
        }
    }

    /// <summary>
    /// Plays back the current phase log. It returns at once with no log or on handout phases.
    /// Otherwise it merges repeated skills and then, for each skill log with targets, shows hints,
    /// plays the caster's move and attack, plays effects with waits for deaths, summons and
    /// transforms, and waits for the caster to return. Non-handout phases then end the log phase in
    /// both log managers.
    /// </summary>
    public IEnumerator DemostateCombat()
    {
        mIsDemostrating = true;
        PhaseLog curPhaseLog = CombatLogManager.Instance().CurrentPhaseLog; // important!!! cannot mergered
        if (curPhaseLog == null || curPhaseLog.PhaseType == LogPhaseName.PlayerHandout || curPhaseLog.PhaseType == LogPhaseName.EnemyHandout)
        {
            yield break;
        }
        curPhaseLog.MergeRepeatSkill();
        foreach (SkillLog log in curPhaseLog.LogList)
        {
            if (log.TargetInfos.Length <= 0)
            {
                continue;
            }
            DB_Skill sdata;
            DBManager.Instance().FindSkillData(log.SkillId, out sdata);
            AvatarController caster = GetAvatarCtrl(log.CasterIsPlayer, log.CasterPos);
            switch (curPhaseLog.PhaseType)
            {
                case LogPhaseName.PlayerMorale:
                case LogPhaseName.EnemyMorale:
                    if (caster != null)
                    {
                        caster.ToggleActiveSkillHint(false);
                        mCombatUI.ShowSkillHint(curPhaseLog.PhaseType == LogPhaseName.PlayerMorale, caster.UnitBaseId, caster.MoraleSkillName);
                        yield return new WaitForSeconds(0.7f);
                    }
                    break;
                case LogPhaseName.PreBattle:
                case LogPhaseName.PlayerTreasure:
                case LogPhaseName.EnemyTreasure:
                    DB_BaseTreasure tre;
                    // Treasure hints need skill type 4 and a treasure whose type is neither 0 nor
                    // 1. The sign of CasterCardID picks the side: -37 looks up treasure 37 and
                    // shows the hint for the enemy.
                    if (sdata.type == 4 && DBManager.Instance().FindBaseTreasureData(Mathf.Abs(log.CasterCardID), out tre)
                        && tre.type != 0 && tre.type != 1)
                    {
                        mCombatUI.ShowSkillHint(log.CasterCardID > 0, tre.id, sdata.name);
                        yield return new WaitForSeconds(1.25f);
                    }
                    break;
            }

            // move
            float delay = 0;
            bool moveAvatar = EffectManager.Instance().IsSkillNeedMoveAvatar(log.SkillId);
            if (caster != null && !caster.IsDead() && sdata != null)
            {
                Vector3 targetPos = Vector3.zero;
                // A moving caster heads for the first target on the opposite side, stopping 3
                // units in front of that slot along its forward axis. With no such target it stays
                // at zero.
                if (caster.MoveAnim != AvatarMoveAnim.None && moveAvatar && log.TargetInfos != null)
                {
                    foreach (SkillTargetInfo ts in log.TargetInfos)
                    {
                        if (ts.TargetIsPlayer != log.CasterIsPlayer)
                        {
                            Transform tran = GetSlotTransform(ts.TargetIsPlayer, ts.TargetPos);
                            targetPos = tran.position + tran.forward * 3;
                            break;
                        }
                    }
                }
                // Skill types 0, 1 and 2 map to ATTACK, SP_ATTACK and PAS_ATTACK. The extra wait
                // is the clip's trigger time divided by battle speed, so a 0.6 s trigger at speed
                // 2 waits 0.3 s after the animation coroutine. A missing clip leaves the wait at
                // 0.
                if (sdata.type == 0)
                {
                    if (caster.IsAnimClipExist(AvatarAnim.ATTACK))
                    {
                        delay = caster.DefAtkTriggerTime / BattleController.Instance.BatSpeed;
                    }
                    yield return caster.StartCoroutine(caster.MoveAndPlayAnim(targetPos, AvatarAnim.ATTACK, moveAvatar));
                }
                else if (sdata.type == 1)
                {
                    if (caster.IsAnimClipExist(AvatarAnim.SP_ATTACK))
                    {
                        delay = caster.ActAtkTriggerTime / BattleController.Instance.BatSpeed;
                    }
                    yield return caster.StartCoroutine(caster.MoveAndPlayAnim(targetPos, AvatarAnim.SP_ATTACK, moveAvatar));
                }
                else if (sdata.type == 2)
                {
                    if (caster.IsAnimClipExist(AvatarAnim.PAS_ATTACK))
                    {
                        delay = caster.PasAtkTriggerTime / BattleController.Instance.BatSpeed;
                    }
                    yield return caster.StartCoroutine(caster.MoveAndPlayAnim(targetPos, AvatarAnim.PAS_ATTACK, moveAvatar));
                }
                yield return new WaitForSeconds(delay);
            }

            // Skill type 0 is passed when the skill data was not found.
            EffectCtrl[] effectList = EffectManager.Instance().CreateXftList(log, this, sdata != null ? sdata.type : 0);
            if (effectList != null)
            {
                float effectTime = AvatarController.PlaySkillEffect(caster, sdata != null ? sdata.type == 4 : false, effectList);
                // Pre-battle effects always wait for the effect time plus 0.75 s. Later phases
                // wait that long once for each target with a death, summon or transform, so two
                // dying targets with a 1 s effect wait 3.5 s.
                if (curPhaseLog.PhaseType == LogPhaseName.PreBattle)
                {
                    yield return new WaitForSeconds(effectTime + 0.75f);
                }
                else
                {
                    foreach (SkillTargetInfo tinfo in log.TargetInfos)
                    {
                        foreach (AffectedAttribute affect in tinfo.AffectedAttributes)
                        {
                            if (affect.ResultType == SKILL_RESULT_TYPE.DIE
                                || affect.ResultType == SKILL_RESULT_TYPE.SUMMON
                                || affect.ResultType == SKILL_RESULT_TYPE.TRANSFORM)
                            {
                                yield return new WaitForSeconds(effectTime + 0.75f);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without an effect list the target results are applied directly through
                // DemoBattleLogs.
                AvatarController.DemoBattleLogs(caster, sdata != null ? sdata.type == 4 : false, log.TargetInfos);
            }
            //move back
            if (caster != null && caster.MoveAnim != AvatarMoveAnim.None && moveAvatar)
            {
                while (caster.IsMoving)
                {
                    yield return null;
                }
            }
        }
        
        switch (curPhaseLog.PhaseType)
        {
            case LogPhaseName.PreBattle:
            case LogPhaseName.PlayerTurnStart:
            case LogPhaseName.PlayerMorale:
            case LogPhaseName.PlayerTreasure:
            case LogPhaseName.PlayerDefault:
            case LogPhaseName.EnemyTurnStart:
            case LogPhaseName.EnemyMorale:
            case LogPhaseName.EnemyTreasure:
            case LogPhaseName.EnemyDefault:
                NewLog.NewLogManager.Instance.EndLogPhase();
                CombatLogManager.Instance().EndLogPhase();
                break;
            case LogPhaseName.PlayerHandout:
            case LogPhaseName.EnemyHandout:
                break;
        }

        mIsDemostrating = false;
    }

    /// <summary>
    /// Merges target entries that share side, row and column. The first entry for a target is
    /// copied into a new entry and kept only if it has affected attributes, and later ones are
    /// merged into the kept entry through CopyUseful. targetList stays parallel to logList, one
    /// avatar per kept entry, and may hold null for empty slots.
    /// </summary>
    void HandleLog(SkillLog log, out List<AvatarController> targetList, out List<SkillTargetInfo> logList)
    {
        targetList = new List<AvatarController>();
        logList = new List<SkillTargetInfo>();
        foreach (SkillTargetInfo targetInfo in log.TargetInfos)
        {
            AvatarController ctrl = GetAvatarCtrl(targetInfo.TargetIsPlayer, targetInfo.TargetPos);
            //add same target
            SkillTargetInfo tmp = logList.Find(logInfo => targetInfo.TargetIsPlayer == logInfo.TargetIsPlayer && targetInfo.TargetPos.row == logInfo.TargetPos.row && targetInfo.TargetPos.column == logInfo.TargetPos.column);

            if (tmp == null)
            {
                SkillTargetInfo skillTargetInfo = null;
                SkillTargetInfo.CopyUseful(targetInfo, ref skillTargetInfo);
                if (skillTargetInfo.AffectedAttributes.Count > 0)
                {
                    logList.Add(skillTargetInfo);
                    targetList.Add(ctrl);
                }
            }
            else
            {
                SkillTargetInfo.CopyUseful(targetInfo, ref tmp);
            }
        }
    }
    #endregion

    #region Effect call back

    /// <summary>
    /// Summon a unit which has no unit avatar yet
    /// </summary>
    /// <param name="isPlayer"></param>
    /// <param name="uModelIdx">Unit slot index</param>
    public void SummonAvatar(bool isPlayer, int uModelIdx)
    {
        UnitModel u = isPlayer ? mBattleController.GetPlayerUnits(uModelIdx) : mBattleController.GetEnemyUnits(uModelIdx);
        if (u == null)
        {
            Debug.Log("Summon fail, no unit model found");
            return;
        }

        // The avatar is created asynchronously. When it arrives, the unit model is written back
        // into the controller's grid at its row and column, and the avatar is parented under the
        // slot with the same index.
        CardGame.RunCoroutine(ResourceManager.Instance.CreateAvatar(u.BaseCardId, u.UType, UnloadPolicy.NoUnload,
            (baseId, ac) =>
            {
                if (ac != null)
                {
                    ac.transform.parent = isPlayer ? mPlayerSlots[uModelIdx] : mEnemySlots[uModelIdx];
                    if (isPlayer)
                    {
                        mBattleController.PlayerUnits[u.Position.row, u.Position.column] = u;
                        mPlayerAvatar[uModelIdx] = ac;
                        mPlayerAvatar[uModelIdx].Init(u);
                    }
                    else
                    {
                        mBattleController.EnemyUnits[u.Position.row, u.Position.column] = u;
                        mEnemyAvatar[uModelIdx] = ac;
                        mEnemyAvatar[uModelIdx].Init(u);
                    }
                }
            }));
    }

    /// <summary>
    /// Move avatar from current pos to another
    /// </summary>
    /// <param name="srcIdx">[1,6]: player, [-1,-6]: enemy</param>
    /// <param name="dstIdx">[1,6]: player, [-1,-6]: enemy</param>
    public void MoveAvatar(int srcIdx, int dstIdx)
    {
        var srcAvtList = srcIdx > 0 ? mPlayerAvatar : mEnemyAvatar;
        var destAvtList = dstIdx > 0 ? mPlayerAvatar : mEnemyAvatar;
        var destSlotList = dstIdx > 0 ? mPlayerSlots : mEnemySlots;
        // Signed 1-based indices become array indices, so -3 means enemy slot 2 and 4 means player
        // slot 3.
        int srcUnitIdx = Mathf.Abs(srcIdx) - 1;
        int dstUnitIdx = Mathf.Abs(dstIdx) - 1;

        AvatarController srcAvt = srcAvtList[srcUnitIdx];
        AvatarController dstAvt = destAvtList[dstUnitIdx];

        // The two avatars swap parents and array entries. Only the source avatar's local transform
        // is zeroed and only it gets OnAvatarMoved. With no source avatar nothing happens.
        if (srcAvt != null && dstAvt != null) // swap slot
        {
            Transform tmpSlot = dstAvt.transform.parent; // dest unit move to src slot
            dstAvt.transform.parent = srcAvt.transform.parent;
            srcAvt.transform.parent = tmpSlot; // src unit move to dest slot
            srcAvt.transform.localRotation = Quaternion.identity;
            srcAvt.transform.localPosition = Vector3.zero;

            destAvtList[dstUnitIdx] = srcAvt;
            srcAvtList[srcUnitIdx] = dstAvt;
            srcAvt.OnAvatarMoved();
        }
        else if (srcAvt != null) // move to empty slot
        {
            srcAvt.transform.parent = destSlotList[dstUnitIdx];
            srcAvt.transform.localRotation = Quaternion.identity;
            srcAvt.transform.localPosition = Vector3.zero;

            destAvtList[dstUnitIdx] = srcAvt;
            srcAvtList[srcUnitIdx] = null;
            srcAvt.OnAvatarMoved();
        }
    }

    /// <summary>
    /// Uses the signed 1-based index of MoveAvatar. The replacement keeps the original's boss or
    /// normal type, takes its state through Init(origin), takes its array entry, and then the
    /// original is destroyed.
    /// </summary>
    public void ChangeAvatar(int idx, int baseCardId)
    {
        bool isPlayer = idx > 0;
        int index = Mathf.Abs(idx) - 1;
        AvatarController origin = GetAvatarCtrl(isPlayer, index);
        if (origin != null)
        {
            CardGame.RunCoroutine(ResourceManager.Instance.CreateAvatar(baseCardId, origin.IsBossAvatar ? UnitType.Boss : UnitType.Normal, UnloadPolicy.NoUnload,
                (baseId, ac) =>
                {
                    ac.Init(origin);
                    var acs = isPlayer ? mPlayerAvatar : mEnemyAvatar;
                    acs[index] = ac;

                    origin.DestroyAvatar();
                }));
        }
    }
    #endregion

    #region ItemDrop and Controller

    /// <summary>
    /// Called after a drop animation, or directly by BattleEnd when a win has no drops. With
    /// battles left it releases the loop. At the end it requests drops unless already at
    /// ItemDropEnd, adds gold to AdvGoldGain and sends everything else to the summary. Drops [[gold
    /// 100, card], null, [gold 50]] add 150 gold and list one card.
    /// </summary>
    public void OnItemDropAnimEnd()
    {
        if (CurBatIndex < TotalBatNum)
        {
            mReadyForNextBattle = true;
        }
        else
        {
            if (mCurPhase != BatSvPoint.ItemDropEnd)
            {
                mPlayerController.ReqBattleDrops();
            }
            List<DropItem> items = new List<DropItem>();
            foreach (DropItem[] batItems in mDropItemEachBattle)
            {
                if (batItems == null)
                {
                    continue;
                }
                foreach (DropItem i in batItems)
                {
                    switch(i.ItemType)
                    {
                        case DropType.GOLD:
                            CombatStatistics.AdvGoldGain += i.Num;
                            break;
                        default:
                            items.Add(i);
                            break;
                    }
                }
            }

            CombatVerify.LogManager.Instance.LogPhase(CombatVerify.PhaseName.SectionEnd);
            CombatStatistics.BatResult = CombatStatistics.ResultType.Win;
            mCombatUI.ShowAdventureSummaryPane(items.ToArray());
            SoundManager.Instance().PlayBGM("BatWin", false, false);
        }
    }

    /// <summary>
    /// Counts only battles before CurBatIndex, those already won. At index 2 with drops for battles
    /// 0 to 2, battles 0 and 1 are included. Adventure at index 0 returns to the chapter or
    /// activity pane without a summary, a later index requests drops and shows a summary, and arena
    /// returns to the arena pane.
    /// </summary>
    public void WithdrawBattle()
    {
        List<DropItem> items = new List<DropItem>();
        if (mDropItemEachBattle != null)
        {
            for (int i = 0; i < mDropItemEachBattle.Length; ++i)
            {
                if (i >= CurBatIndex || mDropItemEachBattle[i] == null)
                {
                    continue;
                }

                foreach (DropItem item in mDropItemEachBattle[i])
                {
                    if (item.ItemType == DropType.GOLD)
                    {
                        CombatStatistics.AdvGoldGain += item.Num;
                    }
                    else
                    {
                        items.Add(item);
                    }
                }
            }
        }
        CombatStatistics.BatResult = CombatStatistics.ResultType.Retreat;
        switch (CombatType)
        {
            case BatType.PVE_ADVENTURE:
            case BatType.PVE_ACTVITY:
                if (CurBatIndex <= 0)
                {
                    mPlayerController.ReqChangeFormation(false);
                    BackToMenuPane(CombatType == BatType.PVE_ADVENTURE ? BackToUIPanel.ChapterPane : BackToUIPanel.ActivityPane);
                }
                else
                {
                    mPlayerController.ReqBattleDrops();
                    CombatVerify.LogManager.Instance.LogPhase(CombatVerify.PhaseName.SectionEnd);
                    mCombatUI.ShowAdventureSummaryPane(items.ToArray());
                }
                break;
            case BatType.PVP_GOLD:
            case BatType.PVP_ELIMINATION:
            case BatType.PVP_LEVEL:
                mPlayerController.ReqChangeFormation(false);
                BackToMenuPane(BackToUIPanel.ArenaPane);
                break;
        }
    }
    #endregion

    #region Server call back

    /// <summary>
    /// Builds a one-battle simulator session from per-slot unit data: slot i gets position
    /// Idx2Pos(i), HP and power are raised by their corrections, and current and origin values
    /// start at the corrected maximum. Both treasure lists stay empty.
    /// </summary>
    public void OnReqSimulatorEnemy(BatUserInfo.UnitInfo[] ply, BatUserInfo.UnitInfo[] eny)
    {
        List<UnitModel> plyUnitModel = new List<UnitModel>();
        List<UnitModel> enyUnitModel = new List<UnitModel>();
        List<TreasureCard> plyTreasure = new List<TreasureCard>();
        List<TreasureCard> enyTreasure = new List<TreasureCard>();
        for (int i = 0; i < MAX_UNIT_NUM; ++i)
        {
            BatUserInfo.UnitInfo bu = ply[i];
            if (bu != null)
            {
                UnitModel pu = new UnitModel(i, bu.BaseId, bu.Lv, PlayerModel.Idx2Pos(i), true);
                pu.UType = bu.UType;
                pu.MaxHp += bu.HpCorrect;
                pu.Hp = pu.MaxHp;
                pu.OriginHp = pu.MaxHp;
                pu.Power += bu.PowerCorrect;
                pu.OriginPower = pu.Power;
                plyUnitModel.Add(pu);
            }

            bu = eny[i];
            if (bu != null)
            {
                UnitModel pu = new UnitModel(i, bu.BaseId, bu.Lv, PlayerModel.Idx2Pos(i), false);
                pu.UType = bu.UType;
                pu.MaxHp += bu.HpCorrect;
                pu.Hp = pu.MaxHp;
                pu.OriginHp = pu.MaxHp;
                pu.Power += bu.PowerCorrect;
                pu.OriginPower = pu.Power;
                enyUnitModel.Add(pu);
            }
        }

        BattleController.Instance.InitBattleUnitsSimulator(plyUnitModel, plyTreasure, enyUnitModel, enyTreasure);
        CurSecID = 0;
        CurBatIndex = 0;
        TotalBatNum = 1;
        CombatStatistics.Clear();
        mReadyForNextBattle = true;

        // set a final seed
        RandomMaker.HandCardRand.Init(UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue));
    }

    /// <summary>
    /// A nonzero code returns to the simulator state. Formation rows with type 0 go to the player
    /// side and all others to the enemy side, with positions 1-based. Treasures are split by the
    /// same type rule.
    /// </summary>
    public void OnReqSimulatorEnemy(int retCode, BackYard_SimulatorInfoGet.nest_data simData)
    {
        if (retCode != 0)
        {
            GUIDebug.Log("Start simulator battle fail.");
            SwitchToState(GameState.GS_SIMULATOR);
            return;
        }

        List<UnitModel> plyUnitModel = new List<UnitModel>();
        List<UnitModel> enyUnitModel = new List<UnitModel>();
        List<TreasureCard> plyTreasure = new List<TreasureCard>();
        List<TreasureCard> enyTreasure = new List<TreasureCard>();
        foreach (var u in simData.formation)
        {
            UnitModel ply = new UnitModel(u.id, u.base_char_id, u.char_level, PlayerModel.Idx2Pos(u.position - 1), true);
            ply.UType = UnitType.Normal;
            ply.ReplaceSkill(new int[] { u.default_skill_0, u.default_skill_1,
                                                    u.default_skill_2, u.default_skill_3 },
                                                    u.active_skill, u.pass_skill);
            ply.MaxHp += u.HP_correct;
            ply.Hp = ply.MaxHp;
            ply.Power += u.power_correct;
            ply.OriginPower = ply.Power;
            ply.OriginHp = ply.MaxHp;

            if (u.type == 0)
            {
                ply.IsPlayer = true;
                plyUnitModel.Add(ply);
            }
            else
            {
                ply.IsPlayer = false;
                enyUnitModel.Add(ply);
            }
        }
        foreach (var t in simData.treasure)
        {
            TreasureCard tc = new TreasureCard(t.id, t.tid, t.level);
            if (t.type == 0)
            {
                plyTreasure.Add(tc);
            }
            else
            {
                enyTreasure.Add(tc);
            }
        }

        mBattleController.InitBattleUnitsSimulator(plyUnitModel, plyTreasure, enyUnitModel, enyTreasure);
        CurSecID = 0;
        CurBatIndex = 0;
        TotalBatNum = 1;
        CombatStatistics.Clear();
        mReadyForNextBattle = true;

        // set a final seed
        RandomMaker.HandCardRand.Init(UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue));
    }

    /// <summary>
    /// Fresh section session: the battle total is the number of enemy entries built from the
    /// response, and the statistics restart.
    /// </summary>
    public void OnReqSectionEnemy(int retCode, int secId, Section_MonsterGet.nest_data[] enyUnits)
    {
        if (retCode == 0)
        {
            SetupCombatEnyList(enyUnits);
            CombatStatistics.Clear();
            CurSecID = secId;
            CurBatIndex = 0;
            TotalBatNum = mBatEnyInfoList.Length;
        }
    }

    public void OnReqActivitySecEnemy(int retCode, int secId, Activity_MonsterGet.nest_data[] enyUnits)
    {
        if (retCode == 0)
        {
            SetupCombatEnyList(enyUnits);
            CombatStatistics.Clear();
            CurSecID = secId;
            CurBatIndex = 0;
            TotalBatNum = mBatEnyInfoList.Length;
        }
    }

    /// <summary>
    /// Arena entry costs tokens locally: 5 for gold and 7 for elimination. Gold and elimination
    /// halve the entry count, so 6 opponents give 3 battles, while level mode fights each entry.
    /// </summary>
    public void OnReqPvpEnemy(int retCode, Pvp_GameEnter.nest_data[] usrInfo)
    {
        if (retCode == 0)
        {
            if (CombatType == BatType.PVP_GOLD)
            {
                mPlayerController.PvpToken -= 5;
            }
            else if (CombatType == BatType.PVP_ELIMINATION)
            {
                mPlayerController.PvpToken -= 7;
            }
            SetupCombatEnyList(usrInfo);
            CombatStatistics.Clear();
            CurSecID = 0;
            CurBatIndex = 0;
            TotalBatNum = CombatType == BatType.PVP_LEVEL ? mBatEnyInfoList.Length : mBatEnyInfoList.Length / 2;
        }
    }

    public void ReqStartSecBattle()
    {
        ArrayList req = new ArrayList();
        req.Add(CurSecID);
        NetworkManager.Instance().SendRequest(NetRequestID.Section_StartBattle, req);
    }

    /// <summary>
    /// The start event is dispatched with the code even on failure. On success both generators are
    /// seeded from the server, drops are laid out, energy or action points are charged and the
    /// entry count raised, and BatStart is force-saved before EnterBattleField runs again and takes
    /// the BatStart branch.
    /// </summary>
    public void OnReqStartSecBattle(int retCode, int secId, Section_StartBattle.nest_data secData)
    {
        CSEvent ev = new CSEvent(CSEventID.OnBattleStart);
        ev.PushUserData<int>(retCode);
        PlayerController.Instance.DispatchEvent(ev);
        if (retCode == 0)
        {
            RandomMaker.HandCardRand.Init(secData.handCardSeed);
            RandomMaker.SkillRand.Init(secData.skillSeed);
            SetupSecRewards(TotalBatNum, secData.drop);

            // cost stamina & action point
            SectionLimitInfo secLimitInfo = DBManager.Instance().GetSectionLimitInfo(secId);
            if (secLimitInfo != null)
            {
                switch (CombatType)
                {
                    case BatType.PVE_ADVENTURE:
                        mPlayerController.Energy -= secLimitInfo.EnergyCost;
                        secLimitInfo.HasEnterCnt += 1;
                        break;
                    case BatType.PVE_ACTVITY:
                        mPlayerController.ActionPoint -= secLimitInfo.EnergyCost;
                        secLimitInfo.HasEnterCnt += 1;
                        break;
                    default:
                        break;
                }
            }

            SaveBatSvData(BatSvPoint.BatStart, true);
            CardGame.RunCoroutine(EnterBattleField());
        }
    }

    /// <summary>
    /// A valid result counts the battle and its turns. A win advances the index unless it was a
    /// help battle, which does not use an enemy entry. Reaching the last battle moves the old star
    /// level into LastStarEstimate and stores the new estimate. An invalid result clears the save
    /// and returns to the menu.
    /// </summary>
    public void OnReqBatResultValidation(int retCode, bool isValid, bool playerWin, int nextSecId)
    {
        if(retCode == 0 && isValid)
        {
            CombatStatistics.TotalBatNum++;
            CombatStatistics.TotalTurn += mBattleController.BatTurnNum;
            if (playerWin)
            {
                CombatStatistics.WinBatNum++;
                if (!mIsHelpBattle)
                {
                    CurBatIndex++;
                    SectionLimitInfo secLimitInfo = DBManager.Instance().GetSectionLimitInfo(CurSecID);
                    if (CurBatIndex == TotalBatNum && secLimitInfo != null)
                    {
                        CombatStatistics.LastStarEstimate = secLimitInfo.StarLv;
                        secLimitInfo.StarLv = CombatStatistics.StarEstimate;
                    }
                }
            }
            else
            {
                // A loss advances only in gold arena, where every opponent is fought, and in the
                // guide's final battle.
                if(CombatType == BatType.PVP_GOLD
                    || (CombatType == BatType.GUIDE && CurBatIndex + 1 == TotalBatNum))
                {
                    CurBatIndex++;
                }
            }
            BattleEnd(playerWin);
        }
        else
        {
            GUIDebug.Log("Combat log validation failed");
            BackToMenuPane(BackToUIPanel.None);
        }
    }

    /// <summary>
    /// Hides avatars and cards, then chooses the next step for the combat type. Adventure and
    /// activity save BatEnd without forcing, so a session already at ItemDropEnd keeps that point.
    /// </summary>
    private void BattleEnd(bool winBat)
    {
        HideAvatarsByTranslation(false, false);
        mCombatUI.ClearCards();
        switch (CombatType)
        {
            case BatType.PVE_ADVENTURE:
            case BatType.PVE_ACTVITY:
                SaveBatSvData(BatSvPoint.BatEnd, false);
                if (mIsHelpBattle)
                {
                    if (winBat)
                    {
                        MessageBox.ShowMessage(mHelpBatFriendInfo.UsrName + Localization.instance.Get("m_HelpBattleWinMsg"), false);
                        // After a won help battle the player's own units are restored, and the
                        // loop runs the regular battle at the same index, which did not advance.
                        mBattleController.InitBattleUnits(true, mBatPlayerInfo, false);
                        mReadyForNextBattle = true;
                    }
                    else
                    {
                        MessageBox.ShowMessage(mHelpBatFriendInfo.UsrName + Localization.instance.Get("m_HelpBattleLoseMsg"), false);
                        mCombatUI.ShowDefeatPane(CombatType);
                        SoundManager.Instance().PlayBGM("BatLose", false, false);
                    }
                    mIsHelpBattle = false;
                    mHelpBatEnyInfo = mHelpBatFriendInfo = null;
                }
                else if (winBat)
                {
                    if (mCurPhase == BatSvPoint.ItemDropEnd)
                    {
                        mCombatUI.ShowLottoPane();
                    }
                    else if (mDropItemEachBattle[CurBatIndex - 1] != null && mDropItemEachBattle[CurBatIndex - 1].Length > 0)
                    {
                        ItemBoxAnimator.CreateAndShowItemBox(Vector3.zero, mDropItemEachBattle[CurBatIndex - 1]);
                    }
                    else
                    {
                        OnItemDropAnimEnd();
                    }
                }
                else
                {
                    SoundManager.Instance().PlayBGM("BatLose", false, false);
                    if (CombatStatistics.BatResult == CombatStatistics.ResultType.Retreat)
                    {
                        WithdrawBattle();
                    }
                    else
                    {
                        mCombatUI.ShowDefeatPane(CombatType);
                    }
                }
                break;
            case BatType.PVP_GOLD:
                SaveBatSvData(BatSvPoint.BatEnd, false);

                // Gold arena plays on until the battle total is reached whatever the result.
                // Elimination and level stop at the first loss.
                if (CurBatIndex < TotalBatNum)
                {
                    mReadyForNextBattle = true;
                }
                else
                {
                    CombatStatistics.BatResult = CombatStatistics.ResultType.Win;
                    mReadyForNextBattle = false;
                    ReqPvpResult();
                    SoundManager.Instance().PlayBGM("BatWin", false, false);
                }
                break;
            case BatType.PVP_ELIMINATION:
            case BatType.PVP_LEVEL:
                SaveBatSvData(BatSvPoint.BatEnd, false);

                if (winBat && CurBatIndex < TotalBatNum)
                {
                    mReadyForNextBattle = true;
                }
                else
                {
                    CombatStatistics.BatResult = winBat ? CombatStatistics.ResultType.Win : CombatStatistics.ResultType.Fail;
                    mReadyForNextBattle = false;
                    ReqPvpResult();
                    SoundManager.Instance().PlayBGM(winBat ? "BatWin" : "BatLose", false, false);
                }
                break;
            case BatType.SIMULATOR:
                SwitchToState(GameState.GS_SIMULATOR);
                break;
            case BatType.GUIDE:
                // In the guide, reaching the end shows subtitles and then the naming panel, and
                // any earlier result releases the loop for the next or repeated battle.
                if (CurBatIndex >= TotalBatNum)
                {
                    SubtitleControl.Instance().Show(Localization.instance.Get("m_GuideFail") + '|' + Localization.instance.Get("m_GuideNewHero")
                        , () => ShowNamingPanel());
                }
                else
                {
                    if (!winBat)
                    {
                        MessageBox.ShowMessage(Localization.instance.Get("m_GuideLoseBattleTryAgain"));
                    }
                    mReadyForNextBattle = true;
                }
                break;
        }
    }

    /// <summary>
    /// The name is trimmed and accepted only with 2 to 10 characters. Otherwise a warning is shown
    /// and nothing is sent.
    /// </summary>
    public void ShowNamingPanel()
    {
        mNamingPanel = UnityEngine.Object.Instantiate(Resources.Load("GUI2.0/Prefabs/Guide/NameDefineDlg")) as GameObject;
        mNamingPanel.transform.parent = UIInfo.Instance().dynamicTf;
        mNamingPanel.transform.localPosition = Vector3.zero;
        UIEventListener.Get(mNamingPanel.transform.FindChild("Go1/Button2").gameObject).onClick = delegate(GameObject go)
        {
            SysFontControl sfc = mNamingPanel.transform.FindChild("Go1/InputName/SysFont").GetComponent<SysFontControl>();
            sfc.text = sfc.text.Trim();
            if (sfc.text.Length > 10 || sfc.text.Length < 2)
            {
                MessageBox.ShowWarningMessage(Localization.instance.Get("m_NameInputWarning"));
                return;
            }
            PlayerController.Instance.UserName = mNamingPanel.transform.FindChild("Go1/InputName/SysFont").GetComponent<SysFontControl>().text;
            PlayerController.Instance.ReqUserInfoUpdate(null);
        };
    }

    /// <summary>
    /// Only acts when a naming panel exists. The panel is removed after 0.3 s, and the guide step
    /// is set to 1 right away.
    /// </summary>
    public void HideNamingPanel()
    {
        if (mNamingPanel != null)
        {
            UICoroutineManager.Instance().StartCoroutine(DelayHideNameDefineDlg(0.3f));
            PlayerController.Instance.SetGuideStep(1);
        }
    }

    /// <summary>
    /// The background is shown before the wait, so the dialog is removed behind it. Last section
    /// 101 enters a guide step before the switch to the menu.
    /// </summary>
    IEnumerator DelayHideNameDefineDlg(float delay)
    {
        BackgroundControl.Instance().Show();
        yield return new WaitForSeconds(delay);
        GameObject.Destroy(mNamingPanel);
        mNamingPanel = null;
        if (PlayerController.Instance.LastSectionID == 101)
        {
            GuideRouter.Instance().Enter(GuideRouter.KeyStep.PreAct1_1);
        }
        SwitchToState(GameState.GS_MENU);
    }

    IEnumerator DelayHideWelcomDlg(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        GameObject.Destroy(go);
        if (PlayerController.Instance.LastSectionID == 101)
        {
            GuideRouter.Instance().Enter(GuideRouter.KeyStep.PreAct1_1);
        }
        SwitchToState(GameState.GS_MENU);
    }

    /// <summary>
    /// batId is used as a 0-based battle index. Several drops for one battle grow its row one
    /// element at a time, so batIds 0, 0 and 2 over three battles give rows of 2, null and 1.
    /// </summary>
    private void SetupSecRewards(int totalBatNum, Section_StartBattle.nest_data.nest_drop[] batDropItems)
    {
        mDropItemEachBattle = new DropItem[totalBatNum][];
        foreach (var d in batDropItems)
        {
            if (mDropItemEachBattle[d.batId] != null)
            {
                Array.Resize(ref mDropItemEachBattle[d.batId], mDropItemEachBattle[d.batId].Length + 1);
                mDropItemEachBattle[d.batId][mDropItemEachBattle[d.batId].Length - 1] = new DropItem((DropType)d.type, d.id_number, d.level);
            }
            else
            {
                mDropItemEachBattle[d.batId] = new DropItem[] { new DropItem((DropType)d.type, d.id_number, d.level) };
            }
        }
    }

    /// <summary>
    /// The battle number is sent 1-based, so index 0 is sent as 1.
    /// </summary>
    public void ReqFriendHelpBattleStart(int friendId)
    {
        ArrayList req = new ArrayList();
        req.Add(friendId);
        req.Add(CurSecID);
        req.Add(CurBatIndex + 1);// Note: server is 1 based
        NetworkManager.Instance().SendRequest(NetRequestID.Friend_Help, req);
    }

    /// <summary>
    /// The friend's formation and the monster army become the help pair, and the ready flag lets
    /// BattleLoop run the help battle at the current index.
    /// </summary>
    public void OnReqFriendHelpBattleStart(int retCode, Friend_Help.nest_data army)
    {
        if (retCode == 0)
        {
            Friend_Help.nest_data.nest_friendArmy frndArmy = army.friendArmy;
            mHelpBatFriendInfo = new BatUserInfo(frndArmy.fname, frndArmy.level, frndArmy.friendId, frndArmy.iconId, 0);
            mHelpBatFriendInfo.LoadConfig(frndArmy.formation, frndArmy.treasures);
            mHelpBatEnyInfo = new BatUserInfo();
            mHelpBatEnyInfo.LoadConfig(army.monsterArmy);
            mIsHelpBattle = true;
            mReadyForNextBattle = true;
            SoundManager.Instance().PlayBGM("BattleBGM", true, true);
        }
    }

    /// <summary>
    /// The mode code is 1 for gold, 2 for elimination and 3 for level, and other types return
    /// without sending. The winner list joins the user ids of the first WinBatNum enemy entries:
    /// ids 11 and 42 become "11,42", and no wins send an empty string.
    /// </summary>
    public void ReqPvpResult()
    {
        mPlayerController.ReqChangeFormation(true);
        ArrayList req = new ArrayList();
        switch (CombatType)
        {
            case BatType.PVP_GOLD:
                req.Add(1);
                break;
            case BatType.PVP_ELIMINATION:
                req.Add(2);
                break;
            case BatType.PVP_LEVEL:
                req.Add(3);
                break;
            default:
                return;
        }
        StringBuilder winIds = new StringBuilder();
        for (int i = 0; i < CombatStatistics.WinBatNum; ++i)
        {
            winIds.AppendFormat("{0},", mBatEnyInfoList[i].UsrId);
        }
        if (winIds.Length > 0)
        {
            winIds.Remove(winIds.Length - 1, 1);
        }
        req.Add(winIds.ToString());
        NetworkManager.Instance().SendRequest(NetRequestID.Pvp_GameResult, req);
    }

    /// <summary>
    /// On success the arena summary is shown. On failure the error dialog appears and the save is
    /// cleared on the way back to the arena pane.
    /// </summary>
    public void OnPvpBatEnd(int retCode, string retMsg, Pvp_GameResult.nest_data info)
    {
        if (retCode == 0)
        {
            mCombatUI.ShowArenaSummaryPane(info.gold, info.reputation, info.level_race, (float)info.winRate);
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(retCode);
            BackToMenuPane(BackToUIPanel.ArenaPane);
        }
    }

    #endregion

    #region Utils

    /// <summary>
    /// Casts a ray from the main camera through the touch point. The first hit counts only if its
    /// parent is the player force root and it is one of the player slots, and then its 0-based
    /// index is returned.
    /// </summary>
    private bool PickSlot(Vector3 touchPos, out int unitIdx)
    {
        unitIdx = -1;
        Ray inputRay = Camera.main.ScreenPointToRay(touchPos);// Note: Ray from camera to touch point
        RaycastHit hitInfo;
        if (Physics.Raycast(inputRay, out hitInfo))//Note: see if the ray hits the collider 
        {
            if (hitInfo.transform.parent.name != PLAYER_FORCE_NAME)
            {
                return false;
            }
            for (int i = 0; i < MAX_UNIT_NUM; ++i)
            {
                if (hitInfo.transform == mPlayerSlots[i])
                {
                    unitIdx = i;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the avatar transform at a grid position, or null when that slot has no avatar.
    /// </summary>
    private Transform Pos2Slot(bool isPlayer, Position pos)
    {
        AvatarController avatar = null;
        if (isPlayer)
        {
            avatar = mPlayerAvatar[PlayerModel.Pos2Idx(pos)];
            return avatar != null ? avatar.transform : null;
        }
        else
        {
            avatar = mEnemyAvatar[PlayerModel.Pos2Idx(pos)];
            return avatar != null ? avatar.transform : null;
        }
    }

    public AvatarController GetAvatarCtrl(bool isPlayer, Position pos)
    {
        return GetAvatarCtrl(isPlayer, PlayerModel.Pos2Idx(pos));
    }

    /// <summary>
    /// Indices outside 0 to 5 return null instead of throwing.
    /// </summary>
    public AvatarController GetAvatarCtrl(bool isPlayer, int idx)
    {
        if (idx < 0 || idx >= MAX_UNIT_NUM)
        {
            return null;
        }
        else
        {
            return isPlayer ? mPlayerAvatar[idx] : mEnemyAvatar[idx];
        }
    }

    public Transform[] GetSlots(bool isPlayer)
    {
        return isPlayer ? mPlayerSlots : mEnemySlots;
    }

    /// <summary>
    /// Signed 1-based: 3 gives player slot 2, -1 gives enemy slot 0, and 0 or anything beyond six
    /// gives null.
    /// </summary>
    public Transform GetSlotTransform(int idx)
    {
        if (idx > 0 && idx <= MAX_UNIT_NUM)
        {
            return mPlayerSlots[idx - 1];
        }
        else if (idx < 0 && idx >= -MAX_UNIT_NUM)
        {
            return mEnemySlots[-idx - 1];
        }
        else
        {
            return null;
        }
    }

    public Transform GetSlotTransform(bool isPlayer, Position pos)
    {
        int idx = PlayerModel.Pos2Idx(pos);
        if (idx < 0 || idx >= MAX_UNIT_NUM)
        {
            return null;
        }
        if (isPlayer)
        {
            return mPlayerSlots[idx];
        }
        else
        {
            return mEnemySlots[idx];
        }
    }

    /// <summary>
    /// Every exit to the menu clears the saved session, so it will not be resumed.
    /// </summary>
    public void BackToMenuPane(BackToUIPanel p)
    {
        ClearBatSvData();
        MainPane.Instance().backToPane = p;
        SwitchToState(GameState.GS_MENU);
    }
    #endregion

    #region state switch

    /// <summary>
    /// Shows the cover screens, then defers the real switch until Cleanup has torn down the scene
    /// and unloaded assets.
    /// </summary>
    protected override void SwitchToState(GameState gs)
    {
        BackgroundControl.Instance().Show();
        Loading.Instance().Show();
        CardGame.RunCoroutine(Cleanup(gs));
    }

    private void DoSwitch(GameState gs)
    {
        base.SwitchToState(gs);
    }

    /// <summary>
    /// Destroys both sides' avatars and empties their arrays, removes the scene, leaves the combat
    /// UI, clears cached effects, and waits for every asset to unload before the base state switch
    /// runs.
    /// </summary>
    private IEnumerator Cleanup(GameState gs)
    {
        foreach(var u in mPlayerAvatar)
        {
            if (u != null)
            {
                u.DestroyAvatar();
            }
        }
        Array.Clear(mPlayerAvatar, 0, mPlayerAvatar.Length);
        foreach (var u in mEnemyAvatar)
        {
            if (u != null)
            {
                u.DestroyAvatar();
            }
        }
        Array.Clear(mEnemyAvatar, 0, mEnemyAvatar.Length);
        if (mScene != null)
        {
            GameObject.Destroy(mScene.gameObject);
            mScene = null;
        }
        mCombatUI.Leave();
        EffectManager.Instance().ClearEffectCache();
        yield return CardGame.RunCoroutine(ResourceManager.Instance.UnloadAllAssets(true));
        DoSwitch(gs);

        Loading.Instance().Hide();
    }
    #endregion
}
