/*
 * Shows three team formations as pages of a paged panel, each with six portrait slots, a name
 * label and an animated fight-power total. Formation index 1–3 corresponds to page index 0–2 and
 * to team1Tf–team3Tf. RoleStanceInfo owns the portrait objects and the editing and default
 * formation indices, and this pane only reparents and positions those objects. Dragging to a page
 * makes it the editing formation, then its power is recomputed and its empty-slot clicks are
 * enabled or disabled against the unit limit. The default-formation button sends a request, and
 * the reply handler reports success or an error code.
 */
using UnityEngine;

public class DeployPane : UIPane {
	private static string path = "GUI2.0/Prefabs/CardSystem/DeployPane";					//prefab路径
	
	private Transform team1Tf;
	private Transform team2Tf;
	private Transform team3Tf;
	private Transform parentTf;
	private UILabel mNameLabel1;
	private UILabel mNameLabel2;
	private UILabel mNameLabel3;
	/// <summary>
	/// Paged scroll panel whose currentPageIndex is always the formation index minus one.
	/// </summary>
	private UIPagePanel mPagePanel;
	private UILabel mFightPowerLabel;
	/// <summary>
	/// Animates the fight-power label from its current value to a new total.
	/// </summary>
	private NumberControl mNumberControl;
	private ParticlesAnimationControl mParticleAnimationControl;
	
	public DeployPane() : base(path)		//路径
	{
		InitEvent();
		
		parentTf = centerTweenTf.FindChild("Tf/Panel1");
		// Each formation page (Page1–Page3) sits under the first child of Panel1 and holds a
		// NameLabel, an Items row of slot backgrounds and an Items2 parent for portraits.
		team1Tf = centerTweenTf.FindChild("Tf/Panel1").GetChild(0).FindChild("Page1");
		team2Tf = centerTweenTf.FindChild("Tf/Panel1").GetChild(0).FindChild("Page2");
		team3Tf = centerTweenTf.FindChild("Tf/Panel1").GetChild(0).FindChild("Page3");
		mNameLabel1 = team1Tf.FindChild("NameLabel").GetComponent<UILabel>();
		mNameLabel2 = team2Tf.FindChild("NameLabel").GetComponent<UILabel>();
		mNameLabel3 = team3Tf.FindChild("NameLabel").GetComponent<UILabel>();
		mNameLabel1.text = Localization.instance.Get("TheFirstTeam");
		mNameLabel2.text = Localization.instance.Get("TheSecondTeam");
		mNameLabel3.text = Localization.instance.Get("TheThirdTeam");
		
		// Highlights the default formation's name as soon as the pane is built.
		SetNameLabelColor(RoleStanceInfo.Instance().DefaultFmtIndex);
		
		mFightPowerLabel = centerTweenTf.FindChild("Tf/FightPowerLabel").GetComponent<UILabel>();
		mNumberControl = mFightPowerLabel.GetComponent<NumberControl>();
		mParticleAnimationControl = centerTweenTf.FindChild("Tf/ParticleEffect").GetComponent<ParticlesAnimationControl>();
		
		UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = SetDefaultIndex;
		mPagePanel = parentTf.GetComponent<UIPagePanel>();
		// When a drag ends, the page shown becomes the editing formation. Example: stopping on
		// page index 1 sets EditingFmtIndex to 2, and that team is then snapped, totaled and
		// verified.
		mPagePanel.onDragFinished = (()=>{
			RoleStanceInfo.Instance().EditingFmtIndex = mPagePanel.currentPageIndex + 1;
			ResetScrollPosition(RoleStanceInfo.Instance().EditingFmtIndex);
			UpdatePowers(RoleStanceInfo.Instance().EditingFmtIndex);
			VerifyPortaits(RoleStanceInfo.Instance().EditingFmtIndex);
		});
	}
	
	private void InitEvent()
	{
		// Registers the reply handler on the shared event manager. Assigning the field replaces
		// any handler set earlier.
		UIEventManager.Instance().Ret_SetDefFmtIdx = Ret_SetDefFmtIdx;
	}
		
	/// <summary>
	/// Hides the loading indicator shown by SetDefaultIndex. A first user-data value of 0 means
	/// success; any other value is shown as an error code.
	/// </summary>
	private void Ret_SetDefFmtIdx(CSEvent evt)
	{
		Loading.Instance().Hide();
		if(evt.GetUserData<int>(0) == 0)
		{
			MessageBox.ShowMessage(Localization.instance.Get("m_haveSetDefFormation"));
		}
		else
		{
			ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
		}
	}
	
