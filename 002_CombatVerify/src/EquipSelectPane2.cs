/*
 * Equip selection screen built around a looping page of equipment cards. Clicking a card records
 * its time id and marks it selected. Button1 then becomes Unload or Equip, depending on whether
 * the card is already in use, and the bottom-right buttons slide in. Button2 passes the selected
 * card to showDetailPane. Slot and entry ids are forwarded to the inner page pane, and the owner
 * supplies the load, unload and detail callbacks.
 */
using UnityEngine;

internal class EquipSelectPane2 : UIPane
{
	private const string path = "GUI2.0/Prefabs/CardSystem/EquipSelectPane2";
	
	public UIEventListener.VoidDelegate showDetailPane = null;
	
	public EquipSelectPane2() : base(path)
	{
		
		mEquipPane = new CombatSetEquipCardLoopPagePane();
		mEquipPane.cardClickCallback = CardClickCallback;
		mBottomRight2TweenTf = go_pane.transform.FindChild("BottomRight2/TweenTransform");
		// Acts on the static BigCardControl.selectedCom, not on selectedEquipTimeId, and does
		// nothing when no card is selected.
		UIEventListener.Get(mBottomRight2TweenTf.FindChild("Button2").gameObject).onClick = delegate(GameObject go)
		{
			if(BigCardControl.selectedCom!=null)
			{
				showDetailPane(BigCardControl.selectedCom.gameObject);
			}
		};
	}
	
	/// <summary>
	/// The getters are private: only this pane reads these callbacks, inside the Button1 handlers
	/// that UpdateButton builds.
	/// </summary>
	public UIEventListener.VoidDelegate UnloadCallback{private get; set;}
	public UIEventListener.VoidDelegate LoadCallback{private get; set;}
	
	Transform mBottomRight2TweenTf;
	public int selectedEquipTimeId
	{
		get; private set;
	}
	
	CombatSetEquipCardLoopPagePane mEquipPane;
	public EquipSlot equipSlot
	{
		get
		{
			return mEquipPane.equipSlot;
		}
		set
		{
			mEquipPane.equipSlot = value;
		}
	}
	public int entryUnitTimeId
	{
		get
		{
			return mEquipPane.entryUnitTimeId;
		}
		set
		{
			mEquipPane.entryUnitTimeId = value;
		}
	}
	public int entryEquipTimeId
	{
		get
		{
			return mEquipPane.entryEquipTimeId;
		}
		set
		{
			mEquipPane.entryEquipTimeId = value;
		}
	}
	
	void CardClickCallback(GameObject go)
	{
		BigCardControl com = go.GetComponent<BigCardControl>();
		selectedEquipTimeId = com.timeId;
		com.selected = true;
		UpdateButton(com.used);
		mBottomRight2TweenTf.GetComponent<TweenPosition>().Play(true);
	}
	
	/// <summary>
	/// Relabels Button1 and replaces its click handler on each call, so the latest call decides
	/// whether a click unloads or equips. Both paths play a sound and pass the selected card's
	/// object.
	/// </summary>
	void UpdateButton(bool used)
	{
		Transform btn = mBottomRight2TweenTf.FindChild("Button1");
		if(used)
		{
			btn.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("Unload");
			UIEventListener.Get(btn.gameObject).onClick = delegate(GameObject xx)
			{
				if(BigCardControl.selectedCom!=null)
				{
					SoundManager.Instance().PlaySound("UnEquip");
					UnloadCallback(BigCardControl.selectedCom.gameObject);
				}
			};
		}
		else
		{
			btn.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("Equip");
			UIEventListener.Get(btn.gameObject).onClick = delegate(GameObject xx)
			{
				if(BigCardControl.selectedCom!=null)
				{
					SoundManager.Instance().PlaySound("Equip");
					LoadCallback(BigCardControl.selectedCom.gameObject);
				}
			};
		}
	}
	
	public override void Show ()
	{
		PreShow();
		mEquipPane.Show();
		// Only a first card that is in use gets preselected. Otherwise no card is selected and the
		// buttons stay hidden until a click.
		Transform card = mEquipPane.GetFirstCard();
		if(card!=null)
		{
			BigCardControl com = card.GetComponent<BigCardControl>();
			if(com.used)
			{
				com.selected = true;
				selectedEquipTimeId = com.timeId;
				UpdateButton(com.used);
				mBottomRight2TweenTf.GetComponent<TweenPosition>().Play(true);
			}
		}
	}
	
	public override void Hide ()
	{
		// Clears the selection effect and slides the buttons out before hiding the inner page, so
		// reopening starts with nothing selected.
		BigCardControl.ClearCardSelectEffect();
		mBottomRight2TweenTf.GetComponent<TweenPosition>().Play(false);
		mEquipPane.Hide();
		base.Hide ();
	}
	
	public override void HideAndClean ()
	{
		BigCardControl.ClearCardSelectEffect();
		
		mEquipPane.HideAndClean();
		mBottomRight2TweenTf.GetComponent<TweenPosition>().Play(false);
		base.HideAndClean ();
	}
}
