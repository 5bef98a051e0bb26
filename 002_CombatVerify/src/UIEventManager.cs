using UnityEngine;



/// <summary>
/// Receives server-reply events through its own observer and forwards each to the matching public
/// handler field that a screen assigns.
/// </summary>
public class UIEventManager : MonoBehaviour
{
	private static UIEventManager instance;
	public int newMail = 0;
	public bool mallUpdate = false;
	public bool drawCardUpdate = false;
	public int finishCulNum = 0;
	private ObserverBase mObserver = new ObserverBase();

    /// <summary>
    /// Every handler below is invoked without a null check. When an event arrives while its field
    /// is unassigned, the lambda throws a NullReferenceException.
    /// </summary>
    public ObserverBase.EventHandleFunction Ret_BugReport;
    public ObserverBase.EventHandleFunction Ret_SetDefFmtIdx;
    
    public ObserverBase.EventHandleFunction OnInitChapterProgress;
    public ObserverBase.EventHandleFunction UnlockNewSection;
	public ObserverBase.EventHandleFunction Ret_UserPayFunction;
	public ObserverBase.EventHandleFunction OnEnterBattleField;
	public ObserverBase.EventHandleFunction Ret_UserTakeChapterAwards; 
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
	/// Registration runs in the constructor, which Unity calls when AddComponent creates the
	/// component, so all events are wired before Instance() returns.
	/// </summary>
	public UIEventManager()
	{
		InitObserver();
	}
	
	/// <summary>
	/// Created on demand as a persistent GameObject so that handlers and counters survive scene
	/// loads. Use this method, not AddComponent, to keep a single instance.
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
		// Registers this object under the key "UIEventManager"; the implicit conversion below
		// supplies the observer that actually receives the events.
		PlayerController.Instance.AddObserver("UIEventManager", this);