	/// <summary>
	/// The local default index and the label highlight change immediately, before the server reply
	/// arrives.
	/// </summary>
	private void SetDefaultIndex(GameObject go)
	{
		Loading.Instance().Show();
		RoleStanceInfo.Instance().DefaultFmtIndex = RoleStanceInfo.Instance().EditingFmtIndex;
		MenuState.Instance.ReqSetDefFmtIdx(RoleStanceInfo.Instance().DefaultFmtIndex);
		SetNameLabelColor(RoleStanceInfo.Instance().DefaultFmtIndex);
	}
	
	/// <summary>
	/// Yellow marks the default team, and the pale tint marks the others. An index outside 1–3
	/// leaves all colors unchanged.
	/// </summary>
	private void SetNameLabelColor(int index)
	{
		Color32 colorNormal = new Color32(255,223,170,255);
		Color32 colorSelected = new Color32(255,223,0,255);
		
		switch(index)
		{
		case 1:
		{
			mNameLabel1.color = colorSelected;
			mNameLabel2.color = colorNormal;
			mNameLabel3.color = colorNormal;
			break;
		}
		case 2:
		{
			mNameLabel1.color = colorNormal;
			mNameLabel2.color = colorSelected;
			mNameLabel3.color = colorNormal;
			break;
		}
		case 3:
		{
			mNameLabel1.color = colorNormal;
			mNameLabel2.color = colorNormal;
			mNameLabel3.color = colorSelected;
			break;
		}
		}
	}
	
	/// <summary>
	/// Formation index 1–3 becomes page index 0–2. Any other value keeps the current page, which is
	/// then snapped to.
	/// </summary>
	private void ResetScrollPosition(int index)
	{
		switch(index)
		{
		case 1:
		{
			mPagePanel.currentPageIndex = 0;
		}
		break;
		case 2:
		{
			mPagePanel.currentPageIndex = 1;
		}
		break;
		case 3:
		{
			mPagePanel.currentPageIndex = 2;
		}
		break;
		}
		mPagePanel.RestrictToPage(mPagePanel.currentPageIndex,false);
	}
	
	/// <summary>
	/// All three totals drive the same number control, so each call restarts the animation and the
	/// label finishes on team 3's total.
	/// </summary>
	public void UpdatePowers()
	{
		UpdatePowers(1);
		UpdatePowers(2);
		UpdatePowers(3);
	}
	
	/// <summary>
	/// Sums, over the six slots of the given formation, each placed unit's power plus its equipped
	/// weapon, armor and medal power. Example: unit powers 100 and 80, with a 20-power weapon on
	/// the first unit, give 200. The animation starts from the value currently displayed, so the
	/// number counts from its old total to the new one.
	/// </summary>
	private void UpdatePowers(int index)
	{
		Transform tf;
		if(index==1){
			tf = team1Tf;
		}
		else if(index == 2){
			tf = team2Tf;
		}
		else if(index == 3){
			tf = team3Tf;
		}
		else{
			tf = team1Tf;
			Debug.LogError("error");
		}
		
		int fightpower = 0;
		for(int i=0;i<6;i++)
		{
			if(RoleStanceInfo.Instance().GetPortaits(index)[i]!=null){
				CardIcon port = RoleStanceInfo.Instance().GetPortaits(index)[i].GetComponent<CardIcon>();
				int unitid = port.timeId;
				
				UnitModel u = PlayerController.Instance.GetUnitCard(unitid);
				fightpower += u.GetFightPower();
				
				EquipCard equip=null;
				equip = u.GetEquipBySlot(EquipSlot.Weapon);
				if(equip!=null){
					fightpower += equip.GetFightPower();
				}
				equip = u.GetEquipBySlot(EquipSlot.Armor);
				if(equip!=null){
					fightpower += equip.GetFightPower();
				}
				equip = u.GetEquipBySlot(EquipSlot.Medal);
				if(equip!=null){
					fightpower += equip.GetFightPower();
				}
			}
		}
		
		mNumberControl.Stop();
		mNumberControl.from = (int)mNumberControl.currentValue;
		mNumberControl.to = fightpower;
		mNumberControl.Play();

		mParticleAnimationControl.SpeedUpPlay(0.5f);
	}
	
