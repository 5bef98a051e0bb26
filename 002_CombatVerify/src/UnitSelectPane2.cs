/*
 * Unit selection screen wrapping a looping page of unit cards. A click records the card's time id,
 * passes the card to showDetailPane and then hides this pane. Show, Hide and HideAndClean forward
 * to the inner page.
 */
using UnityEngine;

internal class UnitSelectPane2 : UIPane
{
	private const string path = "GUI2.0/Prefabs/CardSystem/UnitSelectPane2";
	
	public UIEventListener.VoidDelegate showDetailPane = null;
	
	public UnitSelectPane2() : base(path)
	{
		
		mUnitPane = new CombatSetUnitCardLoopPagePane();
		mUnitPane.cardClickCallback = CardClickCallback;
	}
	
	CombatSetUnitCardLoopPagePane mUnitPane;
	public int entryUnitTimeId
	{
		get
		{
			return mUnitPane.entryUnitTimeId;
		}
		set
		{
			mUnitPane.entryUnitTimeId = value;
		}
	}
	
	public int selectedUnitTimeId
	{
		get; private set;
	}
	
	// 点击卡牌回调
	void CardClickCallback(GameObject go)
	{
		// showDetailPane starts as null, so the owner must set it before any card is clicked.
		BigCardControl com = go.GetComponent<BigCardControl>();
		selectedUnitTimeId = com.timeId;
		showDetailPane(go);
		Hide ();
	}
	
	public override void Show ()
	{
		PreShow();
		mUnitPane.Show();
	}
	
	public override void Hide ()
	{
		mUnitPane.Hide();
		base.Hide ();
	}
	
	public override void HideAndClean ()
	{
		mUnitPane.HideAndClean();
		base.HideAndClean ();
	}
}
