/*
 * Bridges game events to UI screens. A single persistent MonoBehaviour owns an ObserverBase,
 * registers itself with PlayerController, and installs a handler for each event id that passes the
 * event object to a matching public delegate field. Screens subscribe by assigning those fields.
 * Each handler reads its field at dispatch time, so whatever the field holds when the event fires
 * is what runs. ServerUpdateMsg is handled here instead of being forwarded: it updates newMail,
 * mallUpdate, drawCardUpdate and finishCulNum, which other code can poll. Access goes through
 * Instance(), which creates the GameObject on first use.
 */
using UnityEngine;



public class UIEventManager : MonoBehaviour
{
	/// <summary>
	/// Set by Instance(). It outlives scene loads because its GameObject is marked
	/// DontDestroyOnLoad.
	/// </summary>
	private static UIEventManager instance;
	/// <summary>
	/// The four fields from here down are written only by the ServerUpdateMsg handler in
	/// InitObserver, from user data slots 1 to 4 when slot 0 is 0. They keep their last values
	/// until the next such event.
	/// </summary>
	public int newMail = 0;
	public bool mallUpdate = false;
	public bool drawCardUpdate = false;
	public int finishCulNum = 0;
	/// <summary>
	/// Holds every registration made in InitObserver. The implicit operator at the end of the class
	/// returns this object when the manager is used as an ObserverBase.
	/// </summary>
	private ObserverBase mObserver = new ObserverBase();

    /// <summary>
    /// An event that arrives while its handler field is unassigned is skipped.
    /// </summary>
    public ObserverBase.EventHandleFunction Ret_BugReport;
    public ObserverBase.EventHandleFunction Ret_SetDefFmtIdx;
    
    /// <summary>
    /// Each field is a single delegate slot. Assigning with = replaces whatever an earlier screen
    /// put there, while += adds to the invocation list and -= removes from it.
    /// </summary>
    public ObserverBase.EventHandleFunction OnInitChapterProgress;
    public ObserverBase.EventHandleFunction UnlockNewSection;
	public ObserverBase.EventHandleFunction Ret_UserPayFunction;
	public ObserverBase.EventHandleFunction OnEnterBattleField;
	public ObserverBase.EventHandleFunction Ret_UserTakeChapterAwards; 
	/// <summary>
	/// Ret_ReqPvpInfo is raised by UpdatePvpInfo, not by an id of the same name. Likewise
	/// UnlockNewSection is raised by SectionUnlock, OnInitChapterProgress by InitChapterProgress,
	/// and Ret_ReqFriendHelpList by UpdateFriendHelpList.
	/// </summary>
	public ObserverBase.EventHandleFunction Ret_ReqPvpInfo;
	public ObserverBase.EventHandleFunction UpdateActivitySectionList;


	public ObserverBase.EventHandleFunction OnStartBattle;
	public ObserverBase.EventHandleFunction Ret_NoticeListGet;
	public ObserverBase.EventHandleFunction Ret_UserPayDrawCard;
	public ObserverBase.EventHandleFunction Ret_UserMallInfoGet;
	public ObserverBase.EventHandleFunction Ret_UserPayPackage;
	public ObserverBase.EventHandleFunction Ret_ConsumeGiftCode;
	public ObserverBase.EventHandleFunction Ret_UserMailSendInvite;
	public ObserverBase.EventHandleFunction Ret_UserGetSNSList;
	public ObserverBase.EventHandleFunction Ret_UserSaveSNSInfo;
	public ObserverBase.EventHandleFunction Ret_UserFriendsGetByUser;
	public ObserverBase.EventHandleFunction Ret_UserFriendsDelete; 
	public ObserverBase.EventHandleFunction Ret_UserMailSend;
	public ObserverBase.EventHandleFunction GetFriendInviteRwd;
	public ObserverBase.EventHandleFunction Ret_UserMailGetByUser;
	public ObserverBase.EventHandleFunction Ret_UserMailDelete;
	public ObserverBase.EventHandleFunction Ret_UserFriendAdd;
	public ObserverBase.EventHandleFunction Ret_UserMailReceive;
	public ObserverBase.EventHandleFunction Ret_UserMailDeleteAll;
	public ObserverBase.EventHandleFunction RefreshRecommondFriend;
	public ObserverBase.EventHandleFunction Ret_UserGetSNSMessage;
	public ObserverBase.EventHandleFunction Ret_UserGetSNSAward;
	/// <summary>
	/// Raised by DrawCardStart and DrawCardEnd, and OnInitUserInfo further down is raised by
	/// InitUserInfo.
	/// </summary>
	public ObserverBase.EventHandleFunction OnDrawCardStart;
	public ObserverBase.EventHandleFunction OnDrawCardEnd;
	public ObserverBase.EventHandleFunction Ret_ReqFriendHelpList;
    
