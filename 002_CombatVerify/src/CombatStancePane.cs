/*
 * Runs the pre-battle stance screen. It lays out the player's six formation slots under one node
 * and the enemy units under a second node, plays an entrance sequence, and then lets the player
 * start a manual or auto battle or withdraw. Player slot icons are recorded in the static
 * ChangeStanceHandler.gos array, and CurFormation reads their originPosIndex values back as the
 * formation to save and send to CombatState. Setting CurFormationIdx rebuilds the player slots and
 * shows the Combat button only when the stored formation has a positive entry. Both exit paths
 * save the formation when it is the player's own, return icons to the pool and destroy the pane.
 */
using UnityEngine;
using System.Collections;


public class CombatStancePane : UIPane
{
    const string path = "GUI2.0/Prefabs/CombatUI/CombatStancePane";

    /// <summary>
    /// Parent of the player slot icons; tempNode2 holds the enemy icons, parked 500 units up until
    /// Play moves them in.
    /// </summary>
    GameObject tempNode;

    GameObject tempNode2;

    UILabel teamLabel;

    GameObject mCombatBtnGo;

    GameObject mBackBtnGo;

    GameObject mAutoBtnGo;

    ScatteredRoad mScatteredRoad1;

    ScatteredRoad mScatteredRoad2;

    ScatteredRoad mScatteredRoad3;

    MultiAlphaControl multiAlphaControl;
    /// <summary>
    /// True while showing the player's own formation. It decides whether SaveFormation writes
    /// anything and which branch Play takes.
    /// </summary>
    bool mIsSelf = false;
	/// <summary>
	/// Backing field for CurFormationIdx; write through the property so the icons and button state
	/// follow.
	/// </summary>
	private int mCurFormationIdx;
    public CombatStancePane() : base(path)
    {
        centerTweenTf.FindChild("bg").GetComponent<UIStretch>().uiCamera = UIInfo.Instance().D2UICamera;
        tempNode = centerTweenTf.FindChild("Items").gameObject;
        tempNode2 = centerTweenTf.FindChild("Items2").gameObject;

        mCombatBtnGo = bottomTweenTf.FindChild("CombatButton").gameObject;
        mBackBtnGo = bottomTweenTf.FindChild("BackButton").gameObject;
        mAutoBtnGo = bottomTweenTf.FindChild("AutoButton").gameObject;
        mScatteredRoad1 = centerTweenTf.FindChild("Road1/ScatteredRoad").GetComponent<ScatteredRoad>();
        mScatteredRoad2 = centerTweenTf.FindChild("Road2/ScatteredRoad").GetComponent<ScatteredRoad>();
        mScatteredRoad3 = centerTweenTf.FindChild("Road3/ScatteredRoad").GetComponent<ScatteredRoad>();

        multiAlphaControl = centerTweenTf.FindChild("Grid").GetComponent<MultiAlphaControl>();
        // The grid starts fully transparent and is faded in by Play.
        multiAlphaControl.alpha = 0;
        // Combat and Auto share one handler, which tells them apart by the clicked object.
        UIEventListener.Get(mCombatBtnGo).onClick = OnStartBattle;
        UIEventListener.Get(mBackBtnGo).onClick = OnBtnWithdraw;
        UIEventListener.Get(mAutoBtnGo).onClick = OnStartBattle;

        UpdateCombatInfo();

		// Goes through the property setter, so it also builds the player icons and sets the Combat
		// button's visibility.
		CurFormationIdx = RoleStanceInfo.Instance().DefaultFmtIndex;
    }

