/*
 * Upgrade screen with unit and equipment tabs, each showing a looping card page. Clicking a card
 * hides this pane and opens UpgradeCardPane2 for that card's timeId and baseId. Its return
 * callback reselects the tab recorded in state and reshows this pane. The description button hides
 * this pane and shows DescPane, whose return calls Show. HideAndClean cleans up the four child
 * panes before the base pane.
 */
using UnityEngine;

public class UpgradePane2 : UIPane {

	private const string path = "GUI2.0/Prefabs/CardSystem/UpgradePane";

	private UpgradeCardPane2 upgradeCardPane;
	private DescPane upgradeDescPane;

	UnitCardLoopPagePane unitPane;
	EquipCardLoopPagePane equipPane;

	private Transform mLeftPanelTf;

	/// <summary>
	/// ShowUnits and ShowEquips set this. The upgrade pane's return callback reads it to restore
	/// the same tab.
	/// </summary>
	private UIState state;

	private enum UIState{
		UNIT,
		EQUIP,
		TREASURE,
	}

	public UpgradePane2() : base(path) {
		unitPane = new UnitCardLoopPagePane();
		unitPane.gameObject.name = "UpgradeUnitPane";
		unitPane.cardClickCallback = ShowUpgradeUnitPane; 
		equipPane = new EquipCardLoopPagePane();
		equipPane.cardClickCallback = ShowUpgradeEquipPane; 
		upgradeCardPane = new UpgradeCardPane2();
		// The tab control's Set runs first and then the matching page is shown. PreShow is used
		// rather than Show, so ActivateTab(1) does not run again and the restored tab stays.
		upgradeCardPane.SetReturnCallback(delegate(GameObject go) {
			switch(state) {
			case UIState.UNIT:
				mLeftPanelTf.GetChild(0).GetComponent<TabControl>().Set();
				ShowUnits(null);
				break;
			case UIState.EQUIP:
				mLeftPanelTf.GetChild(1).GetComponent<TabControl>().Set();
				ShowEquips(null);
				break;
			}
			PreShow();
		});
		
		// The callback above reads this field only when it is invoked, so the field is assigned by
		// then.
		mLeftPanelTf = leftTweenTf.FindChild("Panel1");	
		mLeftPanelTf.GetChild(0).GetComponent<TabControl>().onClick = ShowUnits;
		mLeftPanelTf.GetChild(1).GetComponent<TabControl>().onClick = ShowEquips;
		
		upgradeDescPane = new DescPane(DescPane.Type.upgrade);
		upgradeDescPane.SetReturnCallback(Show);
		UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = delegate(GameObject go) {
			Hide();
			upgradeDescPane.Show();
		};
	}
	
	private void ShowUnits(GameObject go) {
		state = UIState.UNIT;
		unitPane.Show();
		// Each tab hides the other page, so only one page is visible.
		equipPane.Hide(true);
	}
	
	private void ShowEquips(GameObject go) {
		state = UIState.EQUIP;
		equipPane.Show();
		unitPane.Hide(true);
	}
	
	void ShowUpgradeUnitPane(GameObject go) {
		Debug.Log("ShowUpgradeUnitPane");
		// Hiding this pane also hides both card pages before the upgrade pane appears.
		Hide();
		BigCardControl bigCardCom = go.GetComponent<BigCardControl>();
		upgradeCardPane.Init(bigCardCom.timeId,bigCardCom.baseId);
		upgradeCardPane.Show();
	}
	
	void ShowUpgradeEquipPane(GameObject go) {
		Hide();
		BigCardControl bigCardCom = go.GetComponent<BigCardControl>();
		upgradeCardPane.Init(bigCardCom.timeId,bigCardCom.baseId);
		upgradeCardPane.Show();
	}
	
	public override void Show() {
		UserInfoPane.Instance().TopLeftStyle = UserInfoPane.Style.expSlider;
		PreShow();
		ActivateTab(1);
	}

	/// <summary>
	/// The child pages are hidden before the pane itself. The upgrade and description panes are
	/// left to their own callers.
	/// </summary>
	public override void Hide() {
		unitPane.Hide();
		equipPane.Hide();
		PreHide();
	}
	
	public override void HideAndClean ()
	{
		upgradeCardPane.HideAndClean();
		unitPane.HideAndClean();
		equipPane.HideAndClean();
		upgradeDescPane.HideAndClean();
		base.HideAndClean ();
	}
	
	void OnUpgradeCardReturn(GameObject go) {
		switch(state) {
		case UIState.UNIT:
			mLeftPanelTf.GetChild(0).GetComponent<TabControl>().Set();
			ShowUnits(null);
			break;
		case UIState.EQUIP:
			mLeftPanelTf.GetChild(1).GetComponent<TabControl>().Set();
			ShowEquips(null);
			break;
		}
		PreShow();
	}

	void OnDescButtonClick(GameObject go) {
		Hide();
		upgradeDescPane.Show();
	}
}