		// Each lambda reads the field at dispatch time, so screens can reassign a handler later
		// without registering again.
		mObserver.RegisterEvent(CSEventID.InitChapterProgress, evt =>{OnInitChapterProgress(evt);});
		mObserver.RegisterEvent(CSEventID.SectionUnlock, evt =>{UnlockNewSection(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserPayFunction, evt =>{Ret_UserPayFunction(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserTakeChapterAwards, evt =>{Ret_UserTakeChapterAwards(evt);});
		mObserver.RegisterEvent(CSEventID.OnEnterBattleField, evt =>{OnEnterBattleField(evt);});
		mObserver.RegisterEvent(CSEventID.UpdatePvpInfo, evt =>{Ret_ReqPvpInfo(evt);});
		mObserver.RegisterEvent(CSEventID.UpdateActivitySectionList, evt =>{this.UpdateActivitySectionList(evt);});

		mObserver.RegisterEvent(CSEventID.Ret_NoticeListGet, evt =>{Ret_NoticeListGet(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserPayDrawCard, evt =>{Ret_UserPayDrawCard(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMallInfoGet, evt =>{Ret_UserMallInfoGet(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserPayPackage, evt =>{Ret_UserPayPackage(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ConsumeGiftCode, evt =>{Ret_ConsumeGiftCode(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailSendInvite, evt =>{Ret_UserMailSendInvite(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserGetSNSList, evt =>{Ret_UserGetSNSList(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserSaveSNSInfo, evt =>{Ret_UserSaveSNSInfo(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserFriendsGetByUser, evt =>{Ret_UserFriendsGetByUser(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserFriendsDelete, evt =>{Ret_UserFriendsDelete(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailSend, evt =>{Ret_UserMailSend(evt);});
		mObserver.RegisterEvent(CSEventID.GetFriendInviteRwd, evt =>{GetFriendInviteRwd(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailGetByUser, evt =>{Ret_UserMailGetByUser(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailDelete, evt =>{Ret_UserMailDelete(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserFriendAdd, evt =>{Ret_UserFriendAdd(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailReceive, evt =>{Ret_UserMailReceive(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserMailDeleteAll, evt =>{Ret_UserMailDeleteAll(evt);});
		mObserver.RegisterEvent(CSEventID.RefreshRecommondFriend, evt =>{RefreshRecommondFriend(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserGetSNSMessage, evt =>{Ret_UserGetSNSMessage(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserGetSNSAward, evt =>{Ret_UserGetSNSAward(evt);});
		mObserver.RegisterEvent(CSEventID.DrawCardStart, evt =>{OnDrawCardStart(evt);});
		mObserver.RegisterEvent(CSEventID.DrawCardEnd, evt =>{OnDrawCardEnd(evt);});
		mObserver.RegisterEvent(CSEventID.UpdateFriendHelpList, evt =>{Ret_ReqFriendHelpList(evt);});
        
		mObserver.RegisterEvent(CSEventID.Ret_UserSellCard, evt =>{Ret_UserSellCard(evt);});	
		mObserver.RegisterEvent(CSEventID.Ret_UserCardCompose, evt =>{Ret_UserCardCompose(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_PropertyItemList, evt =>{Ret_PropertyItemList(evt);});
		
		mObserver.RegisterEvent(CSEventID.Ret_BuyPropertyItem, evt =>{Ret_BuyPropertyItem(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UsePropertyItem, evt =>{Ret_UsePropertyItem(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_UserCardUpgrade, evt =>{Ret_UserCardUpgrade(evt);});
		mObserver.RegisterEvent(CSEventID.InitUserInfo, evt =>{OnInitUserInfo(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_SetDefFmtIdx, evt =>{Ret_SetDefFmtIdx(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_BugReport, evt =>{Ret_BugReport(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_AutoEquip, evt =>{Ret_AutoEquip(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_AutoEquipTreasure, evt =>{Ret_AutoEquipTreasure(evt);});
		
		mObserver.RegisterEvent(CSEventID.Ret_ReqPrestigeShopList, evt =>{Ret_ReqPrestigeShopList(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqPrestigeShopBuy, evt =>{Ret_ReqPrestigeShopBuy(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqPrestigeShopRefresh, evt =>{Ret_ReqPrestigeShopRefresh(evt);});
        
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsGetCulCards, evt =>{Ret_ReqCardsGetCulCards(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsStartCulCard, evt =>{Ret_ReqCardsStartCulCard(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsCancelCulCard, evt =>{Ret_ReqCardsCancelCulCard(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardspayforCulCD, evt =>{Ret_ReqCardspayforCulCD(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsfinishCulCard, evt =>{Ret_ReqCardsfinishCulCard(evt);});
		mObserver.RegisterEvent(CSEventID.Ret_ReqCardsaddCulSlot, evt =>{Ret_ReqCardsaddCulSlot(evt);});
		
		// The only event handled in place: it caches status flags that screens poll instead of
		// subscribing. Slot 0 is a type; only type 0 is read. Slots 1–4 give the new-mail count,
		// the mall flag (1 = true), the draw-card flag (1 = true) and the finished training count.
		mObserver.RegisterEvent(CSEventID.ServerUpdateMsg, evt =>{
			int type = evt.GetUserData<int>(0);
			if(type == 0)
			{
				int bit = evt.GetUserData<int>(1);
				newMail = bit;

				int bit2 = evt.GetUserData<int>(2);
				mallUpdate = bit2 == 1 ? true : false;

				int bit3 = evt.GetUserData<int>(3);
				drawCardUpdate = bit3 == 1 ? true : false;

				int finishTimeNum = evt.GetUserData<int>(4);
				finishCulNum = finishTimeNum;
			}

		});
		
		mObserver.RegisterEvent(CSEventID.Ret_ReqUserNoticeGet, evt =>{Ret_ReqUserNoticeGet(evt);});
		
	}
	
	/// <summary>
	/// Lets this manager be passed wherever an ObserverBase is expected, which is how it is handed
	/// to PlayerController.
	/// </summary>
	public static implicit operator ObserverBase(UIEventManager ui)
	{
		return ui.mObserver;
	}
}
