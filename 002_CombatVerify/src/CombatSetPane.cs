/*
 * Runs a combat-setup screen that coordinates six child panes: formation deploy, unit picker, unit
 * detail, equipped-unit list, equipment picker and equipment detail. The constructor wires each
 * child's callbacks back into this class. Unit flow is deploy → unit picker → unit detail →
 * LoadUnit or UnloadCard → deploy again. Equipment flow is equipped list → equipment picker →
 * equipment detail → LoadEquip or UnloadEquip → list again. posId and savedEquipSlot carry the
 * clicked formation position and equipment slot from the click that opens a picker to the later
 * load or unload. Loading and unloading update unit equipment, the portrait objects held by
 * RoleStanceInfo and the card-use records in CardsInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CombatSetPane : UIPane
{
	private static string path = "GUI2.0/Prefabs/CardSystem/CombatSetPane";					//prefab路径
	private DeployPane	deployPane;			
	private UnitSelectPane2		unitSelectPane;
	private UnitDetailPane	unitDetailPane;
	private EquipedUnitListPane	equipedUnitListPane;
	private EquipSelectPane2		equipSelectPane;
	private GeneralDetailPane	generalDetailPane;
	/// <summary>
	/// Formation position (an index into EditingPortaits) stored by the deploy portrait callbacks.
	/// LoadUnit and UnloadCard act on whichever position was clicked last.
	/// </summary>
	private int						posId;
	/// <summary>
	/// Slot chosen by the last ShowSelect*Pane call. LoadEquip and UnloadEquip switch on it, so a
	/// picker must be opened through one of those methods before its load or unload callbacks run.
	/// </summary>
	private	EquipSlot				savedEquipSlot;
	
	public CombatSetPane() : base(path)		//路径
	{
		// The first two children of Panel1 are the tab buttons that switch between the deploy view
		// and the equipped-unit list.
		UnityEngine.Transform tftemp1 = leftTweenTf.FindChild("Panel1");
		tftemp1.GetChild(0).GetComponent<TabControl>().onClick = ShowDeployPane;
		tftemp1.GetChild(1).GetComponent<TabControl>().onClick = ShowEquipedUnitListPane;
		
		deployPane = new DeployPane();
		// An empty slot was clicked, so both entry ids are set to 0, the same value LoadUnit
		// reports as an error for a portrait's unit id. These lambdas read unitSelectPane and
		// unitDetailPane only when clicked, after the constructor has assigned them below.
		deployPane.SetPortraitBKClickCallback((posId)=>{
			this.posId = posId;
			unitSelectPane.entryUnitTimeId = 0;
			unitDetailPane.entryTimeId = 0;
			ShowUnitSelectPane();
		});
		// An occupied slot was clicked, so the pickers receive the time id of the unit already
		// placed there.
		deployPane.SetPortraitClickCallback((posId, timeId)=>{
			this.posId = posId;
			unitSelectPane.entryUnitTimeId = timeId;
			unitDetailPane.entryTimeId = timeId;
			ShowUnitSelectPane();
		});
		
		equipedUnitListPane = new EquipedUnitListPane();
		equipedUnitListPane.SelectWeaponCallback = this.ShowSelectWeaponPane;
		equipedUnitListPane.SelectArmorCallback = this.ShowSelectArmorPane;
		equipedUnitListPane.SelectMedalCallback = this.ShowSelectMedalPane;
		
		equipSelectPane = new EquipSelectPane2();
		equipSelectPane.LoadCallback = this.LoadEquip;
		equipSelectPane.UnloadCallback = this.UnloadEquip;
		equipSelectPane.showDetailPane = this.ShowDetailPane;
		// ShowSelect*Pane deactivated this pane's root, so returning from the picker must call
		// PreShow to bring it back along with the list.
		equipSelectPane.SetReturnCallback((GameObject go)=>{
			ShowEquipedUnitListPane2(null);
			PreShow();
		});
		
		unitSelectPane = new UnitSelectPane2();
		// Show(null) keeps the formation currently being edited, whereas DeployPane.Show() would
		// reset it to the default formation. PreShow restores this pane, which ShowUnitSelectPane
		// hid.
		unitSelectPane.SetReturnCallback((GameObject go)=>{
			deployPane.Show(null);
			unitSelectPane.Hide();
			equipedUnitListPane.Hide();
			PreShow();
		});
		unitSelectPane.showDetailPane = this.ShowDetailPane;
		
		unitDetailPane = new UnitDetailPane(DetailShowMode.COMBATSET);
		unitDetailPane.loadCallback = this.LoadUnit;
		unitDetailPane.SetReturnCallback((GameObject go)=>{
			unitDetailPane.Hide();
			unitSelectPane.Show();
		});
		unitDetailPane.unloadCallback = this.UnloadCard;
		
		generalDetailPane = new GeneralDetailPane(DetailShowMode.COMBATSET);
		// LoadEquip reads the equipment from equipSelectPane.selectedEquipTimeId, not from this
		// detail pane's TimeId.
		generalDetailPane.selectCallback = LoadEquip;
		generalDetailPane.SetReturnCallback((GameObject go)=>{
			generalDetailPane.Hide();
			equipSelectPane.Show();
		});
	}
	
	/// <summary>
	/// Opens the detail pane that matches the clicked big card's type, hiding the picker it came
	/// from and passing on the card's time and base ids. Any other card type only logs.
	/// </summary>
	private void ShowDetailPane(GameObject go)
	{
		Debug.Log("ShowDetailPane");
		BigCardControl card = go.GetComponent<BigCardControl>();
		switch(card.cardType)
		{
		case CardType.UNIT:
			unitSelectPane.Hide();
			unitDetailPane.timeId = card.timeId;
			unitDetailPane.baseId = card.baseId;
			unitDetailPane.Show();
			break;
		case CardType.EQUIP:
			equipSelectPane.Hide();
			generalDetailPane.TimeId = card.timeId;
			generalDetailPane.BaseId = card.baseId;
			generalDetailPane.Show();
			break;
		default:
			Debug.LogError("error");
			break;
		}
	}
	
	/// <summary>
	/// Wraps the caller's return handler so that a battle-config update is requested first, then
	/// the caller's function runs, then every pane is torn down.
	/// </summary>
	public override void SetReturnAndCleanCallback (UIEventListener.VoidDelegate function){
		returnFunction = (go)=>{
			PlayerController.Instance.ReqBattleCfgUpdate();
			function(go);
			HideAndClean();
		};
		base.SetReturnAndCleanCallback(returnFunction);
	}
	
	/// <summary>
	/// Each child pane is cleaned before the base pane. DeployPane's cleanup moves the shared
	/// portrait objects out of its hierarchy first.
	/// </summary>
	public override void HideAndClean()
	{
		deployPane.HideAndClean();
		equipedUnitListPane.HideAndClean();
		unitSelectPane.HideAndClean();
		unitDetailPane.HideAndClean();
		equipSelectPane.HideAndClean();
		generalDetailPane.HideAndClean();
		base.HideAndClean();
	}
	
	/// <summary>
	/// Tab handler. The parameterless DeployPane.Show resets the editing formation to the default
	/// one.
	/// </summary>
	private void ShowDeployPane(GameObject go)
	{
		deployPane.Show();
		unitSelectPane.Hide();
		equipedUnitListPane.Hide();
	}
	
	/// <summary>
	/// Return path into the deploy view. Unlike ShowDeployPane, it keeps the formation being edited
	/// and re-shows this pane.
	/// </summary>
	private void ReturnShowDeployPane(GameObject go)
	{
		deployPane.Show(null);
		unitSelectPane.Hide();
		equipedUnitListPane.Hide();
		PreShow();
	}
	
	private void ShowEquipedUnitListPane(GameObject go)
	{
		equipedUnitListPane.Show();
		equipSelectPane.Hide ();
		deployPane.Hide();
	}
	
	/// <summary>
	/// Same as the tab version, except it also calls PreShow to re-show this pane after an
	/// equipment picker deactivated it.
	/// </summary>
	private void ShowEquipedUnitListPane2(GameObject go)
	{
		equipedUnitListPane.Show();
		equipSelectPane.Hide ();
		PreShow();
		deployPane.Hide();
	}
	
	private void ReturnShowEquipedUnitListPane(GameObject go)
	{
		ShowEquipedUnitListPane2(null);
		PreShow();
	}
	
	public override void Show()
	{
		PreShow();
		ActivateTab(1);
	}
	
	public override void Hide()
	{
		PreHide();
	}
	
	/// <summary>
	/// Waits for the hide animation, then deactivates the root object.
	/// </summary>
	protected override IEnumerator PostHide()
	{
		yield return new WaitForSeconds(AnimationTime);
		NGUITools.SetActive(go_pane,false);
	}

	/// <summary>
	/// Equips the selected card into savedEquipSlot of the unit the picker was opened for.
	/// EquipItem returns the card the slot held before, if any, and that card is released. Example:
	/// a weapon slot holds card A and card B is chosen. B is added to usedCardIds and marked used;
	/// A is removed and marked unused. If savedEquipSlot matches no case, nothing is equipped but
	/// the list is still shown.
	/// </summary>
	private void LoadEquip(GameObject xx)
	{
		UnitModel unit = PlayerController.Instance.GetUnitCard(equipSelectPane.entryUnitTimeId);
		EquipCard equip = PlayerController.Instance.GetEquipCard(equipSelectPane.selectedEquipTimeId);
		EquipCard replacedEquip = null;
		
		switch(savedEquipSlot)
		{
		case EquipSlot.Weapon:
			replacedEquip = unit.EquipItem(equip, EquipSlot.Weapon);
			CardsInfo.usedCardIds.Add(equip.EquipId);
			CardsInfo.UseCard(true,equip.EquipId,equip.BaseEqId);
			break;
		case EquipSlot.Armor:
			replacedEquip = unit.EquipItem(equip, EquipSlot.Armor);
			CardsInfo.usedCardIds.Add(equip.EquipId);
			CardsInfo.UseCard(true,equip.EquipId,equip.BaseEqId);
			break;
		case EquipSlot.Medal:
			replacedEquip = unit.EquipItem(equip, EquipSlot.Medal);
			CardsInfo.usedCardIds.Add(equip.EquipId);
			CardsInfo.UseCard(true,equip.EquipId,equip.BaseEqId);
			break;
		}
		if(replacedEquip!=null){
			CardsInfo.usedCardIds.Remove(replacedEquip.EquipId);
			CardsInfo.UseCard(false,replacedEquip.EquipId,replacedEquip.BaseEqId);
		}
		ShowEquipedUnitListPane2(null);
	}
	
	/// <summary>
	/// The equipped card is read before UnloadItem so its ids are still available to mark it
	/// unused. An empty slot skips the release but still calls UnloadItem.
	/// </summary>
	private void UnloadEquip(GameObject go)
	{
		UnitModel unit = PlayerController.Instance.GetUnitCard(equipSelectPane.entryUnitTimeId);
		
		switch(savedEquipSlot)
		{
		case EquipSlot.Weapon:
			EquipCard weapon = unit.GetEquipBySlot(EquipSlot.Weapon);
			if(weapon!=null){
				CardsInfo.UseCard(false,weapon.EquipId,weapon.BaseEqId);
			}
			unit.UnloadItem(EquipSlot.Weapon);
			break;
		case EquipSlot.Armor:
			EquipCard armor = unit.GetEquipBySlot(EquipSlot.Armor);
			if(armor!=null){
				CardsInfo.UseCard(false,armor.EquipId,armor.BaseEqId);
			}
			unit.UnloadItem(EquipSlot.Armor);
			break;
		case EquipSlot.Medal:
			EquipCard medal = unit.GetEquipBySlot(EquipSlot.Medal);
			if(medal!=null){
				CardsInfo.UseCard(false,medal.EquipId,medal.BaseEqId);
			}
			unit.UnloadItem(EquipSlot.Medal);
			break;
		}
		ShowEquipedUnitListPane2(null);
	}
	
	/// <summary>
	/// Unit id comes from the Item_EquipedUnit on the clicked button's parent row. entryEquipTimeId
	/// becomes the current weapon's id, or 0 for an empty slot. It is left unchanged when the unit
	/// is not found. The root is deactivated directly, and the picker's return callback re-shows
	/// it.
	/// </summary>
	private void ShowSelectWeaponPane(GameObject go)
	{
		savedEquipSlot = EquipSlot.Weapon;
		int unitid = go.transform.parent.GetComponent<Item_EquipedUnit>().UnitID;
		equipSelectPane.equipSlot = EquipSlot.Weapon;
		equipSelectPane.entryUnitTimeId = (go.transform.parent.GetComponent<Item_EquipedUnit>()).UnitID;
		UnitModel unit = PlayerController.Instance.GetUnitCard(unitid);
		if(unit!=null){
			EquipCard weapon = unit.GetEquipBySlot(EquipSlot.Weapon);
			if(weapon!=null){
				equipSelectPane.entryEquipTimeId = weapon.EquipId;
			}else{
				equipSelectPane.entryEquipTimeId = 0;
			}
		}

		NGUITools.SetActive(go_pane,false);
		equipedUnitListPane.Hide();
		equipSelectPane.Show();
	}
	
	/// <summary>
	/// Same flow as the weapon picker, for the medal slot.
	/// </summary>
	private void ShowSelectMedalPane(GameObject go)
	{
		Debug.Log("select medal");
		savedEquipSlot = EquipSlot.Medal;
		int unitid = go.transform.parent.GetComponent<Item_EquipedUnit>().UnitID;
		equipSelectPane.equipSlot = EquipSlot.Medal;
		equipSelectPane.entryUnitTimeId = unitid;
		
		UnitModel unit = PlayerController.Instance.GetUnitCard(unitid);
		if(unit!=null){
			EquipCard weapon = unit.GetEquipBySlot(EquipSlot.Medal);
			if(weapon!=null){
				equipSelectPane.entryEquipTimeId = weapon.EquipId;
			}else{
				equipSelectPane.entryEquipTimeId = 0;
			}
		}
		NGUITools.SetActive(go_pane,false);
		equipedUnitListPane.Hide();
		equipSelectPane.Show();
	}
	
	/// <summary>
	/// Same flow as the weapon picker, for the armor slot.
	/// </summary>
	private void ShowSelectArmorPane(GameObject go)
	{
		Debug.Log("select armor");
		savedEquipSlot = EquipSlot.Armor;
		int unitid = go.transform.parent.GetComponent<Item_EquipedUnit>().UnitID;
		equipSelectPane.equipSlot = EquipSlot.Armor;
		equipSelectPane.entryUnitTimeId = unitid;
		
		UnitModel unit = PlayerController.Instance.GetUnitCard(unitid);
		if(unit!=null){
			EquipCard weapon = unit.GetEquipBySlot(EquipSlot.Armor);
			if(weapon!=null){
				equipSelectPane.entryEquipTimeId = weapon.EquipId;
			}else{
				equipSelectPane.entryEquipTimeId = 0;
			}
		}
		NGUITools.SetActive(go_pane,false);
		equipedUnitListPane.Hide();
		equipSelectPane.Show();
	}

	/// <summary>
	/// Hide starts this pane's hide animation (PostHide deactivates it later), and the unit picker
	/// takes its place.
	/// </summary>
	private void ShowUnitSelectPane()
	{
		deployPane.Hide();
		Hide ();
		unitSelectPane.Show();
	}
	
	//卸下卡牌
	public void UnloadCard (GameObject go) {
		// Destroys the portrait at posId and clears that slot. GetFmtIds is queried only after the
		// removal. If the unit's id no longer appears there, its three equipment slots are emptied
		// and marked unused, and so is the unit card. Otherwise every card stays marked used.
		if(RoleStanceInfo.Instance().EditingPortaits[posId] == null)
		{
			Debug.LogError("error!");
		}
		CardIcon card = RoleStanceInfo.Instance().EditingPortaits[posId].GetComponent<CardIcon>();
		GameObject.Destroy(RoleStanceInfo.Instance().EditingPortaits[posId]);
		RoleStanceInfo.Instance().EditingPortaits[posId] = null;
		List<int> ids = RoleStanceInfo.Instance().GetFmtIds();
		if(!ids.Contains(card.timeId))
		{
			UnitModel unit = PlayerController.Instance.GetUnitCard(card.timeId);
			EquipCard equip = null;
			equip = unit.GetEquipBySlot(EquipSlot.Weapon);
			if(equip!=null){
				CardsInfo.UseCard(false,equip.EquipId,equip.BaseEqId);
				unit.UnloadItem(EquipSlot.Weapon);
			}
			equip = unit.GetEquipBySlot(EquipSlot.Armor);
			if(equip!=null){
				CardsInfo.UseCard(false,equip.EquipId,equip.BaseEqId);
				unit.UnloadItem(EquipSlot.Armor);
			}
			equip = unit.GetEquipBySlot(EquipSlot.Medal);
			if(equip!=null){
				CardsInfo.UseCard(false,equip.EquipId,equip.BaseEqId);
				unit.UnloadItem(EquipSlot.Medal);
			}
			CardsInfo.UseCard(false,card.timeId,card.BaseId);
		}
		// Refreshes the count label and the empty-slot click state before returning to the deploy
		// view.
		deployPane.VerifyPortaits(RoleStanceInfo.Instance().EditingFmtIndex);
		ReturnShowDeployPane(null);
	}
	
	//装载卡牌
	public void LoadUnit (GameObject go) {
		// Places the unit selected in the picker at the position last clicked in the deploy view.
		int unitId = unitSelectPane.selectedUnitTimeId;
		int pos = posId;
		
		// The old portrait's id always leaves usedCardIds. Its equipment and unit card are
		// released only if it is a different unit that GetFmtIds no longer lists. Example:
		// replacing unit 5 with unit 7 releases 5's gear when 5 is absent from GetFmtIds.
		// Replacing 5 with 5 releases nothing, and 5 is re-added below.
		if(RoleStanceInfo.Instance().EditingPortaits[pos] != null)			//如果此处已经有装载过卡牌
		{
			CardIcon oldCard = RoleStanceInfo.Instance().EditingPortaits[pos].transform.GetComponent<CardIcon>();
			CardsInfo.usedCardIds.Remove(oldCard.timeId);
			GameObject.Destroy(RoleStanceInfo.Instance().EditingPortaits[pos]);
			RoleStanceInfo.Instance().EditingPortaits[pos] = null;
			if(oldCard.timeId != unitId && !RoleStanceInfo.Instance().GetFmtIds().Contains(oldCard.timeId))
			{
				UnitModel oldUnit = PlayerController.Instance.GetUnitCard(oldCard.timeId);
				foreach(EquipSlot slot in new EquipSlot[]{EquipSlot.Weapon, EquipSlot.Armor, EquipSlot.Medal})
				{
					EquipCard equip = oldUnit.GetEquipBySlot(slot);
					if(equip!=null){
						CardsInfo.UseCard(false,equip.EquipId,equip.BaseEqId);
						oldUnit.UnloadItem(slot);
					}
				}
				CardsInfo.UseCard(false,oldCard.timeId,oldCard.BaseId);
			}
		}
				
		
		//Clone出一个卡牌
		GameObject portrait;
		// The new portrait starts under tempNode. DeployPane.InitPos later moves it into the team
		// page.
		portrait = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_CombatSet);	//克隆预设
		RoleStanceInfo.Instance().EditingPortaits[pos] = portrait;
		portrait.transform.parent = UIInfo.Instance().tempNode.transform;	//需要指定上级
		// The handler's posID and unitID are what the deploy click callback receives when this
		// portrait is clicked later.
		portrait.AddComponent<PortraitEventHandler>();
		PortraitEventHandler portraitEvent = portrait.GetComponent<PortraitEventHandler>();
		portraitEvent.posID = pos;
		portraitEvent.unitID = unitId;
		if(portraitEvent.unitID == 0 )
		{
			Debug.LogError("big error");
		}
		// Row pos of combatSetPos holds the x and y of that slot. The same layout is used by
		// InitPos.
		RoleStanceInfo.Instance().EditingPortaits[pos].transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[pos,0],RoleStanceInfo.combatSetPos[pos,1],-20);
		
		//设置数据
		UnitModel unit = PlayerController.Instance.GetUnitCard(unitId);
		CardIcon port = RoleStanceInfo.Instance().EditingPortaits[pos].GetComponent<CardIcon>();
		port.State = 1;
		port.timeId = unit.UnitId;
		port.BaseId = unit.BaseCardId;
		port.Level = unit.Level;
		port.StarLevel = unit.StarLevel;
		// The new unit is recorded as used only after any old occupant has been released above.
		CardsInfo.usedCardIds.Add(port.timeId);
		CardsInfo.UseCard(true,port.timeId,port.BaseId);
		
		ReturnShowDeployPane(null);
		deployPane.VerifyPortaits(RoleStanceInfo.Instance().EditingFmtIndex);
	}
}