    void UpdateCombatInfo()
    {
        UILabel title = leftTweenTf.FindChild("Title/Name").GetComponent<UILabel>();
        UILabel numLabel = leftTweenTf.FindChild("Title/Label").GetComponent<UILabel>();
        UILabel sdLabel = leftTweenTf.FindChild("Title/ShadowLabel").GetComponent<UILabel>(); 
        // Adventure and activity battles each look up their own section data; other combat types
        // leave the labels unchanged.
        if (CombatState.CombatType == BatType.PVE_ADVENTURE)
        {
            DB_SectionInfo info;
            if (DBManager.Instance().FindSectionData(CombatState.Instance.CurSecID, out info))
            {
                title.GetComponent<UILabel>().text = info.section_name;
                sdLabel.text = info.section_name;
                // {0} is CurBatIndex + 1 wrapped in NGUI color markup and {1} is the total, so
                // index 0 of 3 battles shows 1/3.
                numLabel.GetComponent<UILabel>().text = string.Format("[FFFF3F]{0}[-]/{1}", CombatState.Instance.CurBatIndex + 1, CombatState.Instance.TotalBatNum);
            }
        }
        else
        {

            DBManager.ActivitySectionData info;
            if (CombatState.CombatType == BatType.PVE_ACTVITY && DBManager.Instance().FindActivitySectionData(CombatState.Instance.CurSecID, out info))
            {
                title.GetComponent<UILabel>().text = info.name;
                sdLabel.text = info.name;
                numLabel.GetComponent<UILabel>().text = string.Format("[FFFF3F]{0}[-]/{1}", CombatState.Instance.CurBatIndex + 1, CombatState.Instance.TotalBatNum);

            }
        }
    }
    void OnBtnWithdraw(GameObject go)
    {
        // Confirmation is asked only after the first battle. In the first battle it exits at once
        // after stopping every coroutine on UICoroutineManager, which includes the Play sequence.
        if (CombatState.Instance.CurBatIndex != 0)
        {
            MessageBox.ShowMessage(string.Empty, "您确定要退出战斗吗？", ExitCombat);
        }
        else
        {
            UICoroutineManager.Instance().StopAllCoroutines();
            ExitCombat(null);
        }
    }
    void ExitCombat(GameObject go)
    {
        SaveFormation();
        CombatState.Instance.WithdrawBattle();
        Recycle();
        HideAndClean();
    }


