/*
 * Runs the activity screen: the chapter catalogue pane and the content book pane behind it. Show
 * registers the server event handlers, refreshes the action-point label and requests the section
 * list. When the reply arrives, UpdateActivitySectionList fills the catalogue and plays it in.
 * Picking a chapter copies its data onto the content pane and curls over to it; the return button
 * is then rewired so it leads back to the catalogue. Tapping a section passes through checks on
 * action points, entry count, team and card count before a battle is requested. When the
 * battle-entry reply succeeds, the whole pane is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivityPane : UIPane
{
	private const string path = "GUI2.0/Prefabs/MissionSystem/Activity/ActivityPane";
	private SlidingLabelControl mSlidingLabelCom;
	private UILabel mActionPointLabel;
	private ActivityCataloguePane mActivityCataloguePane;
	private ActivityContentPane mActivityContentPane;

	/// <summary>
	/// Chooses which transition ShowAndPlay runs.
	/// </summary>
	private enum PlayMode
	{
		StartDailyActivity,
		StartCatalogue,
		CatalogueToDailyActivity,
		DailyActivityToCatalogue
	};
	
	public ActivityPane():base(path)
	{
		mSlidingLabelCom = bottomLeftTweenTf.FindChild("Panel1").GetComponent<SlidingLabelControl>();
		
		// Handlers are registered before any request is sent, so the replies reach this pane.
		InitEvent();
		
		mActivityContentPane = new ActivityContentPane();
		mActivityContentPane.clickAction = (GameObject go) => {
			PageCurlContents pageCurlContents = go.GetComponent<PageCurlContents>();
			Item_Activity item_Activity = go.GetComponent<Item_Activity>();
			// If action points are short, the player is offered a purchase, with BuyActionPoint as
			// the message box callback.
			if (PlayerController.Instance.ActionPoint < item_Activity.ActionPointCost){	//活动力不足
				MessageBox.ShowMessage(string.Empty, 
				                       Localization.instance.Get("m_ActionPointNotEnough"), 
				                       BuyActionPoint);
				// Every refused tap sets enableClickAction back to true so the item accepts
				// another tap; the path that starts combat does not.
				pageCurlContents.enableClickAction = true;
			}
			else {
				SectionLimitInfo sectionLimit = DBManager.Instance().GetSectionLimitInfo(item_Activity.SectionId);
				// A MaxEnterCnt of 0, or missing limit info, means there is no entry limit.
				if (sectionLimit != null && sectionLimit.MaxEnterCnt != 0 && 
				    sectionLimit.HasEnterCnt >= sectionLimit.MaxEnterCnt){
					MessageBox.ShowMessage(Localization.instance.Get("m_EnterTimeLimit"));
					pageCurlContents.enableClickAction = true;
				}
				else {
					// The editing formation is reset to the default first, so CanEnterBattle
					// checks the default formation.
					RoleStanceInfo.Instance().EditingFmtIndex = RoleStanceInfo.Instance().DefaultFmtIndex;
					if (RoleStanceInfo.Instance().CanEnterBattle() == false){
						MessageBox.ShowWarningMessage(Localization.instance.Get("m_NoRoleInTeam"));
						pageCurlContents.enableClickAction = true;
					}
					else if (PlayerController.Instance.CardNum > PlayerController.Instance.MaxCardNum){
						ExceedMessageBox exceedMessageBox = ExceedMessageBox.CreateInstance();
						exceedMessageBox.backAction = null;
						// The exceed box can hide this pane through this callback.
						exceedMessageBox.hidePrePaneAction = () => {
							Hide();
						};
						exceedMessageBox.Show();
						pageCurlContents.enableClickAction = true;
					}
					else {
						// The pane hides at once, and the battle request waits AnimationTime in
						// CoBeginActivityCombat.
						Hide();
						UICoroutineManager.Instance().StartCoroutine(CoBeginActivityCombat(go, item_Activity.SectionId));
					}
				}
			}
		};
		
		mActivityCataloguePane = new ActivityCataloguePane();
		mActivityCataloguePane.showActivityContentPaneAction = (GameObject go) => {
			Item_ActivityCatalogue item = go.GetComponent<Item_ActivityCatalogue>();
			// The chapter's sections, id and name must be on the content pane before the
			// transition, because ActivityContentPane.Show reads them. The name comes through the
			// Item_ActivityCatalogue.name property.
			mActivityContentPane.activitySections = DBManager.Instance().GetActivityChapterSectionList(item.chapterId);
			mActivityContentPane.chapterId = item.chapterId;
			mActivityContentPane.chapterName = item.name;
			UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.CatalogueToDailyActivity));
		};
		
		mActionPointLabel = bottomRightTweenTf.FindChild("Button2/Label1").GetComponent<UILabel>();
		
		// Bottom-right Button1 opens the action-point purchase.
		UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = BuyActionPoint;
	}
	
	void InitEvent()
	{
		// Assigning these slots replaces whatever handler they held, which is why Show calls this
		// again.
		UIEventManager.Instance().UpdateActivitySectionList = UpdateActivitySectionList;
		UIEventManager.Instance().Ret_UserPayFunction = Ret_UserPayFunction;
		UIEventManager.Instance().OnEnterBattleField = OnEnterBattleField;
	}
	
	void UpdateActivitySectionList(CSEvent evt)
	{
		Loading.Instance().Hide();
		// User data 0 is the status code, where 0 means success; user data 3 holds the marquee
		// text.
		int state = evt.GetUserData<int>(0);	//index=0
		if (state == 0)
		{
			mActivityCataloguePane.activityChapterList = DBManager.Instance().mActivityChapterList;
			string strMarquee = evt.GetUserData<string>(3);	//index=3
			mSlidingLabelCom.Init(strMarquee);
		}
		else
		{
			// On error the dialog is shown, but the pane and catalogue are still shown below.
			ErrorCode.Instance().ShowErrorDialog(state);
		}
		
		base.Show();
		UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.StartCatalogue));
	}
	
	void Ret_UserPayFunction(CSEvent evt)
	{
		// Replies are handled only while the pane is active, since the handlers stay registered
		// after it hides.
		if (go_pane.active){
			Loading.Instance().Hide();
			int state = evt.GetUserData<int>(0);
			if (state == 0){
				MessageBox.ShowMessage(string.Format(Localization.instance.Get("_BuyActionPointSuccess"), PlayerController.Instance.ActionPoint));
				// The count is red at 0 and white otherwise; "[-]" ends the colour, so the "/max"
				// part keeps the default colour.
				mActionPointLabel.text = (PlayerController.Instance.ActionPoint == 0 ? UIInfo.LabelColorRed : UIInfo.LabelColorWhite) + 
					string.Format("{0}[-]/{1}", PlayerController.Instance.ActionPoint, PlayerController.Instance.MaxActionPoint);
			}
			else{
				ErrorCode.Instance().ShowErrorDialog(state);
			}
		}
	}
	
	void OnEnterBattleField(CSEvent evt)
	{
		if (go_pane.active){
			int state = evt.GetUserData<int>(0);	//index=0
			if (state != 0){
				ErrorCode.Instance().ShowErrorDialog(state);
				return;
			}
			// A successful battle entry destroys this pane and both child panes.
			HideAndClean();
		}
	}
	
	IEnumerator CoBeginActivityCombat(GameObject go, int secId)
	{
		// Waits AnimationTime so the hide can play before the battle request goes out.
		yield return new WaitForSeconds(AnimationTime);
		MenuState.Instance.ReqBattleEnemy(BatType.PVE_ACTVITY, secId);
	}
	
	private void BuyActionPoint(GameObject go)
	{
		List<mc_pay_function> payFunc = null;
		
		// If no BUY_ACTION_POINT pay function is found, nothing happens.
		if (DBManager.Instance().FindPayFuncByType(PayFuncType.BUY_ACTION_POINT, out payFunc)){
		
			if (PlayerController.Instance.ActionPoint >= PlayerController.Instance.MaxActionPoint){
				MessageBox.ShowMessage(Localization.instance.Get("m_ActionPointFull"));
				return;
			}
			{
				MessageBox messageBox = new MessageBox(MessageBox.DialogResult.OKCancel);
				messageBox.SetTitle(Localization.instance.Get("m_BuyActionPoint"));
				
				// Only the first pay function entry is used. A pay_type other than 0-2 leaves the
				// dialog message unset.
				switch (payFunc[0].pay_type){
				case 0:	//钻石
					messageBox.SetMessage(string.Format(Localization.instance.Get("_AddActionPoint_Crystal"), payFunc[0].price));
					break;
				case 1:	//金币
					messageBox.SetMessage(string.Format(Localization.instance.Get("_AddActionPoint_Gold"), payFunc[0].price));
					break;
				case 2:	//声望
					messageBox.SetMessage(string.Format(Localization.instance.Get("_AddActionPoint_Reputation"), payFunc[0].price));
					break;
				}
				
				messageBox.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, 
				                          (GameObject btn) => {
					Loading.Instance().Show();
					// Buys one unit; the result comes back through Ret_UserPayFunction.
					PlayerController.Instance.ReqMallPayFunction(payFunc[0].id, 1, PayFuncType.BUY_ACTION_POINT);
				});
				messageBox.Show();
				return;
			}
		}
	}
	
	public override void Show()
	{
		InitEvent();
		mActionPointLabel.text = (PlayerController.Instance.ActionPoint == 0 ? UIInfo.LabelColorRed : UIInfo.LabelColorWhite) + 
			string.Format("{0}[-]/{1}", PlayerController.Instance.ActionPoint, PlayerController.Instance.MaxActionPoint);
		
		Loading.Instance().Show();
		// The reply runs UpdateActivitySectionList, which hides the loading indicator and shows
		// the pane.
		PlayerController.Instance.ReqActivitySectionList();
	}
	
	public override void Hide()
	{
		mActivityCataloguePane.Hide();
		mActivityContentPane.Hide();
		base.Hide();
	}
	
	public override void HideAndClean()
	{
		mActivityCataloguePane.Hide();
		mActivityCataloguePane.HideAndClean();
		mActivityContentPane.HideAndClean();
		base.HideAndClean();
	}
	
	IEnumerator ShowAndPlay(PlayMode playMode)
	{
		switch (playMode){
		case PlayMode.StartCatalogue:
			// Start modes wait AnimationTime before the child pane appears.
			yield return new WaitForSeconds(AnimationTime);
			mActivityCataloguePane.Show();
			ResetReturnCallback();
			break;
		case PlayMode.StartDailyActivity:
			yield return new WaitForSeconds(AnimationTime);
			mActivityContentPane.Show();
			break;
		case PlayMode.CatalogueToDailyActivity:
			mActivityCataloguePane.Hide();
			// The return button is rewired only after the curl and Show have finished.
			yield return UICoroutineManager.Instance().StartCoroutine(mActivityContentPane.PlayThenShow());
			SetReturnDailyActivityToCatalogueAction();
			break;
		case PlayMode.DailyActivityToCatalogue:
			yield return UICoroutineManager.Instance().StartCoroutine(mActivityContentPane.PlayThenHide());
			mActivityCataloguePane.Show();
			ResetReturnCallback();
			break;
		}
	}
	
	public void SetReturnDailyActivityToCatalogueAction()
	{
		// While the content book is up, bottom-left Button1 goes back to the catalogue instead of
		// leaving the screen.
		UIEventListener.Get(bottomLeftTweenTf.FindChild("Button1").gameObject).onClick = DailyActivitySwitchToCataloguePane;
	}
	
	public void ResetReturnCallback()
	{
		// Gives the button back its returnFunction handler through SetReturnAndCleanCallback.
		SetReturnAndCleanCallback(returnFunction);
	}
	
	public void DailyActivitySwitchToCataloguePane(GameObject go)
	{
		UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.DailyActivityToCatalogue));
	}
	
	public void SwitchToDailyActivityPane()
	{
		UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.CatalogueToDailyActivity));
	}
}