	public ObserverBase.EventHandleFunction Ret_UserSellCard;
    public ObserverBase.EventHandleFunction Ret_UserCardCompose;
    public ObserverBase.EventHandleFunction Ret_PropertyItemList;
		
	public ObserverBase.EventHandleFunction Ret_BuyPropertyItem;
	public ObserverBase.EventHandleFunction Ret_UsePropertyItem;
	public ObserverBase.EventHandleFunction Ret_UserCardUpgrade;
	public ObserverBase.EventHandleFunction OnInitUserInfo;
	public ObserverBase.EventHandleFunction Ret_AutoEquip;
	public ObserverBase.EventHandleFunction Ret_AutoEquipTreasure;
	public ObserverBase.EventHandleFunction Ret_ReqPrestigeShopList;
	public ObserverBase.EventHandleFunction Ret_ReqPrestigeShopBuy;
	public ObserverBase.EventHandleFunction Ret_ReqPrestigeShopRefresh;
	public ObserverBase.EventHandleFunction Ret_ReqCardsGetCulCards;
	public ObserverBase.EventHandleFunction Ret_ReqCardsStartCulCard;
	public ObserverBase.EventHandleFunction Ret_ReqCardsCancelCulCard;
	public ObserverBase.EventHandleFunction Ret_ReqCardspayforCulCD;
	public ObserverBase.EventHandleFunction Ret_ReqCardsfinishCulCard;
	public ObserverBase.EventHandleFunction Ret_ReqCardsaddCulSlot;
	public ObserverBase.EventHandleFunction Ret_ReqUserNoticeGet;
    
	/// <summary>
	/// Unity runs this constructor when AddComponent creates the component, so every forwarder
	/// exists before any screen can assign a field. Fields assigned later still take effect,
	/// because each forwarder reads its field when the event arrives.
	/// </summary>
	public UIEventManager()
	{
		InitObserver();
	}
	