	/// <summary>
	/// PortraitBKEventHandler.callback is static, so this one function serves every slot
	/// background.
	/// </summary>
	public void SetPortraitBKClickCallback(PortraitBKEventHandler.Callback function)
	{
		PortraitBKEventHandler.callback = function;
	}
	
	/// <summary>
	/// Also static, so every portrait handler reports to the same function with its own posID and
	/// timeId.
	/// </summary>
	public void SetPortraitClickCallback(PortraitEventHandler.Callback function)
	{
		PortraitEventHandler.callback = function;
	}
	
	/// <summary>
	/// Entry point that resets editing to the default formation. The page index is set directly
	/// here, without RestrictToPage.
	/// </summary>
	public override void Show()
	{
		RoleStanceInfo.Instance().EditingFmtIndex = RoleStanceInfo.Instance().DefaultFmtIndex;
		mPagePanel.currentPageIndex = RoleStanceInfo.Instance().EditingFmtIndex -1;
		InitPos();
		UpdatePowers(RoleStanceInfo.Instance().EditingFmtIndex);
		PreShow();
		VerifyPortaits(RoleStanceInfo.Instance().EditingFmtIndex);
	}
	
	/// <summary>
	/// Return path that keeps the current editing formation. Every widget under that team page is
	/// added to Panel1's UIPanel so the portraits reparented by InitPos are included in it.
	/// </summary>
	public override void Show (GameObject go)
	{
		ResetScrollPosition(RoleStanceInfo.Instance().EditingFmtIndex);
		InitPos();
		UpdatePowers(RoleStanceInfo.Instance().EditingFmtIndex);
		UIPanel panel = parentTf.GetComponent<UIPanel>();
		UIWidget[] widgets = EditingTeamTf.GetComponentsInChildren<UIWidget>();
		for(int i=0;i<widgets.Length;i++){
			panel.AddWidget(widgets[i]);
		}
		UIUtil.UpdateWidgets(parentTf.GetComponent<UIPanel>());
		PreShow();
		VerifyPortaits(RoleStanceInfo.Instance().EditingFmtIndex);
	}
	
	/// <summary>
	/// Moves every portrait of all three formations back under tempNode and deactivates it, so
	/// those objects leave this pane's hierarchy before base.HideAndClean runs.
	/// </summary>
	public override void HideAndClean()
	{
		for(int i=1;i<4;i++){
			for(int j=0;j<6;j++){
				if(RoleStanceInfo.Instance().GetPortaits(i)[j]!=null){
					RoleStanceInfo.Instance().GetPortaits(i)[j].transform.parent = UIInfo.Instance().tempNode.transform;
					NGUITools.SetActive(RoleStanceInfo.Instance().GetPortaits(i)[j],false);
				}
			}
		}
		base.HideAndClean();
	}
	
	/// <summary>
	/// For each formation and each non-null slot, the portrait is re-initialised from the current
	/// unit model, reparented under that team's Items2 and placed at its slot position. posID is
	/// reset to the slot index, so clicks report the right position.
	/// </summary>
	public void InitPos()
	{
		GameObject[] port1 = RoleStanceInfo.Instance().GetPortaits(1);
		for(int i=0;i<6;i++){
			if(port1[i]!=null){
				CardIcon unit = port1[i].GetComponent<CardIcon>();
				port1[i].GetComponent<CardIcon>().Init(PlayerController.Instance.GetUnitCard(unit.timeId));
				port1[i].transform.parent = team1Tf.FindChild("Items2");
				port1[i].transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[i,0],RoleStanceInfo.combatSetPos[i,1],-20);
				PortraitEventHandler peh = port1[i].GetComponent<PortraitEventHandler>();
				peh.posID = i;
			}
		}
		
