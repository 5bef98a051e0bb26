/// <summary>
/// Lists event identifiers as one flat enum. Each real entry has an explicit value, and together
/// they run from 0 to 58 with no gap or repeat, so casting any int in that range gives exactly one
/// member. None (-1) lies outside that range and can mark the absence of an event. Because every
/// value is written out, moving lines does not renumber anything, and a new entry must be given 59
/// by hand.
/// </summary>
public enum CSEventID
{
    None = -1,

    Ret_UserFriendsGetByUser = 0,
    RefreshRecommondFriend = 1,
    // 用于好友邀请奖励的表现和邀请数的计算
    GetFriendInviteRwd = 2,

    // 多玩家交互
    Ret_UserMailGetByUser = 3,
    Ret_UserFriendAdd = 4,
    Ret_UserFriendsDelete = 5,
    Ret_UserMallInfoGet = 6,
    Ret_UserPayPackage = 7,
    Ret_UserPayDrawCard = 8,
    Ret_UserMailSendInvite = 9,
    Ret_UserCardUpgrade = 10,
    Ret_UserMailDelete = 11,
    Ret_UserMailDeleteAll = 12,
    Ret_UserMailSend = 13,
    Ret_UserCardCompose = 14,
    Ret_UserPayFunction = 15,
    Ret_UserSellCard = 16,
    Ret_UserMailReceive = 17,
    Ret_ConsumeGiftCode = 18,
    Ret_PropertyItemList = 19,
    Ret_BuyPropertyItem = 20,
    Ret_UsePropertyItem = 21,
    Ret_UserGetSNSList = 22,
    Ret_UserGetSNSMessage = 23,
    Ret_UserGetSNSAward = 24,
    Ret_UserSaveSNSInfo = 25,
    Ret_NoticeListGet = 26,
    Ret_BugReport = 27,
    Ret_UserTakeChapterAwards = 28,
    Ret_AutoEquip = 29,
    Ret_AutoEquipTreasure = 30,

    UpdateFriendHelpList = 31,
    UpdatePvpInfo = 32,
    UpdateActivitySectionList = 33,
    ServerUpdateMsg = 34,

    // 刷新玩家信息
    InitUserInfo = 35,
    InitChapterProgress = 36,

    // 战斗相关
    InitBattleUnit = 37,
    SectionUnlock = 38,
    OnEnterBattleField = 39,
    OnBattleStart = 40,
    ChangeEquip = 41,
    RemoveAllEquipFromChar = 42,
    DrawCardStart = 43,
    DrawCardEnd = 44,
    Ret_SetDefFmtIdx = 45,
    ClearCards = 46,
    HandoutCard = 47,
    ReplenishCard = 48,

    // 天将召唤
    Ret_ReqPrestigeShopList = 49,
    Ret_ReqPrestigeShopBuy = 50,
    Ret_ReqPrestigeShopRefresh = 51,
    Ret_ReqCardsGetCulCards = 52,
    Ret_ReqCardsStartCulCard = 53,
    Ret_ReqCardsCancelCulCard = 54,
    Ret_ReqCardspayforCulCD = 55,
    Ret_ReqCardsfinishCulCard = 56,
    Ret_ReqCardsaddCulSlot = 57,
    Ret_ReqUserNoticeGet = 58,

}
