/*
 * The game's main screen, kept as a singleton. The constructor wires four bottom tabs to a
 * swipeable page panel in both directions and routes every child button to ShowChildPane. It also
 * installs corner-mark callbacks that show counts or play animations from player and event state.
 * InitPanes must run after Instance and before the chapter or config panes are used, because it
 * creates them. activePane records which pane is on screen: ShowChildPane hides the main pane,
 * waits for its animation, then builds the chosen child pane with Show as its return callback.
 * Show uses backToPane to reopen a pane after combat instead of the main screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 游戏主界面.包含左桥左按钮，右下角的头像和点击后的头像详细信息等
/// </summary>
public class MainPane : UIPane {
	private const string path = "GUI2.0/Prefabs/MainPane";
	private static MainPane instance = null;
	/// <summary>
	/// Pane currently on screen. The config callback and ShowSectionPaneFromCompose read it to
	/// decide what to hide.
	/// </summary>
	private UIPane activePane;
	private AdventurePane chapterPane;
	private ConfigPane configPane;
	private UIPagePanel mPagePanel = null;
	/// <summary>
	/// Set elsewhere before Show to return to a specific pane. Show resets it to None in the
	/// Chapter, Arena and Activity branches.
	/// </summary>
	public BackToUIPanel backToPane = BackToUIPanel.None;

	/// <summary>
	/// Limits the login notice to the first plain Show, and only when no guide is active.
	/// </summary>
	bool mIsFirst = true;

	private MainPane() : base(path) {
		#region 4 个主标签相关(按钮事件由UIPagePanel内置的方法产生)
		mPagePanel = centerTweenTf.FindChild("Panel1").GetComponent<UIPagePanel>();
		// After a swipe, selects the tab that matches the page. Page indices are 0-based and
		// button names 1-based, so page index 2 selects Button3.
		mPagePanel.onDragFinished = () => {
			bottomTweenTf.FindChild("Button"+(mPagePanel.currentPageIndex+1)).GetComponent<TabControl>().Set();
		};
		//底部tab添加点击事件响应
		UnityEngine.Transform pageTrans = centerTweenTf.FindChild("Panel1").GetChild(0);
		// Maps ButtonN to page N-1, then snaps the panel to it. On an unknown name it logs and
		// snaps to the unchanged index.
		UIEventListener.VoidDelegate tabClickAction = (GameObject go) => {
			switch(go.name)
			{
			case "Button1":
				mPagePanel.currentPageIndex = 0;
				break;
			case "Button2":
				mPagePanel.currentPageIndex = 1;
				break;
			case "Button3":
				mPagePanel.currentPageIndex = 2;
				break;
			case "Button4":
				mPagePanel.currentPageIndex = 3;
				break;
			default:
				Debug.LogError("error");
				break;
			}
			mPagePanel.RestrictToPage(mPagePanel.currentPageIndex, false);
		};
		bottomTweenTf.FindChild("Button1").GetComponent<TabControl>().onClick = tabClickAction;
		bottomTweenTf.FindChild("Button2").GetComponent<TabControl>().onClick = tabClickAction;
		bottomTweenTf.FindChild("Button3").GetComponent<TabControl>().onClick = tabClickAction;
		bottomTweenTf.FindChild("Button4").GetComponent<TabControl>().onClick = tabClickAction;
		#endregion

		Transform page1Trans = pageTrans.transform.FindChild("Page1");
		Transform page2Trans = pageTrans.transform.FindChild("Page2");
		Transform page3Trans = pageTrans.transform.FindChild("Page3");
		Transform page4Trans = pageTrans.transform.FindChild("Page4");
        #region 4个子标签的图标透明处理
        //4个子标签的透明处理
        for(int i = pageTrans.childCount; i > 0; i--){
			Transform trans = pageTrans.transform.GetChild(i-1);
			for(int j = trans.childCount; j > 0; j--){
				TweenColor.Begin(trans.GetChild(j-1).gameObject, 0.2f, i-1==1 ? new Color(1f, 1f, 1f, 1f) :  new Color(1f, 1f, 1f, 0.5f));
			}
		}
		#endregion

		#region 子标签里边按钮点击事件添加
		// Some buttons use a plain click listener and others a StepOpenControl action, but all
		// reach ShowChildPane. That method dispatches on the GameObject name, so the names here
		// must match its switch cases.
		UIEventListener.Get(page1Trans.FindChild("Button12").gameObject).onClick = ShowChildPane;
		page1Trans.FindChild("Button13").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		UIEventListener.Get(page1Trans.FindChild("Button14").gameObject).onClick = ShowChildPane;
		UIEventListener.Get(page1Trans.FindChild("Button15").gameObject).onClick = ShowChildPane;

		UIEventListener.Get(page2Trans.FindChild("Button21").gameObject).onClick = ShowChildPane;
		page2Trans.FindChild("Button22").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		page2Trans.FindChild("Button23").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		page3Trans.FindChild("Button31").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		page3Trans.FindChild("Button32").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		page3Trans.FindChild("Button33").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		UIEventListener.Get(page3Trans.FindChild("Button34").gameObject).onClick = ShowChildPane;
		page3Trans.FindChild("Button35").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		page4Trans.FindChild("Button41").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		page4Trans.FindChild("Button42").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		page4Trans.FindChild("Button43").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		page4Trans.FindChild("Button44").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		page4Trans.FindChild("Button45").GetComponent<StepOpenControl>().clickAction = ShowChildPane;
		#endregion

		#region 子标签角标和开启按钮点击事件
		#region 商店
		CornerMarkControl shopCom = centerTweenTf.FindChild("Panel1/Pages/Page1/Button12/CornerMark").GetComponent<CornerMarkControl>();
		// Shows or hides the shop mark by scaling it to one or to UIInfo.closeToZero rather than
		// deactivating it. The active flag mirrors the choice.
		shopCom.updateLabelValueAction = (Transform trans) => {
			if (UIEventManager.Instance().mallUpdate)
			{
				trans.localScale = Vector3.one;
				shopCom.active = true;
			}
			else
			{
				trans.localScale = UIInfo.closeToZero;
				shopCom.active = false;
			}
		};

		CornerMarkControl propNumCom = centerTweenTf.FindChild("Panel1/Pages/Page1/Button15").GetComponent<CornerMarkControl>();
		// This control sits on the button itself, so trans is the button and the mark is found as
		// its child. Counts over 99 read "99+", so 150 shows "99+".
		propNumCom.updateLabelValueAction = (Transform trans) => {
			int count = UIInfo.Instance().newPropNum;
			Transform mark = trans.FindChild("CornerMark");
			if(count > 0){
				mark.FindChild("Label").GetComponent<UILabel>().text = count > 99 ? "99+" : count.ToString();
				mark.localScale = UnityEngine.Vector3.one;
				propNumCom.active = true;
			}
			else{
				mark.localScale = UIInfo.closeToZero;
				propNumCom.active = false;
			}
		};
		// Clicking clears the new-item counter so the next update hides the mark.
		propNumCom.clickAction = delegate() {
			UIInfo.Instance().newPropNum = 0;
			propNumCom.active = false;
		};
		#endregion

		#region 闯关
		CornerMarkControl energyCom = centerTweenTf.FindChild("Panel1/Pages/Page2/Button21/CornerMark").GetComponent<CornerMarkControl>();
		// The energy label is always shown. Its animation components play only while energy is at
		// or above the maximum, otherwise they stop.
		energyCom.updateLabelValueAction = (Transform trans) => {
			GokitCtrlBase[] gokitBases = trans.GetComponents<GokitCtrlBase>();
			trans.FindChild("Label").GetComponent<UILabel>().text = PlayerController.Instance.Energy > 99 ? "99+" : PlayerController.Instance.Energy.ToString();
			if(PlayerController.Instance.Energy >= PlayerController.Instance.MaxEnergy){
				foreach(GokitCtrlBase tmpGokit in gokitBases){
					tmpGokit.Play();
				}
			}
			else{
				foreach(GokitCtrlBase tmpGokit in gokitBases){
					tmpGokit.Stop();
				}
			}
		};

		CornerMarkControl pvpTokenCom = centerTweenTf.FindChild("Panel1/Pages/Page2/Button22/CornerMark").GetComponent<CornerMarkControl>();
		pvpTokenCom.updateLabelValueAction = (Transform trans) => {
			GokitCtrlBase[] gokitBases = trans.GetComponents<GokitCtrlBase>();
			trans.FindChild("Label").GetComponent<UILabel>().text = PlayerController.Instance.PvpToken > 99 ? "99+" : PlayerController.Instance.PvpToken.ToString();
			// Like energy, but the animation also requires the parent StepOpenControl to have
			// events enabled.
			if(PlayerController.Instance.PvpToken >= PlayerController.Instance.MaxPvpToken && trans.parent.GetComponent<StepOpenControl>().enableEvent){
				foreach(GokitCtrlBase tmpGokit in gokitBases){
					tmpGokit.Play();
				}
			}
			else{
				foreach(GokitCtrlBase tmpGokit in gokitBases){
					tmpGokit.Stop();
				}
			}
		};

		CornerMarkControl actionPointCom = centerTweenTf.FindChild("Panel1/Pages/Page2/Button23/CornerMark").GetComponent<CornerMarkControl>();
		actionPointCom.updateLabelValueAction = (Transform trans) => {
			GokitCtrlBase[] gokitBases = trans.GetComponents<GokitCtrlBase>();
			trans.FindChild("Label").GetComponent<UILabel>().text = PlayerController.Instance.ActionPoint > 99 ? "99+" : PlayerController.Instance.ActionPoint.ToString();
			// Same rule as the PvP mark, applied to action points.
			if(PlayerController.Instance.ActionPoint >= PlayerController.Instance.MaxActionPoint && trans.parent.GetComponent<StepOpenControl>().enableEvent){
				foreach(GokitCtrlBase tmpGokit in gokitBases){
					tmpGokit.Play();
				}
			}
			else{
				foreach(GokitCtrlBase tmpGokit in gokitBases){
					tmpGokit.Stop();
				}
			}
		};
		#endregion

		#region 合成
		CornerMarkControl composeCom = centerTweenTf.FindChild("Panel1/Pages/Page3/Button33").GetComponent<CornerMarkControl>();
		composeCom.updateLabelValueAction = (Transform trans) => {
			if(CardsInfo.haveNewComposeFormula)
			{
				trans.FindChild("CornerMark").localScale = Vector3.one;
				composeCom.active = true;
			}
			else
			{
				trans.FindChild("CornerMark").localScale = UIInfo.closeToZero;
				composeCom.active = false;
			}
		};
		// Clicking consumes the new-formula flag, so the mark stays hidden until something sets it
		// again.
		composeCom.clickAction = () => {
			CardsInfo.haveNewComposeFormula = false;
			composeCom.active = false;
		};
		#endregion

		#region 义井宝箱
		CornerMarkControl magicBoxCom = centerTweenTf.FindChild("Panel1/Pages/Page3/Button35/CornerMark").GetComponent<CornerMarkControl>();
		// When there is nothing to collect, the mark is hidden and its label reset to "0".
		magicBoxCom.updateLabelValueAction = (Transform trans) => {
			int tmpInt = UIEventManager.Instance().finishCulNum;
			if(tmpInt > 0){
				trans.localScale = UnityEngine.Vector3.one;
				trans.FindChild("Label").GetComponent<UILabel>().text = tmpInt > 99 ? "99+" : tmpInt.ToString();
				magicBoxCom.active = true;
			}
			else{
				trans.localScale = UIInfo.closeToZero;
				trans.FindChild("Label").GetComponent<UILabel>().text = "0";
				magicBoxCom.active = false;
			}
		};
		#endregion //end 义井宝箱

		#region 邮件
		CornerMarkControl mailCom = centerTweenTf.FindChild("Panel1/Pages/Page4/Button44").GetComponent<CornerMarkControl>();
		mailCom.updateLabelValueAction = (Transform trans) => {
			Transform mark = trans.FindChild("CornerMark");
			int count = UIEventManager.Instance().newMail;
			if(count > 0){
				mark.localScale = UnityEngine.Vector3.one;
				mark.FindChild("Label").GetComponent<UILabel>().text = count > 99 ? "99+" : count.ToString();
				mailCom.active = true;
			}
			else{
				mark.localScale = UIInfo.closeToZero;
				mailCom.active = false;
			}
		};
		// Opening mail zeroes the unread count held by UIEventManager.
		mailCom.clickAction = () => {
			UIEventManager.Instance().newMail = 0;
			mailCom.active = false;
		};
		#endregion //end 邮件
		
		#region 卡牌库
		CornerMarkControl cardStoreCom = centerTweenTf.FindChild("Panel1/Pages/Page3/Button34/CornerMark").GetComponent<CornerMarkControl>();
		// Scales cardStoreCom's own transform rather than trans. The mark and its animation appear
		// once the card count reaches the maximum.
		cardStoreCom.updateLabelValueAction = (Transform trans) => {
			GokitCtrlBase[] gokitBases = trans.GetComponents<GokitCtrlBase>();
			if(PlayerController.Instance.CardNum >= PlayerController.Instance.MaxCardNum){
				cardStoreCom.active = true;
				cardStoreCom.transform.localScale = UnityEngine.Vector3.one;
				foreach(GokitCtrlBase tmpGokit in gokitBases){
					tmpGokit.Play();
				}
			}
			else{
				cardStoreCom.active = false;
				cardStoreCom.transform.localScale = UIInfo.closeToZero;
				foreach(GokitCtrlBase tmpGokit in gokitBases){
					tmpGokit.Stop();
				}
			}
		};
		#endregion

		#endregion
	}
	
	/// <summary>
	/// Lazy singleton. The first call runs the full constructor, which needs the prefab and all the
	/// named children to exist.
	/// </summary>
	public static MainPane Instance() {
		if (instance == null)
		{
			instance = new MainPane();
		}
		return instance;
	}

	public void InitPanes() {
		chapterPane = new AdventurePane();
		// The adventure pane is kept for reuse and returns to the main screen through Show.
		chapterPane.SetReturnCallback(Show);//set callback
		UserInfoPane.Instance();
		configPane = new ConfigPane();
		// Returning from config makes the main pane active again, shows it and requests a
		// user-info update.
		configPane.SetReturnCallback((GameObject go) => {
			activePane = instance;
			Show();

			//load
			PlayerController.Instance.ReqUserInfoUpdate(null);
		});//set callback

		// Opens config unless it is already active, then hides the previous pane. The main and
		// chapter panes are only hidden because they are reused; other panes are created per visit
		// and are hidden and cleaned.
		UserInfoPane.Instance().SetConfigCallback((GameObject go) => {
			if(activePane != configPane)configPane.Show();

			if (activePane == this) {
				activePane.Hide();
			} else if (activePane == configPane) {
				//do nothing
			} else if(activePane == chapterPane) {
				chapterPane.Hide();
			} else{
				activePane.HideAndClean();
			}
			activePane = configPane;

		});//set callback
	}
	

	/// <summary>
	/// Hides the main pane first. The child pane is created in the coroutine once the hide
	/// animation has had time to run.
	/// </summary>
	void ShowChildPane(GameObject go) {
		Hide();
		UICoroutineManager.Instance().StartCoroutine(ShowChildPane(go.name));
	}

	IEnumerator ShowChildPane(string name) {
		// Waits AnimationTime so the child pane appears after the main pane's hide animation.
		yield return new WaitForSeconds(AnimationTime);
		#region switch
		switch (name) {
		case "Button12":
			ShopPane shopPane = new ShopPane();
			shopPane.SetReturnAndCleanCallback(Show);
			activePane = shopPane;
			break;
		case "Button13":
			DrawCardPane drawCardPane = new DrawCardPane();
			drawCardPane.SetReturnAndCleanCallback(Show);
			activePane = drawCardPane;
			break;
		case "Button14":
			LoginNoticePane mNoticePane = new LoginNoticePane();
			mNoticePane.SetReturnAndCleanCallback(Show);
			activePane = mNoticePane;
			break;
		case "Button15":
			PackagePane packagePane = new PackagePane();
			packagePane.SetReturnAndCleanCallback(Show);
			activePane = packagePane;
			break;
		// Reuses chapterPane, whose return callback InitPanes already set.
		case "Button21":	//已经add过，统一处理了
			activePane = chapterPane;
			break;
		case "Button22":
			ArenaPane arenaPane = new ArenaPane();
			arenaPane.SetReturnAndCleanCallback(Show);
			activePane = arenaPane;
			break;
		case "Button23":
			ActivityPane activityPane = new ActivityPane();
			activityPane.SetReturnAndCleanCallback(Show);
			activePane = activityPane;
			break;
		case "Button31":
			CombatSetPane combatSetPane = new CombatSetPane();
			combatSetPane.SetReturnAndCleanCallback(Show);
			activePane = combatSetPane;
			break;
		case "Button32":
			UpgradePane2 upgradePane = new UpgradePane2();
			upgradePane.SetReturnAndCleanCallback(Show);
			activePane = upgradePane;
			break;
		case "Button33":
			ComposePane2 composePane = new ComposePane2();
			composePane.SetReturnAndCleanCallback(Show);
			activePane = composePane;
			break;
		case "Button34":
			CardStorePane2 cardStorePane = new CardStorePane2();
			cardStorePane.SetReturnAndCleanCallback(Show);
			activePane = cardStorePane;
			break;
		case "Button35":
			MagicBoxPane magicBoxPane = new MagicBoxPane();
			magicBoxPane.SetReturnAndCleanCallback(Show);
			activePane = magicBoxPane;
			break;	
		case "Button41":
			AddFriendPane addFriendPane = new AddFriendPane();
			addFriendPane.SetReturnAndCleanCallback(Show);
			activePane = addFriendPane;
			break;
		case "Button42":
			FriendManagePane friendManagePane = new FriendManagePane();
			friendManagePane.SetReturnAndCleanCallback(Show);
			activePane = friendManagePane;
			break;
		case "Button43":
			SpreadPane spreadPane = new SpreadPane();
			spreadPane.SetReturnAndCleanCallback(Show);
			activePane = spreadPane;
			break;
		case "Button44":
			MailPane2 mailPane = new MailPane2();
			mailPane.SetReturnAndCleanCallback(Show);
			activePane = mailPane;
			break;
		case "Button45":
			SocialNetworkPane socialNetworkPane = new SocialNetworkPane();
			socialNetworkPane.SetReturnAndCleanCallback(Show);
			activePane = socialNetworkPane;
			break;
		default:
			break;
		}
		#endregion
		// Shows whichever pane the switch selected.
		activePane.Show();
	}

	public override void Show() {
		// The user info pane is shown on every Show, whatever backToPane says.
		UserInfoPane.Instance().Show();

		switch (backToPane) {
		case BackToUIPanel.None:
		{
				if (mIsFirst == true && GuideRouter.isActive == false)
				{
					LoginNoticePane pane = new LoginNoticePane();
					pane.SetReturnAndCleanCallback(UIEventListenerExtension.NullVoidDelegate);
					pane.Show();
					mIsFirst = false;
				}
				activePane = this;
				PreShow();
			break;
		}
		// Clears the flag before handing control to the chapter pane's combat-return path.
		case BackToUIPanel.ChapterPane:
			backToPane = BackToUIPanel.None;
			
			activePane = chapterPane;
			chapterPane.ReturnFormCombat();
			break;
		// Arena and activity get fresh instances that return to Show, then the flag is cleared.
		case BackToUIPanel.ArenaPane:
			{
				ArenaPane arenaPane = new ArenaPane();
				activePane = arenaPane;
				arenaPane.SetReturnAndCleanCallback(Show);
				arenaPane.Show();
				backToPane = BackToUIPanel.None;
				break;
			}
		case BackToUIPanel.ActivityPane:
			{
				ActivityPane activityPane = new ActivityPane();
				activePane = activityPane;
				activityPane.SetReturnAndCleanCallback(Show);
				activityPane.Show();
				backToPane = BackToUIPanel.None;
				break;
			}
		default:
			break;
		}
	}

	public override void Hide() {
		// Tells the SDK plugin to hide its floating button, passing the string "False"; PreShow
		// passes "True" to show it again.
		SeltenorSdk.CallPluginMethod(PluginMethod.ShowFloatButton, new string[1] { false.ToString() });
		base.Hide ();
	}

	protected override void PreShow() {
		SeltenorSdk.CallPluginMethod(PluginMethod.ShowFloatButton, new string[1] { true.ToString() });
		base.PreShow();
	}

	/// <summary>
	/// This overload skips backToPane routing and the user info pane. It marks the main pane active
	/// and runs PreShow after 0.08s.
	/// </summary>
	public override void Show(GameObject go) {
		activePane = this;
		UICoroutineManager.Instance().StartCoroutine(DelayShow());
	}

	IEnumerator DelayShow() {
		yield return new WaitForSeconds(0.08f);
		PreShow();
	}
	
	/// <summary>
	/// Opens the card store directly, bypassing the hide delay used by ShowChildPane.
	/// </summary>
	public void ShowCardStorePane() {
		CardStorePane2 cardStorePane = new CardStorePane2();
		cardStorePane.SetReturnAndCleanCallback(Show);
		activePane = cardStorePane;
		cardStorePane.Show();
	}

	public void ShowUpgradePane() {
		UpgradePane2 upgradePane = new UpgradePane2();
		upgradePane.SetReturnAndCleanCallback(Show);
		activePane = upgradePane;
		upgradePane.Show();
	}

	/// <summary>
	/// Cleans whatever pane is active and opens the given section inside the reused chapter pane.
	/// </summary>
	public void ShowSectionPaneFromCompose(int sectionId) {
		activePane.HideAndClean();
		activePane = chapterPane;
		chapterPane.ShowSectionPane( sectionId );
	}

}