		GameObject[] port2 = RoleStanceInfo.Instance().GetPortaits(2);
		for(int i=0;i<6;i++){
			if(port2[i]!=null){
				CardIcon unit = port2[i].GetComponent<CardIcon>();
				port2[i].GetComponent<CardIcon>().Init(PlayerController.Instance.GetUnitCard(unit.timeId));
				port2[i].transform.parent = team2Tf.FindChild("Items2");
				port2[i].transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[i,0],RoleStanceInfo.combatSetPos[i,1],-20);
				PortraitEventHandler peh = port2[i].GetComponent<PortraitEventHandler>();
				peh.posID = i;
			}
		}
		
		GameObject[] port3 = RoleStanceInfo.Instance().GetPortaits(3);
		for(int i=0;i<6;i++){
			if(port3[i]!=null){
				CardIcon unit = port3[i].GetComponent<CardIcon>();
				port3[i].GetComponent<CardIcon>().Init(PlayerController.Instance.GetUnitCard(unit.timeId));
				port3[i].transform.parent = team3Tf.FindChild("Items2");
				port3[i].transform.localPosition = new Vector3(RoleStanceInfo.combatSetPos[i,0],RoleStanceInfo.combatSetPos[i,1],-20);
				PortraitEventHandler peh = port3[i].GetComponent<PortraitEventHandler>();
				peh.posID = i;
			}
		}
	}
	
	/// <summary>
	/// Any index other than 2 or 3 falls back to the first team's page.
	/// </summary>
	private Transform EditingTeamTf{
		get{
			if(RoleStanceInfo.Instance().EditingFmtIndex ==1){
				return team1Tf;
			}else if(RoleStanceInfo.Instance().EditingFmtIndex ==2){
				return team2Tf;
			}else if(RoleStanceInfo.Instance().EditingFmtIndex ==3){
				return team3Tf;
			}else{
				return team1Tf;
			}
		}
	}

	
	//#################################EventListener#################################################
	//激活编队队伍中的物体的点击效果
	private void ActivateEventListener(int index)
	{
		// Enables click handling on the slot backgrounds under Items, which is separate from the
		// portraits under Items2. Indices outside 1–3 do nothing.
		if(index == 1){
			UnityEngine.Transform tf = team1Tf.FindChild("Items");
			for(int i=0;i<tf.childCount;i++){
				tf.GetChild(i).GetComponent<PortraitBKEventHandler>().ActivateEventListener();
			}
		}else if(index == 2){
			UnityEngine.Transform tf = team2Tf.FindChild("Items");
			for(int i=0;i<tf.childCount;i++){
				tf.GetChild(i).GetComponent<PortraitBKEventHandler>().ActivateEventListener();
			}
		}else if(index == 3){
			UnityEngine.Transform tf = team3Tf.FindChild("Items");
			for(int i=0;i<tf.childCount;i++){
				tf.GetChild(i).GetComponent<PortraitBKEventHandler>().ActivateEventListener();
			}
		}
	}
	
	//非激活编队队伍中的物体的点击效果
	private void DeactivateEventListener(int index)
	{
		// Mirror of ActivateEventListener, disabling the slot-background clicks of one team.
		if(index == 1){
			UnityEngine.Transform tf = team1Tf.FindChild("Items");
			for(int i=0;i<tf.childCount;i++){
				tf.GetChild(i).GetComponent<PortraitBKEventHandler>().DeactivateEventListener();
			}
		}else if(index == 2){
			UnityEngine.Transform tf = team2Tf.FindChild("Items");
			for(int i=0;i<tf.childCount;i++){
				tf.GetChild(i).GetComponent<PortraitBKEventHandler>().DeactivateEventListener();
			}
		}else if(index == 3){
			UnityEngine.Transform tf = team3Tf.FindChild("Items");
			for(int i=0;i<tf.childCount;i++){
				tf.GetChild(i).GetComponent<PortraitBKEventHandler>().DeactivateEventListener();
			}
		}
	}
	
	/// <summary>
	/// Shows "placed / limit" for the given formation. Once the count reaches the limit, clicks on
	/// empty slot backgrounds are disabled and the label turns red. Example: with a limit of 5,
	/// placing the fifth unit disables them, and removing one re-enables them.
	/// </summary>
	public void VerifyPortaits(int index){
		int number = RoleStanceInfo.Instance().GetNumber(index);
		UILabel countLabel = bottomLeftTweenTf.FindChild("Label1").GetComponent<UILabel>();
		countLabel.text =  string.Format(Localization.instance.Get("_CombatSet"),number,UIInfo.Instance().combatSetNumLimit);
		if(number >= UIInfo.Instance().combatSetNumLimit){
			DeactivateEventListener(index);
			countLabel.color = Color.red;
		}else{
			ActivateEventListener(index);
			countLabel.color = Color.white;
		}
	}
}
