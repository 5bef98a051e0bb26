
/// <summary>
/// 网络请求的通用回调
/// </summary>
public delegate void NetReqCallback(int retCode, string retMsg);

/// <summary>
/// 网络请求的ID
/// </summary>
public enum NetRequestID
{
    /// <summary>
    /// Values run from 0 to 79 with no gap or repeat, and the text before the underscore groups the
    /// requests by prefix; since every value is explicit, a new request needs the next free number,
    /// 80, set by hand.
    /// </summary>
    BackYard_fetchMysqlSample = 0,
    BackYard_fetchMysqlData = 1,
    BackYard_SimulatorInfoGet = 2,
    Index_getKey = 3,
    Index_tryGame = 4,
    Index_registForTest = 5,
    Index_bindForTest = 6,
    Index_loginForTest = 7,
    User_SetGuideStep = 8,
    User_GetGuideStep = 9,
    User_InfoGet = 10,
    User_InfoUpdate = 11,
    User_ChangeFormation = 12,
    User_FormationSetToDef = 13,
    User_CreateInviteCode = 14,
    User_ConsumeInviteCode = 15,
    User_GetInviteRwd = 16,
    User_TakeChapterAwards = 17,
    User_ConsumeGiftCode = 18,
    User_BugReport = 19,
    User_getSNSList = 20,
    User_saveSNSInfo = 21,
    User_GetSNSMessage = 22,
    User_SaveSNSMessage = 23,
    User_GetSNSAward = 24,
    User_GetUpdateMsg = 25,
    Cards_Drop = 26,
    Cards_Upgrade = 27,
    Cards_Compose = 28,
    Cards_RemoveById = 29,
    Cards_Sell = 30,
    Cards_ChangeEquip = 31,
    Cards_ChangeTreasure = 32,
    Cards_AutoEquip = 33,
    Cards_AutoEquipTreasure = 34,
    Cards_GetCulCards = 35,
    Cards_startCulCard = 36,
    Cards_CancelCulCard = 37,
    Cards_payforCulCD = 38,
    Cards_finishCulCard = 39,
    Cards_addCulSlot = 40,
    Friend_Recommend = 41,
    Friend_Get = 42,
    Friend_Add = 43,
    Friend_Refuse = 44,
    Friend_Delete = 45,
    Friend_GetListForHelp = 46,
    Friend_Help = 47,
    Friend_HelpEnd = 48,
    Mail_Send = 49,
    Mail_Receive = 50,
    Mail_SendInvite = 51,
    Mail_Get = 52,
    Mail_Delete = 53,
    Mail_DeleteAll = 54,
    Mail_DealWithFrdReq = 55,
    Section_MonsterGet = 56,
    Section_StartBattle = 57,
    Section_DropGet = 58,
    Section_DrawCardStart = 59,
    Section_DrawCardEnd = 60,
    Section_WarReport = 61,
    Mall_InfoGet = 62,
    Mall_DrawCard = 63,
    Mall_ConsumePackage = 64,
    Mall_FunctionInfoGet = 65,
    Mall_ConsumeFunction = 66,
    Mall_ReleasedPropertyGet = 67,
    Mall_BuyPropertyCard = 68,
    Mall_ConsumeProperty = 69,
    Pvp_InfoGet = 70,
    Pvp_GameEnter = 71,
    Pvp_GameResult = 72,
    Pvp_MallInfoGet = 73,
    Pvp_BuyFromMall = 74,
    Pvp_PayForRefreshMall = 75,
    Activity_NoticeListGet = 76,
    Activity_SectionListGet = 77,
    Activity_MonsterGet = 78,
    /// <summary>
    /// User_NoticeGet (79) comes after the Activity_ group, so the prefix grouping does not hold at
    /// the end of the list.
    /// </summary>
    User_NoticeGet = 79,
}

/// <summary>
/// 角色数据网络请求回调接口
/// </summary>
public interface IPlayerDataNetListener
{
    //---- 卡牌相关 ----
    void OnReqAddCard(int retCode, Ret_DebugDropCard data);
    void OnReqSetGuideStep(int retCode, int newStep);
    void OnReqUserInfoUpdate(int retCode, Ret_UserInfoUpdate ret);

