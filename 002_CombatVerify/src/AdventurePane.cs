/*
 * Runs the adventure screen, which switches between a chapter catalogue and a section list held as
 * two child panes. It also passes server replies for chapter progress, section unlocks, chapter
 * rewards, energy purchases and battle entry back into those panes. InitEvent registers the reply
 * handlers with UIEventManager, and every show path calls it again. Progress events set
 * lastSectionId and lastChapterId on both child panes, and the panes read them when shown;
 * UnlockNewSection also sets their State so the next show plays a reveal or a page flip.
 * ShowAndPlay runs the transitions as coroutines and rewires the bottom-left button so it steps
 * back from sections to the catalogue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31.GoKitLite;

public class AdventurePane : UIPane
{
	const string path = "GUI2.0/Prefabs/MissionSystem/AdventurePane";
	/// <summary>
	/// Set by UnlockNewSection when a section opens a new chapter; ReturnFormCombat reads it once
	/// to show the catalogue instead of the section list, then clears it.
	/// </summary>
	bool openNewChapter = false;
	
	/// <summary>
	/// Remembers which purchase BuyEnergy requested, so Ret_UserPayFunction can interpret the
	/// shared pay reply.
	/// </summary>
	PayFuncType mPayFunType;
	
	/// <summary>
	/// Selects what ShowAndPlay does: the Start modes wait AnimationTime and then show one child
	/// pane; the To modes first wait for the other child pane's PlayThenHide coroutine.
	/// </summary>
	enum PlayMode
	{
		StartCatalogue,
		StartSection,
		CatalogueToSection,
		SectionToCatalogue
	}
	
	CataloguePane mCataloguePane;
	SectionPane mSectionPane;
	UILabel mEnergyLabel;
	
	public AdventurePane() : base(path)
	{	
		InitEvent();
	
		mCataloguePane = new CataloguePane();
		mCataloguePane.showSectionPaneAction = SwitchToSectionPane;
		
		mSectionPane = new SectionPane();
		
		// Three-star chapter reward tap: if the reward was already taken, the page is made
		// clickable again and a warning is shown; otherwise a request is sent and
		// Ret_UserTakeChapterAwards handles the reply.
		mSectionPane.getThreeStarRewardAction = (GameObject go) =>
		{
			var sec = go.GetComponent<Item_Section>();
			
			// 已经领取
			if (PlayerController.Instance.HasTakenChpReward(sec.chapterId))
			{
				var pageContent = go.GetComponent<PageCurlContents>();
				pageContent.enableClickAction = true;
				
				MessageBox.ShowWarningMessage(Localization.instance.Get("m_HaveReceived"));
				return;
			}
			
			PlayerController.Instance.RequestTakeChapterAwards(go.GetComponent<Item_Section>().chapterId);
		};
		
		// Battle start tap. The checks run in order: energy, the per-section entry limit, a
		// fighter in the default formation, then card count over capacity. Each failure sets
		// enableClickAction back to true so the section can be tapped again, and returns without
		// entering battle.
		mSectionPane.beginCombatAction = (GameObject go) =>
		{
			var pageContent = go.GetComponent<PageCurlContents>();
			
			if (PlayerController.Instance.Energy < go.GetComponent<Item_Section>().energyNeeded)
			{
				MessageBox.ShowMessage(string.Empty, Localization.instance.Get("m_EnergyNotEnough"), BuyEnergy);
				pageContent.enableClickAction = true;
							
				return;
			}
			
			int secId = go.transform.GetComponent<Item_Section>().sectionId;
			
			SectionLimitInfo info = DBManager.Instance().GetSectionLimitInfo(secId);
			// A MaxEnterCnt of 0 means no limit; with HasEnterCnt 3 and MaxEnterCnt 3, entry is
			// refused.
			if (info != null && info.MaxEnterCnt != 0 && info.HasEnterCnt >= info.MaxEnterCnt)
			{
				MessageBox.ShowMessage(Localization.instance.Get("m_EnterTimeLimit"));
				pageContent.enableClickAction = true;
				return;
			}
			
			// The default formation is made the edited one before CanEnterBattle checks it.
			RoleStanceInfo.Instance().EditingFmtIndex = RoleStanceInfo.Instance().DefaultFmtIndex;
			if(!RoleStanceInfo.Instance().CanEnterBattle())
			{
				MessageBox.ShowWarningMessage(Localization.instance.Get("m_NoRoleInTeam"));
				pageContent.enableClickAction = true;
				return;
			}
			
			if (PlayerController.Instance.CardNum > PlayerController.Instance.MaxCardNum)
			{
				ExceedMessageBox box = ExceedMessageBox.CreateInstance();
				box.backAction = null;
				box.hidePrePaneAction = () => { Hide(); };
				box.Show();
				pageContent.enableClickAction = true;
				return;
			}
			
			
			// The pane is hidden first; CoBeginCombat then waits AnimationTime before it requests
			// the battle.
			Hide();
			UICoroutineManager.Instance().StartCoroutine(CoBeginCombat(go, secId));
			
		};
		
		mEnergyLabel = bottomRightTweenTf.FindChild("Button2/Label2").GetComponent<UILabel>();
		
		UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = (go) =>
		{
			BuyEnergy(go);
		};
	}
	
	void InitEvent()
	{
		UIEventManager.Instance().OnInitChapterProgress = OnInitChapterProgress;
		UIEventManager.Instance().Ret_UserPayFunction = Ret_UserPayFunction;
		UIEventManager.Instance().OnEnterBattleField = OnEnterBattleField;
		UIEventManager.Instance().UnlockNewSection = UnlockNewSection;
		UIEventManager.Instance().Ret_UserTakeChapterAwards = Ret_UserTakeChapterAwards;
	}
	
	public void Ret_UserTakeChapterAwards(CSEvent evt)
	{
		// Slot 0 holds a status code, 0 for success; any other value opens the error dialog, and
		// the reward list in slot 1 is not read.
		int state = evt.GetUserData<int>(0);
		if (state != 0)
		{
			ErrorCode.Instance().ShowErrorDialog(state);
			return;
		}
		
		List<DropItem> items = evt.GetUserData<List<DropItem>>(1);
		
		// The pane is hidden through the first callback, and the section list is reopened through
		// the last one via ShowSectionPane.
		DropPlayManager.Instance().ReceiveReward(items, 
			(go) =>
			{
				Hide();
			}, 
			0f,
			(go) =>
			{
				ShowSectionPane();
			});
	}
	
	public void UnlockNewSection(CSEvent evt)
	{
		mSectionPane.state = SectionPane.State.Normal;
		 
		int secId = evt.GetUserData<int>(0);
		UIInfo.Instance().CheckOpenNewFeature(mSectionPane.lastSectionId, secId);
		
		UIInfo.Instance().lastSectionId = secId;
		
		mSectionPane.lastSectionId = secId;
		
		// Section ids are split by 100: for 205, secIndex is 5 and chapterId below is 2.
		int secIndex = mSectionPane.lastSectionId % 100;
		
		mSectionPane.state = SectionPane.State.New;
		// Indices 4, 10, 16 and so on get Flip, and all other indices get New; for example, 5
		// gives (5 - 3) % 6 = 2, so New.
		if (secIndex > 3 && ((secIndex - 3) % 6 == 1))
		{
			mSectionPane.state = SectionPane.State.Flip;
		}
		
		int chapterId = mSectionPane.lastSectionId / 100;
		// Only a chapter one past the catalogue's last chapter counts as newly opened. Chapters 1,
		// 7, 13 and so on get Flip, which matches the six chapters per catalogue face, so chapter
		// 7 starts face 1.
		if ((chapterId) == (mCataloguePane.lastChapterId + 1))
		{
			UIInfo.Instance().SetLimits(chapterId);
			
			mCataloguePane.state = CataloguePane.State.New;
			if ((chapterId) % 6 == 1)
			{
				mCataloguePane.state = CataloguePane.State.Flip;
			}
			openNewChapter = true;
		}
		// Assigned in both branches, so the catalogue follows the chapter of the latest unlocked
		// section.
		mCataloguePane.lastChapterId = chapterId;
		Debug.Log("UnlockNewSection" + mSectionPane.lastSectionId);
	}
	
	void OnEnterBattleField(CSEvent evt)
	{
		Loading.Instance().Hide();
		// Loading is hidden before the status check, so it also goes away on failure.
		int state = evt.GetUserData<int>(0);
		if (state != 0)
		{
			ErrorCode.Instance().ShowErrorDialog(state);
			return;
		}
	}
	
	void Ret_UserPayFunction(CSEvent evt)
    {
		// buy energy
		if (go_pane.active)
		{
			// Acts only while the pane's root object is active, and only for the BUY_ENERGY case
			// of mPayFunType.
			Loading.Instance().Hide();
				
			int state = evt.GetUserData<int>(0);
			
			switch (mPayFunType)
			{
			case PayFuncType.BUY_ENERGY:
				if (state == 0)
				{
					MessageBox.ShowMessage(string.Format(Localization.instance.Get("_BuyEnergySuccess"), PlayerController.Instance.Energy));
					
					// Red prefix when energy is 0, white otherwise; [-] ends that colour, so
					// energy 5 of 100 shows as 5[-]/100 after the prefix.
					mEnergyLabel.text = ((PlayerController.Instance.Energy == 0) ? UIInfo.LabelColorRed : UIInfo.LabelColorWhite) +
							string.Format("{0}[-]/{1}", PlayerController.Instance.Energy, PlayerController.Instance.MaxEnergy);
				}
				else
				{
					ErrorCode.Instance().ShowErrorDialog(state);
				}
				break;
			}
		}
	}
	
	void OnInitChapterProgress(CSEvent evt)
	{
		// The reported last section sets both child panes: 305 gives chapterId 3 for the section
		// list and lastChapterId 3 for the catalogue.
		mSectionPane.lastSectionId = evt.GetUserData<int>(0);
		mSectionPane.chapterId = mSectionPane.lastSectionId / 100;
		
		mCataloguePane.lastChapterId = mSectionPane.lastSectionId / 100;
		
		UIInfo.Instance().lastSectionId = mSectionPane.lastSectionId;
		
		DB_SectionInfo data;
		if (DBManager.Instance().FindSectionData(mSectionPane.lastSectionId, out data))
		{
			// Limits are applied only when the section is found in the section table.
			UIInfo.Instance().SetLimits(data.chapter_id);
		}
		
		Hide();
	}
	
	IEnumerator CoBeginCombat(GameObject go, int secId)
	{
		yield return new WaitForSeconds(AnimationTime);
		
		MenuState.Instance.ReqBattleEnemy(BatType.PVE_ADVENTURE, secId);
	}
	
	public override void Show()
	{
		// Handlers are registered again and the return callback is reset before base.Show; the
		// catalogue opens after AnimationTime.
		InitEvent();
		ResetReturnCallback();
		base.Show();
		UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.StartCatalogue));
		mEnergyLabel.text = ((PlayerController.Instance.Energy == 0) ? UIInfo.LabelColorRed : UIInfo.LabelColorWhite) +
			string.Format("{0}[-]/{1}", PlayerController.Instance.Energy, PlayerController.Instance.MaxEnergy);
	}
	
	IEnumerator ShowAndPlay(PlayMode playMode)
	{
		switch (playMode)
		{
		case PlayMode.StartCatalogue:
			yield return new WaitForSeconds(AnimationTime);
			mCataloguePane.Show();
			ResetReturnCallback();
			break;
			
		case PlayMode.StartSection:
			yield return new WaitForSeconds(AnimationTime);
			mSectionPane.Show();
			SetReturnToCatalogueAction();
			break;
			
		case PlayMode.CatalogueToSection:
			// Waits until the catalogue has played its page curl and hidden itself before showing
			// the section list.
			yield return UICoroutineManager.Instance().StartCoroutine(mCataloguePane.PlayThenHide());
			
			mSectionPane.Show();
			SetReturnToCatalogueAction();
			break;
	
		
		case PlayMode.SectionToCatalogue:
			yield return UICoroutineManager.Instance().StartCoroutine(mSectionPane.PlayThenHide());
		
			mCataloguePane.Show();
			ResetReturnCallback();
			break;
		}
	}
	
	public void SetReturnToCatalogueAction()
	{
		// While the section list is shown, the bottom-left button returns to the catalogue instead
		// of running the base return function.
		UIEventListener.Get(bottomLeftTweenTf.FindChild("Button1").gameObject).onClick = SwitchToCataloguePane;
	}
	
	public void ResetReturnCallback()
	{
		// Restores the base return function that SetReturnToCatalogueAction replaced.
		SetReturnCallback(returnFunction);
	}
	
	public void SwitchToSectionPane(GameObject go)
	{
		// A null go keeps the chapter that the section pane already holds.
		if (go != null)
		{
			mSectionPane.chapterId = go.GetComponent<Item_Catalogue>().chapterId;
		}
		
		
		UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.CatalogueToSection));
	}
	
	/// <summary> 显示章节界面 章节界面前为进入章节正常模式 </summary>
	public void ShowSectionPane()
	{
		InitEvent();
		
		base.Show();
		
		UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.StartSection));
			
		
		mEnergyLabel.text = ((PlayerController.Instance.Energy == 0) ? UIInfo.LabelColorRed : UIInfo.LabelColorWhite) +
			string.Format("{0}[-]/{1}", PlayerController.Instance.Energy, PlayerController.Instance.MaxEnergy);
	}
	
	public void ShowSectionPane(int sectionId)
	{
		// Opens the section list at one section: the chapter is sectionId / 100, and State.GoTo is
		// set before showing.
		mSectionPane.chapterId = sectionId / 100;
		mSectionPane.sectionId = sectionId;
		mSectionPane.state = SectionPane.State.GoTo;
		
		InitEvent();
		
		base.Show();
		
		UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.StartSection));
			
		
		mEnergyLabel.text = ((PlayerController.Instance.Energy == 0) ? UIInfo.LabelColorRed : UIInfo.LabelColorWhite) +
			string.Format("{0}[-]/{1}", PlayerController.Instance.Energy, PlayerController.Instance.MaxEnergy);
	}
	
	public void ReturnFormCombat()
	{
		InitEvent();
		
		base.Show();
		
		mEnergyLabel.text = ((PlayerController.Instance.Energy == 0) ? UIInfo.LabelColorRed : UIInfo.LabelColorWhite) +
			string.Format("{0}[-]/{1}", PlayerController.Instance.Energy, PlayerController.Instance.MaxEnergy);
		
		// After a battle that unlocked a new chapter, the catalogue is shown once and the flag
		// cleared; otherwise the section list returns.
		if (openNewChapter)
		{
			UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.StartCatalogue));
			openNewChapter = false;
			return;
		}
		else
		{
			UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.StartSection));
		}
	}
	
	public void SwitchToCataloguePane(GameObject go)
	{
		UICoroutineManager.Instance().StartCoroutine(ShowAndPlay(PlayMode.SectionToCatalogue));
	}
	
	public override void Hide()
	{
		// Both child panes are hidden before the container itself.
		mCataloguePane.Hide();
		mSectionPane.Hide();
		
		base.Hide();
	}
	
	void BuyEnergy(GameObject go)
	{
		if (PlayerController.Instance.Energy == PlayerController.Instance.MaxEnergy)
		{
			MessageBox.ShowWarningMessage(Localization.instance.Get("m_EnergyFull"));
			return;
		}
		
		// Set before the dialog so that the reply is read as an energy purchase.
		mPayFunType = PayFuncType.BUY_ENERGY;
		
		List<mc_pay_function> func;
		// Only the first pay function entry is used; with no entry, or when AssetPayFunc returns
		// false, no dialog opens.
		if ( DBManager.Instance().FindPayFuncByType( PayFuncType.BUY_ENERGY, out func ) && func.Count > 0 ) 
		{
			if (!UIUtil.AssetPayFunc(func[0]))
			{
				return;
			}
			var buyMsgbox = new MessageBox( MessageBox.DialogResult.OKCancel );
			buyMsgbox.SetTitle(Localization.instance.Get("m_BuyEnergy"));
			// The price text depends on the currency; a pay_type outside these three leaves the
			// message unset.
			switch (func[0].pay_type)
			{
			case (int)PriceType.Crystal:
				buyMsgbox.SetMessage(string.Format(Localization.instance.Get("_AddEnergy_Crystal"), func[0].price));
				break;
			case (int)PriceType.Gold:
				buyMsgbox.SetMessage(string.Format(Localization.instance.Get("_AddEnergy_Gold"), func[0].price));
				break;
			case (int)PriceType.Reputation:
				buyMsgbox.SetMessage(string.Format(Localization.instance.Get("_AddEnergy_Reputation"), func[0].price));
				break;
			}	
			buyMsgbox.SetRightButton(Localization.instance.Get("Confirm" ),
									 MessageBox.Btn_bg.normal, 			 
									 btn =>
									 {
										// Confirm shows Loading and sends one purchase;
										// Ret_UserPayFunction hides Loading and refreshes the
										// energy label.
										Loading.Instance().Show();
										PlayerController.Instance.ReqMallPayFunction( func[0].id, 1, PayFuncType.BUY_ENERGY );
									 } );
			buyMsgbox.Show();
				
		}
	}
}
