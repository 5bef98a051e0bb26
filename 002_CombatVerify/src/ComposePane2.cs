/*
 * Runs the compose screen. Three left tabs (unit, equipment, material) each switch between their
 * own ComposeContentPane. Clicking a card hides this screen and opens ComposeCardPane2 for that
 * card's base id. When that pane returns, the clicked icon's compose count is refreshed and the
 * last chosen tab is shown again. A help button swaps this screen for a compose DescPane, which
 * returns through Show. The state property records the current tab and highlights its TabControl.
 */
using UnityEngine;

class ComposePane2 : UIPane
{
	private const string path = "GUI2.0/Prefabs/CardSystem/ComposePane";

	private ComposeContentPane unitPane;
	private ComposeContentPane equipPane;
	private ComposeContentPane materialPane;
	private ComposeCardPane2 composeCardPane;
	private DescPane composeDescPane;

	private Transform mLeftPanelTf;
	private Transform mBottomRightTweenTf2;

	private CardIcon mSelectedCom;
	private UIState mState;

	public ComposePane2() : base(path)
	{
		composeCardPane = new ComposeCardPane2();
		// ReturnShow is the way back from the card pane after a compose.
		composeCardPane.SetReturnCallback(ReturnShow);
		unitPane = new ComposeContentPane(CardType.UNIT);
		// Assigning after construction works because the content pane reads this field only when a
		// card is clicked.
		unitPane.clickCallback = ClickCallback;
		unitPane.gameObject.name = "compose.unit";
		equipPane = new ComposeContentPane(CardType.EQUIP);
		equipPane.clickCallback= ClickCallback;
		materialPane = new ComposeContentPane(CardType.MATERIAL);
		materialPane.clickCallback= ClickCallback;

		//左边卡牌类型的三个Tab
		mLeftPanelTf = leftTweenTf.FindChild("Panel1");
		mLeftPanelTf.GetChild(0).GetComponent<TabControl>().onClick = ShowUnits;
		mLeftPanelTf.GetChild(1).GetComponent<TabControl>().onClick = ShowEquips;
		mLeftPanelTf.GetChild(2).GetComponent<TabControl>().onClick = ShowMaterials;

		//合成方法说明的小面板
		composeDescPane = new DescPane(DescPane.Type.compose);
		// Closing the help pane calls Show, so it returns through PreShow and ActivateTab(1), not
		// through ReturnShow.
		composeDescPane.SetReturnCallback(Show);
		UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = (go) => {
			Hide();
			composeDescPane.Show();
		};
	}

	/*
	实际传递的是onClick，是一个VoidDelegate类型的变量
	从ComposeContentPane的clickCallback传过来，
	然后传到ComposeCard里面，
	最后传到CardIcon里面（EquipIcon、ValueIcon等等）
	*/
	void ClickCallback(GameObject go)
	{
		Hide();
		// The clicked object must carry a CardIcon. The reference is kept so ReturnShow can update
		// its count later.
		mSelectedCom = go.GetComponent<CardIcon>();
		composeCardPane.composeCardBaseId = mSelectedCom.BaseId;
		composeCardPane.Show();
	}

	private UIState state
	{
		get { 
			return mState;
		}
		// The setter also selects the matching tab control, so the highlight follows every state
		// change made by the Show handlers.
		set {
			mState = value;
			switch(mState)
			{
			case UIState.UNIT:
				mLeftPanelTf.GetChild(0).GetComponent<TabControl>().Set();
				break;
			case UIState.EQUIP:
				mLeftPanelTf.GetChild(1).GetComponent<TabControl>().Set();
				break;
			case UIState.MATERIAL:
				mLeftPanelTf.GetChild(2).GetComponent<TabControl>().Set();
				break;
			}
		}
	}

	void ReturnShow(GameObject go)
	{
		if(mSelectedCom != null) {
			// Rereads the compose info from PlayerController, because the card pane may have
			// changed the count.
			var ci = PlayerController.Instance.GetComposeInfo(mSelectedCom.BaseId);
			mSelectedCom.composeNum = ci.composeNum;
		}

		// Reshows the tab last chosen. If no tab was ever chosen, mState still holds its default,
		// UNIT.
		switch(state)
		{
		case UIState.UNIT:
			ShowUnits(null);
			break;
		case UIState.EQUIP:
			ShowEquips(null);
			break;
		case UIState.MATERIAL:
			ShowMaterials(null);
			break;
		}
		// PreShow runs after the content pane is chosen, so this screen reappears with the right
		// tab open.
		PreShow();
	}

	void ShowUnits(GameObject go)	// Unit按钮绑定的Callback
	{
		state = UIState.UNIT;
		unitPane.Show();	//显示卡牌统合面板
		equipPane.Hide(true);
		materialPane.Hide(true);
	}
	
	void ShowEquips(GameObject go)
	{
		state = UIState.EQUIP;
		unitPane.Hide(true);
		equipPane.Show();	//显示装备统合面板
		materialPane.Hide(true);
	}
	
	void ShowMaterials(GameObject go)
	{
		state = UIState.MATERIAL;
		unitPane.Hide(true);
		equipPane.Hide(true);
		materialPane.Show();	//显示材料统合面板
	}

	enum UIState
	{
		UNIT,
		EQUIP,
		MATERIAL,
	}

	public override void Show()
	{
		PreShow();
		ActivateTab(1);
	}

	/// <summary>
	/// Hides only the three content panes and this pane. The card and help panes are shown and
	/// hidden by their own flows.
	/// </summary>
	public override void Hide()
	{
		unitPane.Hide();
		equipPane.Hide();
		materialPane.Hide();
		PreHide();
	}
	
	/// <summary>
	/// Cleans every owned pane, including the card and help panes, before the base cleanup.
	/// </summary>
	public override void HideAndClean ()
	{
		unitPane.HideAndClean();
		equipPane.HideAndClean();
		materialPane.HideAndClean();
		composeCardPane.HideAndClean();
		composeDescPane.HideAndClean();
		base.HideAndClean();
	}

	//测试用
	void ki (GameObject go)
	{
		Hide();
		composeDescPane.Show();
	}
}
