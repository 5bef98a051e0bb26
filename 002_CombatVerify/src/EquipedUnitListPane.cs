/*
 * Lists each unit in the current formation as a pooled Item_EquipedUnit row and gives every row
 * the weapon, armor and medal selection callbacks. The auto-equip button disables itself, shows
 * the loading indicator and sends the request. The Ret_AutoEquip handler registered in the
 * constructor then rebuilds the list and re-enables the button. Show builds the list before the
 * pane appears, then lays out the grid and its scroll limits again.
 */
using UnityEngine;
using System.Collections.Generic;


public class EquipedUnitListPane : UIPane
{
	private const string path = "GUI2.0/Prefabs/CardSystem/EquipedUnitListPane";
	const int UpperLimit = 20;
	
	public EquipedUnitListPane() : base(path)
	{
		InitEvent ();
		mAutoEquipBtnTf = bottomRightTweenTf.FindChild("Button2");
		UIEventListener.Get(mAutoEquipBtnTf.gameObject).onClick = ReqAutoEquip;
	}
	
	void InitEvent()
	{
		UIEventManager.Instance().Ret_AutoEquip = delegate(CSEvent evt)
		{
			// The list is rebuilt and the auto-equip button that ReqAutoEquip disabled to block
			// repeated requests is re-enabled even if the pane was left, but the layout is only
			// restored while it is visible.
			Loading.Instance().Hide();
			InitList();
			UIEventListener.Get(mAutoEquipBtnTf.gameObject).onClick = ReqAutoEquip;
			// 如果在自动装备请求过程中，切走了界面。
			if(gameObject.active)
			{
				NGUITools.SetActive(centerTweenTf.FindChild("Panel1").gameObject, true);
				centerTweenTf.FindChild("Panel1").GetComponent<UIGrid>().ForceReposition();
				centerTweenTf.FindChild("Panel1").GetComponent<RestrictControl>().ReCalRestrictRange();
			}
		};
	}
	
	/// <summary>
	/// These are read when InitList builds rows, so rows already built keep whatever callbacks were
	/// set at that time.
	/// </summary>
	public UIEventListener.VoidDelegate SelectWeaponCallback{private get; set;}
	public UIEventListener.VoidDelegate SelectArmorCallback{private get; set;}
	public UIEventListener.VoidDelegate SelectMedalCallback{private get; set;}
	
	Transform mAutoEquipBtnTf;
	
	void ReqAutoEquip(GameObject go)
	{
		// Disabled here and restored only in the Ret_AutoEquip handler.
		UIEventListener.Get(mAutoEquipBtnTf.gameObject).onClick = UIEventListenerExtension.NullVoidDelegate;
		Loading.Instance().Show ();
		PlayerController.Instance.ReqAutoEquip();
	}
	
	public override void Show ()
	{
		// The list is rebuilt before PreShow. The grid is repositioned and its restrict range
		// recalculated afterwards, so the layout fits the new rows.
		InitList();
		PreShow();
		centerTweenTf.FindChild("Panel1").GetComponent<UIGrid>().ForceReposition();
		centerTweenTf.FindChild("Panel1").GetComponent<RestrictControl>().ReCalRestrictRange();
	}
	
	public void InitList ()
	{
		GameObject wnd = centerTweenTf.FindChild("Panel1").gameObject;
		// Returns every current row to the pool, last child first, before any new rows are added.
		for(int i=wnd.transform.childCount; i>0; --i)
		{
			GameObject itemGo = wnd.transform.GetChild(i-1).gameObject;
			UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_EquipedUnit, itemGo);
		}
		
		List<int> ids = RoleStanceInfo.Instance().GetFmtIds();
		foreach(int id in ids)
		{
			// Formation ids of 0 are skipped, so only occupied positions get a row.
			if(id != 0)
			{
				GameObject itemGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_EquipedUnit);
				itemGo.transform.parent = wnd.transform;
				Item_EquipedUnit itemCtrl = itemGo.GetComponent<Item_EquipedUnit>();
				itemCtrl.Init(id);
				itemCtrl.SelectWeaponCallback = SelectWeaponCallback;
				itemCtrl.SelectArmorCallback = SelectArmorCallback;
				itemCtrl.SelectMedalCallback = SelectMedalCallback;
			}
		}
	}
	
	public override void HideAndClean ()
	{
		// Returns the rows to the pool the same way InitList does, before the base cleanup runs.
		GameObject wnd = centerTweenTf.FindChild("Panel1").gameObject;;
		for (int i = wnd.transform.childCount; i > 0; --i)
		{
			GameObject itemGo = wnd.transform.GetChild (i - 1).gameObject;
			UIPrototypeManager.Instance ().ReturnGameObject (E_PrototypeType.Item_EquipedUnit, itemGo);
		}
		base.HideAndClean ();
	}
}