    //---- 好友相关 ----
    void OnRequestFriendList(int retCode, Friend_Get.nest_data[] friends);
    /// <summary>
    /// This and OnRequestDeleteFriends pass only retCode, so success or failure is all an
    /// implementer learns from them.
    /// </summary>
    void OnRequestAddFriends(int retCode);
    void OnRequestDeleteFriends(int retCode);
    /// <summary>
    /// reward is a single nest_data, whereas the friend callbacks around it receive arrays.
    /// </summary>
    void OnRequestGetFrdInviteRwd(int retCode, User_GetInviteRwd.nest_data reward);
    void OnRequestFriendRecommend(int retCode, Friend_Recommend.nest_data[] friends);
    void OnReqFriendHelpList(int retCode, Friend_GetListForHelp.nest_data[] friendArray);

    //---- 邮件相关 ----
    void OnRequestMailList(int retCode, Mail_Get.nest_data[] mails);
    void OnRequestUserMailReceive(int retCode, Mail_Receive.nest_data data);
    void OnRequestUserMailSendInvite(int retCode);
    void OnRequestUserMailSend(int retCode);
    /// <summary>
    /// strList is one string, not an array like the one OnRequestMailList receives, so any list it
    /// holds must be split by the implementer.
    /// </summary>
    void OnRequestUserMailDelete(int retCode, string strList);
    void OnRequestUserMailDeleteAll(int retCode);
    void OnReqMailHandleInvite(int retCode, int mailId, int accept);

    //---- 关卡相关 ----
    //抽牌开始
    void OnReqDrawCardStart(int retCode, Section_DrawCardStart.nest_data[] items);
    //抽牌结束
    void OnReqDrawCardEnd(int retCode, Section_DrawCardEnd.nest_data item);

    //---- 商城相关 ----
    void OnReqMallInfoList(int retCode, Mall_InfoGet.nest_data mallInfo);
    /// <summary>
    /// packageId is passed back beside the package array, so a single handler can tell which
    /// package the array belongs to.
    /// </summary>
    void OnReqMallPayPackage(int retCode, int packageId, Mall_ConsumePackage.nest_data[] package);
    void OnReqMallPayDrawCard(int retCode, Mall_DrawCard.nest_data[] cards);
    void OnReqMallPayFunction(int retCode, int payId, int newVal);
    void OnReqPropertyItemList(int retCode, Ret_PropItemInfoList[] propItemList);
    /// <summary>
    /// Buy and use each get one result object, while OnReqPropertyItemList above gets an array of
    /// Ret_PropItemInfoList.
    /// </summary>
    void OnReqBuyPropertyItem(int retCode, Ret_BuyPropItem ret);
    void OnReqUsePropertyItem(int retCode, Ret_UsePropItem ret);

    //---- 卡牌相关 ----
    void OnRequestSellCards(int retCode, int gold);
    void OnReqCardUpgrade(int retCode, Ret_CardUpgrade enchant);
    void OnReqCardCompose(int retCode, Ret_CardCompose data);
    void OnReqSrvUpdateMsg(int retCode, Ret_SrvUpdateMsg data);
    void OnReqChangeFormation(int retCode);
    void OnReqChangeEquip(int retCode);
    /// <summary>
    /// OnReqAutoEquip receives an array of Ret_AutoEquip, while OnReqChangeEquip above reports only
    /// retCode.
    /// </summary>
    void OnReqAutoEquip(int retCode, Ret_AutoEquip[] data);

    // 天将召唤队列
    void OnReqCardsGetCulCards(int retCode, Ret_CardsGetCulCards.nest_data.nest_cardInfo[] data);
    /// <summary>
    /// Of the Cul callbacks, only this one and OnReqCardsGetCulCards receive data objects; cancel
    /// gets just retCode, and pay, finish and add-slot each get one int (crystalCost or getExp).
    /// </summary>
    void OnReqCardsStartCulCard(int retCode, Ret_CardsStartCulCard.nest_data data);
    void OnReqCardsCancelCulCard(int retCode);
    void OnReqCardsPayforCulCD(int retCode, int crystalCost);
    void OnReqCardsFinishCulCard(int retCode, int getExp);
    void OnReqCardsAddCulSlot(int retCode, int crystalCost);