	/// <summary>
	/// Walks children from last to first and detaches each before Destroy, because Unity defers
	/// destruction to the end of the frame and the child would otherwise still count toward
	/// childCount. It then empties the shared gos slots.
	/// </summary>
	static void ClearTransform(Transform parent)
	{
		int clear = parent.childCount;
		for(;clear > 0; clear--)
		{
			GameObject go = parent.GetChild(clear - 1).gameObject;
			go.transform.parent = null;
			UnityEngine.MonoBehaviour.Destroy(go);
		}
		for(int j = 0;j<ChangeStanceHandler.gos.Length;j++)
		{
			ChangeStanceHandler.gos[j] = null;
		}
	}
	/// <summary>
	/// Rebuilds all six player slots from formation index's portraits, records each in gos and sets
	/// its posID.
	/// </summary>
	public static void InstantiatePlayerCards(int index, Transform parent)
	{
        
		ClearTransform(parent);
		
		for(int i = 0;i<6;i++)
		{
        GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Stance);
			go.transform.parent = parent;

			go.transform.localPosition = new Vector3(RoleStanceInfo.combatPlayerPos[i, 0], RoleStanceInfo.combatPlayerPos[i, 1], -20);
			
			ChangeStanceHandler.gos[i] = go;
			
			ChangeStanceHandler control = go.GetComponent<ChangeStanceHandler>();
			control.posID = i;
			// An occupied slot copies the portrait's BaseId and PromotionLevel and gets a 1-based
			// originPosIndex; an empty slot gets 0. With portraits only in slots 0 and 2,
			// CurFormation reads [1,0,3,0,0,0].
			if(RoleStanceInfo.Instance().GetPortaits(index)[i] != null)
			{
				CardIcon icon = RoleStanceInfo.Instance().GetPortaits(index)[i].GetComponent<CardIcon>();
				control.Init(true, icon.BaseId, icon.PromotionLevel);

				control.originPosIndex = i+1;
			}else
			{
				control.Init(true, 0, 0);
				control.originPosIndex = 0;
			}
		}
        NGUITools.SetActive(parent.gameObject, true);
	}
	public void ChangeRoleStance(BatUserInfo friendInfo, BatUserInfo enyInfo)
	{
        // Friend layout: mIsSelf is false, friend units are shown at promotion level 1, and the
        // Back button is shrunk.
        mIsSelf = false;
		ClearTransform(tempNode.transform);
		
		for(int i = 0;i<friendInfo.BatUnits.Length;i++)
		{
        GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Stance);
			go.transform.parent = tempNode.transform;
			go.transform.localPosition = new Vector3(RoleStanceInfo.combatPlayerPos[i, 0], RoleStanceInfo.combatPlayerPos[i, 1], -20);
			
			ChangeStanceHandler.gos[i] = go;
			
			ChangeStanceHandler control = go.GetComponent<ChangeStanceHandler>();
			control.posID = i;
			if(friendInfo.BatUnits[i] != null)
			{
				control.Init(true, friendInfo.BatUnits[i].BaseId, 1);
				control.originPosIndex = i+1;
			}else
			{
				control.Init(true, 0, 1);
				control.originPosIndex = 0;
			}
			
		}
        // The enemy node is parked 500 units up until Play moves it back to zero.
        tempNode2.transform.localPosition = new Vector3(0, 500, 0);
        for (int i = 0; i < enyInfo.BatUnits.Length; i++)
        {
        GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Stance);
            go.transform.parent = tempNode2.transform;
            go.transform.localPosition = new Vector3(RoleStanceInfo.combatEnemyPos[i, 0], RoleStanceInfo.combatEnemyPos[i, 1], -20);

            // Enemy icons are not stored in gos, so CurFormation only ever sees player slots.
            ChangeStanceHandler control = go.GetComponent<ChangeStanceHandler>();
            if (enyInfo.BatUnits[i] != null)
            {
                control.Init(false, enyInfo.BatUnits[i].BaseId, 1);
            }
            else
            {
                control.Init(false, 0, 1);
            }
        }
        // Scales the Back button down to UIInfo.closeToZero.
        mBackBtnGo.transform.localScale = UIInfo.closeToZero;
	}

    public void ChangeRoleStance(BatUserInfo enyInfo, bool isPrevBattleCfg)
    {
        // Own layout: the player slots come from the default formation and the enemies are laid
        // out as in the friend case.
        mIsSelf = true;
        InstantiatePlayerCards(RoleStanceInfo.Instance().DefaultFmtIndex, tempNode.transform);
        tempNode2.transform.localPosition = new Vector3(0, 500, 0);
        for (int i = 0; i < enyInfo.BatUnits.Length; i++)
        {
        GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Stance);
            go.transform.parent = tempNode2.transform;
            go.transform.localPosition = new Vector3(RoleStanceInfo.combatEnemyPos[i, 0], RoleStanceInfo.combatEnemyPos[i, 1], -20);

            ChangeStanceHandler control = go.GetComponent<ChangeStanceHandler>();
            if (enyInfo.BatUnits[i] != null)
            {
                control.Init(false, enyInfo.BatUnits[i].BaseId, 1);
            }
            else
            {
                control.Init(false, 0, 1);
            }
        }
    }
	public override void Show()
	{
        // Reset on every Show so the grid fade replays.
        multiAlphaControl.alpha = 0;
		base.Show();
		UICoroutineManager.Instance().StartCoroutine(Play());
	}
	/// <summary>
	/// Entrance timeline: roads and player icons at once, the grid fade at 3 s, then enemies, then
	/// the bottom bar, and finally icon scales are reset.
	/// </summary>
	IEnumerator Play()
	{
		mScatteredRoad1.Play();
		mScatteredRoad2.Play();
		mScatteredRoad3.Play();
		// Player icons start immediately, last child first.
		for(int i = tempNode.transform.childCount; i> 0;i--)
		{
			tempNode.transform.GetChild(i-1).GetComponent<ChangeStanceHandler>().Play();
		}
		
		yield return new WaitForSeconds(3f);
		multiAlphaControl.Play();
		yield return new WaitForSeconds(0.5f);
        if (mIsSelf)
        {
            tempNode2.transform.localPosition = Vector3.zero;
            for (int i = tempNode2.transform.childCount; i > 0; i--)
            {
                GameObject go = tempNode2.transform.GetChild(i - 1).gameObject;
                // Each enemy icon is deactivated and then its handler's Play is called.
                NGUITools.SetActive(go, false);
                ChangeStanceHandler handler = go.GetComponent<ChangeStanceHandler>();
                handler.Play();
            }
        }
        else
        {
            // The friend branch adds a bubble message and an extra 0.5 s before the enemies
            // appear.
            BubbleTextManager.Instance().Show(Localization.instance.Get("m_FriendOnRoad"));

            yield return new WaitForSeconds(0.5f);
            tempNode2.transform.localPosition = Vector3.zero;
            for (int i = tempNode2.transform.childCount; i > 0; i--)
            {
                GameObject go = tempNode2.transform.GetChild(i - 1).gameObject;
                NGUITools.SetActive(go, false);
                ChangeStanceHandler handler = go.GetComponent<ChangeStanceHandler>();
                handler.Play();
            }
        }
		yield return new WaitForSeconds(0.5f);
		
		// The bottom bar tweens to zero over 0.5 s; hiding would target 130 units below.
		ShowBottomAnimation(true);
		
		yield return new WaitForSeconds(0.2f);
		// After 0.2 s every icon's scale is forced back to one.
		for(int i = tempNode.transform.childCount; i> 0;i--)
		{
			tempNode.transform.GetChild(i-1).localScale = Vector3.one;
		}
		for(int i = tempNode2.transform.childCount; i> 0;i--)
		{
			tempNode2.transform.GetChild(i-1).localScale = Vector3.one;
		}
	}
	
	void ShowBottomAnimation(bool show)
	{
		if(show)
		{
			TweenPosition.Begin(bottomTweenTf.gameObject, 0.5f, Vector3.zero);
		}else
		{
			TweenPosition.Begin(bottomTweenTf.gameObject, 0.5f, new Vector3(0, -130));
		}
	}
	private void SaveFormation ()
	{
		// Only the player's own formation is written; a friend's layout is not saved.
		if(mIsSelf)
			RoleStanceInfo.Instance().SetFormation(CurFormationIdx,CurFormation);
	}

    void OnStartBattle(GameObject go)
    {
		SaveFormation ();
		// A formation index of 0 falls back to PlayerController's default index.
		CombatState.Instance.ChangeBatFmt(CurFormationIdx != 0 ? CurFormationIdx : PlayerController.Instance.DefaultFmtIndex,CurFormation);

        // Clicks from any other object stop after the save and ChangeBatFmt.
        if (go == mAutoBtnGo)
        {
			CombatState.Instance.CheckAssetAndStartBattle(true, ReadyStartBattle);
        }
        else if (go == mCombatBtnGo)
        {
			CombatState.Instance.CheckAssetAndStartBattle(false, ReadyStartBattle);
        }
    }

    /// <summary>
    /// Callback given to CheckAssetAndStartBattle, receiving the auto flag chosen in OnStartBattle.
    /// </summary>
    private void ReadyStartBattle( bool autoBat )
    {
        
        CombatState.Instance.StartBattle(autoBat);
        // Stops the entrance sequence before Recycle and HideAndClean dispose of the pane's
        // objects.
        UICoroutineManager.Instance().StopAllCoroutines();
        Recycle();
        HideAndClean();
    }


    public override void HideAndClean()
    {
        // Destroys the pane's root object.
        MonoBehaviour.Destroy(go_pane);
    }

    private int CurFormationIdx
    {
        get
        {
			return mCurFormationIdx;
        }
		set
		{
			mCurFormationIdx = value;
			RoleStanceInfo.Instance().EditingFmtIndex = value;
			// Only values 1–3 rebuild the icons; any other value keeps whatever is under tempNode.
			switch (value)
			{
				case 1:
					InstantiatePlayerCards(1, tempNode.transform);
					break;
				case 2:
					InstantiatePlayerCards(2, tempNode.transform);
					break;
				case 3:
					InstantiatePlayerCards(3, tempNode.transform);
					break;
			}


			int[] fmt = RoleStanceInfo.Instance().GetFormation(value);
			// allZero becomes true as soon as any entry is positive, and the Combat button is then
			// shown. {0,0,2,0,0,0} shows it, and all entries ≤ 0 hide it.
			bool allZero = false;
			foreach (int item in fmt)
			{
				if (item > 0)
				{
					allZero = true;
					break;
				}
			}
			if (!allZero)
			{
				NGUITools.SetActive(mCombatBtnGo, false);
			}
			else
			{
				NGUITools.SetActive(mCombatBtnGo, true);
			}
			
		}
    }

    /// <summary>
    /// Reads slots 0–5 of ChangeStanceHandler.gos, so all six must be set, as
    /// InstantiatePlayerCards does. The result holds each slot's originPosIndex.
    /// </summary>
    private int[] CurFormation
    {
        get
        {
            int[] fmt = new int[6];

            for (int i = 0; i < 6; i++)
            {

                fmt[i] = ChangeStanceHandler.gos[i].GetComponent<ChangeStanceHandler>().originPosIndex;

            }
            return fmt;
        }
    }
	
	/// <summary>
	/// Hands every icon under both nodes back to the pool, last child first.
	/// </summary>
	void Recycle()
	{
		int i = tempNode.transform.childCount;
		for(;i>0;i--)
		{
        UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.CardIcon_Stance, tempNode.transform.GetChild(i - 1).gameObject);
		}
		i = tempNode2.transform.childCount;
		for(;i>0;i--)
		{
        UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.CardIcon_Stance, tempNode2.transform.GetChild(i - 1).gameObject);
		}

	}

}