	/// <summary>
	/// Unity's overloaded == reports a destroyed component as null, so if the GameObject has been
	/// destroyed, a new one named UIEventManager is created and registered again.
	/// </summary>
	public static UIEventManager Instance()
	{
		if(instance == null) {
			GameObject go = new GameObject("UIEventManager");
			instance = go.AddComponent<UIEventManager>();
			MonoBehaviour.DontDestroyOnLoad(go);
		}
		
		return instance;
	}
	
	
	public void InitObserver()
	{
		// Registers under the key "UIEventManager", passing this component. Wherever an
		// ObserverBase is expected, the implicit operator below supplies mObserver.
		PlayerController.Instance.AddObserver("UIEventManager", this);

		// Each lambda captures this rather than the delegate value, so the field is read on every
		// dispatch. Reassigning a field later changes which handler runs without registering
		// again.
		mObserver.RegisterEvent(CSEventID.InitChapterProgress, evt =>{if(OnInitChapterProgress != null) OnInitChapterProgress(evt);});
		mObserver.RegisterEvent(CSEventID.SectionUnlock, evt =>{if(UnlockNewSection != null) UnlockNewSection(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserPayFunction, evt =>{if(Ret_UserPayFunction != null) Ret_UserPayFunction(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserTakeChapterAwards, evt =>{if(Ret_UserTakeChapterAwards != null) Ret_UserTakeChapterAwards(evt);});
		mObserver.RegisterEvent(CSEventID.OnEnterBattleField, evt =>{if(OnEnterBattleField != null) OnEnterBattleField(evt);});
		mObserver.RegisterEvent(CSEventID.UpdatePvpInfo, evt =>{if(Ret_ReqPvpInfo != null) Ret_ReqPvpInfo(evt);});
		mObserver.RegisterEvent(CSEventID.UpdateActivitySectionList, evt =>{if(this.UpdateActivitySectionList != null) this.UpdateActivitySectionList(evt);});

		// Mall, draw card, notice, gift code, mail, friend and SNS replies follow the same
		// pattern. A new forwarded event needs both a field above and one registration line here.
		mObserver.RegisterEvent(CSEventID.Ret_NoticeListGet, evt =>{if(Ret_NoticeListGet != null) Ret_NoticeListGet(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserPayDrawCard, evt =>{if(Ret_UserPayDrawCard != null) Ret_UserPayDrawCard(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMallInfoGet, evt =>{if(Ret_UserMallInfoGet != null) Ret_UserMallInfoGet(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserPayPackage, evt =>{if(Ret_UserPayPackage != null) Ret_UserPayPackage(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ConsumeGiftCode, evt =>{if(Ret_ConsumeGiftCode != null) Ret_ConsumeGiftCode(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailSendInvite, evt =>{if(Ret_UserMailSendInvite != null) Ret_UserMailSendInvite(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserGetSNSList, evt =>{if(Ret_UserGetSNSList != null) Ret_UserGetSNSList(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserSaveSNSInfo, evt =>{if(Ret_UserSaveSNSInfo != null) Ret_UserSaveSNSInfo(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserFriendsGetByUser, evt =>{if(Ret_UserFriendsGetByUser != null) Ret_UserFriendsGetByUser(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserFriendsDelete, evt =>{if(Ret_UserFriendsDelete != null) Ret_UserFriendsDelete(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailSend, evt =>{if(Ret_UserMailSend != null) Ret_UserMailSend(evt);});
		mObserver.RegisterEvent(CSEventID.GetFriendInviteRwd, evt =>{if(GetFriendInviteRwd != null) GetFriendInviteRwd(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailGetByUser, evt =>{if(Ret_UserMailGetByUser != null) Ret_UserMailGetByUser(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailDelete, evt =>{if(Ret_UserMailDelete != null) Ret_UserMailDelete(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserFriendAdd, evt =>{if(Ret_UserFriendAdd != null) Ret_UserFriendAdd(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailReceive, evt =>{if(Ret_UserMailReceive != null) Ret_UserMailReceive(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailDeleteAll, evt =>{if(Ret_UserMailDeleteAll != null) Ret_UserMailDeleteAll(evt);});
		mObserver.RegisterEvent(CSEventID.RefreshRecommondFriend, evt =>{if(RefreshRecommondFriend != null) RefreshRecommondFriend(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserGetSNSMessage, evt =>{if(Ret_UserGetSNSMessage != null) Ret_UserGetSNSMessage(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserGetSNSAward, evt =>{if(Ret_UserGetSNSAward != null) Ret_UserGetSNSAward(evt);});
		mObserver.RegisterEvent(CSEventID.DrawCardStart, evt =>{if(OnDrawCardStart != null) OnDrawCardStart(evt);});
		mObserver.RegisterEvent(CSEventID.DrawCardEnd, evt =>{if(OnDrawCardEnd != null) OnDrawCardEnd(evt);});
		mObserver.RegisterEvent(CSEventID.UpdateFriendHelpList, evt =>{if(Ret_ReqFriendHelpList != null) Ret_ReqFriendHelpList(evt);});
        
		// Card sell, compose, upgrade and item replies, plus user info, formation index, bug
		// report and auto equip replies, forward the same way.
		mObserver.RegisterEvent(CSEventID.Ret_UserSellCard, evt =>{if(Ret_UserSellCard != null) Ret_UserSellCard(evt);});	
		mObserver.RegisterEvent(CSEventID.Ret_UserCardCompose, evt =>{if(Ret_UserCardCompose != null) Ret_UserCardCompose(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_PropertyItemList, evt =>{if(Ret_PropertyItemList != null) Ret_PropertyItemList(evt);});
		
		mObserver.RegisterEvent(CSEventID.Ret_BuyPropertyItem, evt =>{if(Ret_BuyPropertyItem != null) Ret_BuyPropertyItem(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UsePropertyItem, evt =>{if(Ret_UsePropertyItem != null) Ret_UsePropertyItem(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserCardUpgrade, evt =>{if(Ret_UserCardUpgrade != null) Ret_UserCardUpgrade(evt);});
		mObserver.RegisterEvent(CSEventID.InitUserInfo, evt =>{if(OnInitUserInfo != null) OnInitUserInfo(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_SetDefFmtIdx, evt =>{if(Ret_SetDefFmtIdx != null) Ret_SetDefFmtIdx(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_BugReport, evt =>{if(Ret_BugReport != null) Ret_BugReport(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_AutoEquip, evt =>{if(Ret_AutoEquip != null) Ret_AutoEquip(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_AutoEquipTreasure, evt =>{if(Ret_AutoEquipTreasure != null) Ret_AutoEquipTreasure(evt);});
		
		// Prestige shop list, buy and refresh replies.
		mObserver.RegisterEvent(CSEventID.Ret_ReqPrestigeShopList, evt =>{if(Ret_ReqPrestigeShopList != null) Ret_ReqPrestigeShopList(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqPrestigeShopBuy, evt =>{if(Ret_ReqPrestigeShopBuy != null) Ret_ReqPrestigeShopBuy(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqPrestigeShopRefresh, evt =>{if(Ret_ReqPrestigeShopRefresh != null) Ret_ReqPrestigeShopRefresh(evt);});
        
		// The Cul card replies (get, start, cancel, pay for CD, finish, add slot) are forwarded
		// like the others. finishCulNum is fed separately by ServerUpdateMsg.
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsGetCulCards, evt =>{if(Ret_ReqCardsGetCulCards != null) Ret_ReqCardsGetCulCards(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsStartCulCard, evt =>{if(Ret_ReqCardsStartCulCard != null) Ret_ReqCardsStartCulCard(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsCancelCulCard, evt =>{if(Ret_ReqCardsCancelCulCard != null) Ret_ReqCardsCancelCulCard(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardspayforCulCD, evt =>{if(Ret_ReqCardspayforCulCD != null) Ret_ReqCardspayforCulCD(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsfinishCulCard, evt =>{if(Ret_ReqCardsfinishCulCard != null) Ret_ReqCardsfinishCulCard(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsaddCulSlot, evt =>{if(Ret_ReqCardsaddCulSlot != null) Ret_ReqCardsaddCulSlot(evt);});
		
		// Slot 0 selects the message kind, and only kind 0 is handled; any other kind is ignored.
		// For user data (0, 3, 1, 0, 2) the result is newMail = 3, mallUpdate = true,
		// drawCardUpdate = false and finishCulNum = 2.
		mObserver.RegisterEvent(CSEventID.ServerUpdateMsg, evt =>{
			int type = evt.GetUserData<int>(0);
			if(type == 0)
			{
				int bit = evt.GetUserData<int>(1);
				newMail = bit;

				int bit2 = evt.GetUserData<int>(2);
				// Only exactly 1 becomes true; 2 or -1 give false.
				mallUpdate = bit2 == 1 ? true : false;

				int bit3 = evt.GetUserData<int>(3);
				drawCardUpdate = bit3 == 1 ? true : false;

				int finishTimeNum = evt.GetUserData<int>(4);
				finishCulNum = finishTimeNum;
			}

		});
		
		mObserver.RegisterEvent(CSEventID.Ret_ReqUserNoticeGet, evt =>{if(Ret_ReqUserNoticeGet != null) Ret_ReqUserNoticeGet(evt);});
		
	}
	
	/// <summary>
	/// Lets code holding the manager pass it wherever an ObserverBase is required, by returning
	/// mObserver. A null manager throws a NullReferenceException here.
	/// </summary>
	public static implicit operator ObserverBase(UIEventManager ui)
	{
		return ui.mObserver;
	}
}