    //---- 战斗相关 ----
    //战斗掉落
    void OnReqBattleDrops(int retCode, Section_DropGet.nest_data items);

    //---- 竞技场 ----
    void OnReqPvpInfo(int retCode, Pvp_InfoGet.nest_data info);
    /// <summary>
    /// Its parameter list matches ICombatStateNetListener.OnPvpBatEnd, so one handler body can
    /// serve both; unlike most callbacks here it also carries retMsg.
    /// </summary>
    void OnReqPvpResult(int retCode, string retMsg, Pvp_GameResult.nest_data info);
    void OnReqActivitySectionList(int retCode, Activity_SectionListGet.nest_data secList);

    //---- 其他 ----
    void OnRequestSNSList(int retCode, int[] data);
    void OnRequestGetSNSMessage(int retCode, User_GetSNSMessage.nest_data[] data);
    void OnRequestGetSNSAward(int retCode, int gold);
    void OnRequestSaveSNSInfo(int retCode);
    void OnRequestConsumeGiftCode(int retCode, User_ConsumeGiftCode.nest_data data);
    /// <summary>
    /// Unlike every other member of this interface it has no retCode, so an implementer receives
    /// only htmlStr and has no status value to check.
    /// </summary>
    void OnRequestNoticeList(string htmlStr);
    void OnRequestBugReport(int retCode);

    //---- 天将赏
    void OnReqPrestigeShopList(int retCode, Pvp_MallInfoGet.nest_data data);
    /// <summary>
    /// Buy returns Ret_PvpBuyFromMall.nest_data, while list and refresh both deliver
    /// Pvp_MallInfoGet.nest_data, so one routine can handle the list and refresh results.
    /// </summary>
    void OnReqPrestigeShopBuy(int retCode, Ret_PvpBuyFromMall.nest_data data);
    void OnReqPrestigeShopRefresh(int retCode, Pvp_MallInfoGet.nest_data data);

    //---- 新场景相关 ----
    void OnRequestTakeChapterAwards(int retCode, Ret_Chapter3StarReward[] data);
    void OnRequestUserNoticeGet(int retCode, Ret_UserNoticeGet.nest_data data);
}

/// <summary>
/// 登陆流程的数据请求回调
/// </summary>
public interface ILoginStateNetListener
{
    // 地区登陆
    void OnReqPlayerData(int retCode, string retMsg, User_InfoGet.nest_data userInfo);
}

/// <summary>
/// 菜单界面的数据请求回调
/// </summary>
public interface IMenuStateNetListener
{
    //---- 卡牌相关 ----
    void OnReqSetDefFmtIdx(int retCode, int newIdx, string msg);

    //---- 关卡相关 ----
    void OnReqBattleEnyReady(int retCode, string retMsg);
}

/// <summary>
/// 战斗界面的数据请求回调
/// </summary>
public interface ICombatStateNetListener
{
    //---- 模拟战 ----
    // 获取敌方卡组
    void OnReqSimulatorEnemy(int retCode, BackYard_SimulatorInfoGet.nest_data simData);

    //---- 战役 ----
    //关卡的怪信息
    void OnReqSectionEnemy(int retCode, int secId, Section_MonsterGet.nest_data[] enyUnits);
    //战斗开始
    void OnReqStartSecBattle(int retCode, int secId, Section_StartBattle.nest_data enterSection);
    //战斗结算验证
    void OnReqBatResultValidation(int retCode, bool isValid, bool playerWin, int nextSecId);

    //---- 活动关 ----
    // 活动关的怪信息
    void OnReqActivitySecEnemy(int retCode, int secId, Activity_MonsterGet.nest_data[] enyUnits);

    //---- 竞技场 ----
    void OnReqPvpEnemy(int retCode, Pvp_GameEnter.nest_data[] userUnits);
    //战斗结束
    void OnPvpBatEnd(int retCode, string retMsg, Pvp_GameResult.nest_data info);

    //---- 好友助战 ----
    void OnReqFriendHelpBattleStart(int retCode, Friend_Help.nest_data army);
}
