/*
 * Drives the combat card table UI: two rows of five CombatCardControl cards, player and enemy,
 * addressed through one index space where 0–4 are player slots and 5–9 are enemy slots (enemy slot
 * = index − 5). Card clicks send the current selection to HandCardController.PickCards and recolor
 * the cards, and once five are picked the play button slides in and playing calls Handout. The
 * controller's HandoutCard event animates the thrown cards and packs the survivors to the front of
 * each row. Its ReplenishCard event rebuilds each row from the new hand, creating pooled cards for
 * new entries and shifting old ones right. Cards are taken from and returned to
 * UIPrototypeManager's pool.
 */
using UnityEngine;
using System.Collections;

public class CombatPane : UIPane {


	/// <summary>
	/// Prefab path handed to the UIPane base constructor.
	/// </summary>
	private const string path = "GUI2.0/Prefabs/CombatUI/CombatPane";

    /// <summary>
    /// Holds the handlers registered in InitObserver; the implicit conversion at the end of the
    /// class hands this object out wherever the pane is used as an ObserverBase.
    /// </summary>
    private ObserverBase mObserver = new ObserverBase();
	private Transform mPlayerCardsTf;

	private Transform mEnemyCardsTf;

	/// <summary>
	/// Slot arrays indexed 0–4, where a null entry is an empty slot. OnHandoutCards leaves the
	/// survivors packed at the front, and ReplenishCards relies on that layout when it shifts them
	/// right.
	/// </summary>
	private CombatCardControl[] mPlayerCards;
	private CombatCardControl[] mEnemyCards;
	/// <summary>
	/// Turn indicator objects, created once in the constructor and kept inactive until ShowText
	/// runs.
	/// </summary>
	private GameObject playerRndTextGo;
	private GameObject enemyRndTextGo;
	
	/// <summary>
	/// Tween on the bottom bar that ShowPlayBtn retargets to slide the play button in or out.
	/// </summary>
	private PositionControl mPlayBtnPositionControl;

    public enum TextContent
    {
        DiFangHuiHe,
        WoFangHuiHe

    };
	public CombatPane () : base(path) 
    {
        InitObserver();
		mPlayerCardsTf = bottomLeftTweenTf.FindChild ("Table");
		mEnemyCardsTf = bottomRightTweenTf.FindChild ("Table");

		mPlayerCards = new CombatCardControl[5];
		mEnemyCards = new CombatCardControl[5];
		
		mPlayBtnPositionControl = bottomTweenTf.GetComponent<PositionControl>();

		// clickAction and playAction are static, so the most recently constructed pane handles
		// clicks for every card.
		CombatCardControl.clickAction = delegate(GameObject go) {
            
            int num = CombatCardControl.selectedCardList.Count;
            int[] selections = new int[num];
            for (int i = 0; i < num; i++)
            {
                CombatCardControl control = CombatCardControl.selectedCardList[i];
                // Converts to the combined index, so enemy slot 2 is sent as 7.
                selections[i] = control.isPlayer ? control.index : control.index + 5; 
                

            }
            HandCardController.Instance.PickCards(true, selections);
			// Runs after PickCards, so the highlight follows the bonus flags for the new
			// selection.
			ToggleCardsColor();

            // The button is shown only with exactly five cards selected; any other count slides it
            // away.
            if (CombatCardControl.selectedCardList.Count == 5)
            {
				ShowPlayBtn(true);
            }
            else
            {
				ShowPlayBtn(false);
            }
		};

        CombatCardControl.playAction = delegate(GameObject go) {

			// The play button does nothing unless five cards are selected.
			if(CombatCardControl.selectedCardList.Count == 5)
			{
				HandCardController.Instance.Handout(true);
				CombatCardControl.selectedCardList.Clear();
				ShowPlayBtn(false);
			}


		};

		UIEventListener.Get (bottomTweenTf.FindChild ("PlayButton").gameObject).onClick = CombatCardControl.playAction;
		
		// Parented under the shared UIInfo temp node rather than the pane, and hidden until
		// ShowTextAni activates it.
		playerRndTextGo = UnityEngine.Object.Instantiate(Resources.Load("GUI2.0/Prefabs/CombatUI/IndicateText")) as GameObject;
		playerRndTextGo.transform.parent = UIInfo.Instance().tempNode.transform;
		playerRndTextGo.transform.localScale = Vector3.one;
		playerRndTextGo.transform.localPosition = Vector3.one;
		NGUITools.SetActive(playerRndTextGo, false);
		
		enemyRndTextGo = UnityEngine.Object.Instantiate(Resources.Load("GUI2.0/Prefabs/CombatUI/EnemyRndText")) as GameObject;
		enemyRndTextGo.transform.parent = UIInfo.Instance().tempNode.transform;
		enemyRndTextGo.transform.localScale = Vector3.one;
		enemyRndTextGo.transform.localPosition = Vector3.one;
		NGUITools.SetActive(enemyRndTextGo, false);
    }
    public void InitObserver()
    {
        HandCardController.Instance.AddObserver("CombatPane", this);
        PlayerController.Instance.AddObserver("CombatPane", this);
        mObserver.RegisterEvent(CSEventID.HandoutCard, new ObserverBase.EventHandleFunction(OnHandoutCards));
        mObserver.RegisterEvent(CSEventID.ReplenishCard, new ObserverBase.EventHandleFunction(OnReplenishCards));
    }

    void OnHandoutCards(CSEvent evt)
    {
        bool isPlayer = evt.GetUserData<bool>(HandCardController.E_UserData_Handout.IsPlayer);
        int[] idxs = evt.GetUserData<int[]>(HandCardController.E_UserData_Handout.Index);

		// Sorting puts player indices (0–4) before enemy indices (5–9) in ascending order, which
		// both packing loops below depend on, since they walk idxs with one shared cursor.
		System.Array.Sort (idxs);

		int idx = -1;
        for (int time = 0; time < idxs.Length; time++)
        {
			idx = idxs[time];
			if( idx < 5)
			{
				// Passes the card's position in the batch and the batch size to its animation,
				// then frees the slot.
				mPlayerCards[idx].PlayThrowOutAnimation(time, idxs.Length);
				mPlayerCards[idx] = null;
			}else
			{
				mEnemyCards[idx - 5].PlayThrowOutAnimation(time, idxs.Length);
				mEnemyCards[idx - 5] = null;
			}

		}

		// Packs the surviving player cards left: index counts the thrown player slots seen so far,
		// and each survivor moves left by that amount. Example idxs {1,3,6}: slot 2 moves to 1 and
		// slot 4 to 2, giving [c0,c2,c4,null,null].
		int index = 0;
		for(int i = 0; i < 5; i++)
		{
			if(index < idxs.Length && i == idxs[index])
			{
                index++;
			}else
			{
				CombatCardControl card = mPlayerCards[i];
				if(index != 0 && card != null)
				{
					int idx1 = i - index;
					mPlayerCards[idx1] = mPlayerCards[i];
					mPlayerCards[i] = null;

					// Keeps the card's own index equal to its new slot, so later clicks report the
					// right selection.
					card.index = idx1;
				}
			}
		}

		// index carries on from the player loop and already points at the first enemy entry, while
		// shift counts only enemy throws. With idxs {1,3,6}, enemy slots 2, 3 and 4 move to 1, 2
		// and 3.
		int shift = 0;
		for(int i = 5; i < 10; i++)
		{
			if(index < idxs.Length && i == idxs[index])
			{
				index++;
				shift++;
			}else
			{
				CombatCardControl card = mEnemyCards[i - 5];
				
				if(shift != 0 && card != null)
				{
					int idx1 = i - 5 - shift;
                    mEnemyCards[idx1] = card;
                    mEnemyCards[i - 5] = null;
					
					card.index = idx1;
				}
				
			}
		}
	}
    
    /// <summary>
    /// handCards is the full hand after the draw, and newCards lists the new cards in the same
    /// order as they appear in it, so one forward cursor j is enough to find them.
    /// </summary>
    void ReplenishCards(bool isPlayer, Poker[] handCards, Poker[] newCards)
    {
        int num = handCards.Length;
        int[] throwIdxs = new int[num];

		// throwIdxs[i] is −1 for a new card; otherwise it is the number of new cards before slot
		// i, which is how far the old card must shift right from its packed position. Hand
		// [A,N,B,N,C] gives [0,−1,1,−1,2].
		int effCount = 0;
		for (int i = 0, j = 0; i < num; i ++) {
			if(j < newCards.Length && handCards[i].CompareToWithState(newCards[j]) == 0)
			{
				throwIdxs[i] = -1;
				j++;
				effCount++;
			}else
			{
				throwIdxs[i] = effCount;
			}
			
		}

		// Walks backward so each old card moves into a slot that is already free. In the example
		// above, C moves from 2 to 4, B from 1 to 2 and A stays at 0, while slots 3 and 1 get new
		// cards.
		for(int i = num - 1; i >= 0; i--)
		{
			if(throwIdxs[i] < 0)
			{
                Poker card = handCards[i];
                GameObject go = CreateCard(isPlayer);
                CombatCardControl control = go.GetComponent<CombatCardControl>();
                control.Init(isPlayer, card);
                
                control.index = i;
                if (isPlayer)
                {
                    mPlayerCards[i] = control;
                }
                else
                {
                    mEnemyCards[i] = control;
                }
                NGUITools.SetActive(go, true);
                control.PlayAppearAnimation();
			}else
			{
                CombatCardControl[] controls = isPlayer ? mPlayerCards : mEnemyCards;

				// A zero shift means the card is already in place, so only its move animation
				// plays.
				if(throwIdxs[i] != 0)
				{
					controls[i] = controls[i - throwIdxs[i]];
					controls[i - throwIdxs[i]] = null;
					controls[i].index = i;
				}

                controls[i].PlayMoveAnimation();
				
			}
		}
    }
    void OnReplenishCards(CSEvent evt)
    {
		// The selection is dropped because the cards in the rows are about to change.
		CombatCardControl.selectedCardList.Clear();
		
        bool isLeftOverLimit = evt.GetUserData<bool>(HandCardController.E_UserData_Replenish.IsLeftOverLimit);
        Poker[] leftCards = evt.GetUserData<Poker[]>(HandCardController.E_UserData_Replenish.LeftCards);
        Poker[] newLeftCards = evt.GetUserData<Poker[]>(HandCardController.E_UserData_Replenish.NewLeftCards);
        Poker[] rightCards = evt.GetUserData<Poker[]>(HandCardController.E_UserData_Replenish.RightCards);
        Poker[] newRightCards = evt.GetUserData<Poker[]>(HandCardController.E_UserData_Replenish.NewRightCards);
        // The left data feeds the player row and the right data the enemy row; a side with no new
        // cards is left untouched.
        if (newLeftCards.Length != 0)
        {
            ReplenishCards(true, leftCards, newLeftCards);
        }
        if (newRightCards.Length != 0)
        {
            ReplenishCards(false, rightCards, newRightCards);
        }
    }
	public void ToggleCardsColor()
	{
		int i = 0;
		// Entries 0–4 color the player slots and later entries enemy slot i − 5: HighLight when
		// the flag is true, Noraml otherwise.
		foreach(bool inBonus in HandCardController.Instance.CardInBonus)
		{
			if(i < 5)
			{
				mPlayerCards[i].state = inBonus ? CombatCardControl.State.HighLight : CombatCardControl.State.Noraml;
			}else
			{
				mEnemyCards[i - 5].state = inBonus ? CombatCardControl.State.HighLight : CombatCardControl.State.Noraml;
			}
			i++;
		}
	}
	
	private void ShowPlayBtn(bool show)
	{
		if(show)
		{
			// Each tween starts from the current position, so reversing mid-slide continues from
			// where the button is. Show targets zero and hide targets 160 units below.
			mPlayBtnPositionControl.from = mPlayBtnPositionControl.transform.localPosition;
			mPlayBtnPositionControl.to = Vector3.zero;
			mPlayBtnPositionControl.Play();
		}else
		{
			mPlayBtnPositionControl.from = mPlayBtnPositionControl.transform.localPosition;
			mPlayBtnPositionControl.to = new Vector3(0, -160, 0);
			mPlayBtnPositionControl.Play();
		}
	}
	
	/// <summary>
	/// Activates the chosen indicator, calls its MultiAlphaControl.Play(false) and holds it for 1.5
	/// s, then waits on HideTextAni, which leaves it inactive.
	/// </summary>
	IEnumerator ShowTextAni(bool isPlayer)
	{
		if(isPlayer)
		{
			NGUITools.SetActive(playerRndTextGo, true);
			playerRndTextGo.GetComponent<MultiAlphaControl>().Play(false);
		}else
		{
			NGUITools.SetActive(enemyRndTextGo, true);
			enemyRndTextGo.GetComponent<MultiAlphaControl>().Play(false);
		}

		yield return new WaitForSeconds(1.5f);
		yield return UICoroutineManager.Instance().StartCoroutine (HideTextAni(isPlayer));

	}
    public void ShowText(TextContent text)
    {
        // Only WoFangHuiHe starts the player indicator; DiFangHuiHe does nothing.
        switch (text)
        {
            case TextContent.WoFangHuiHe:
				UICoroutineManager.Instance().StartCoroutine(ShowTextAni(true));
                break;
            case TextContent.DiFangHuiHe:
                break;
        }
    }
	IEnumerator HideTextAni(bool isPlayer)
	{
		// The fade runs only if the object is still active, but it is deactivated after 0.5 s
		// either way.
		if(isPlayer && playerRndTextGo.active)
		{
            playerRndTextGo.GetComponent<MultiAlphaControl>().Play(true); 
		}else if(!isPlayer && enemyRndTextGo.active)
		{
            enemyRndTextGo.GetComponent<MultiAlphaControl>().Play(true); 
		}		
		yield return new WaitForSeconds(0.5f);
		if(isPlayer)
			NGUITools.SetActive(playerRndTextGo, false);
		else 
			NGUITools.SetActive(enemyRndTextGo, false);

	}
	
	public void ChangeCardSelectState(int idx, bool pick)
	{
		// Uses the combined index: 0–4 player slots, 5–9 enemy slot idx − 5.
		if(idx < 5)
		{
			mPlayerCards[idx].selected = pick;
		}else 
		{
			mEnemyCards[idx - 5].selected = pick;
		}
	}
	
    public override void Hide()
    {
        // Pooled cards go back to the pool before the base class hides the pane.
        ClearCards();
        base.Hide();
    }
    public void ClearCards()
    {
        for (int i = 0; i < mPlayerCards.Length; i++)
        {
			if(mPlayerCards[i]!=null)
			{
				ReturnCard(mPlayerCards[i].gameObject);
				mPlayerCards[i] = null;
			}
        }
        for (int i = 0; i < mEnemyCards.Length; i++)
        {
			if(mEnemyCards[i]!=null)
			{
				ReturnCard(mEnemyCards[i].gameObject);
				mEnemyCards[i] = null;
			}
        }
    }
    public GameObject CreateCard(bool isPlayer)
    {
        // The pooled card is reset to Noraml and reparented under the row's table.
        GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Combat_Card);
		go.GetComponent<CombatCardControl>().state = CombatCardControl.State.Noraml;
        NGUITools.SetActive(go, true);
        if (isPlayer)
        {
            go.transform.parent = mPlayerCardsTf;
        }
        else
        {
            go.transform.parent = mEnemyCardsTf;
        }
        return go;
    }
    public void ReturnCard(GameObject go)
    {
        // Resets the collider, scale and state, so a card handed out again by the pool starts from
        // defaults.
        go.GetComponent<Collider>().enabled = true;
        go.transform.localScale = Vector3.one;
        go.GetComponent<CombatCardControl>().state = CombatCardControl.State.Noraml;

        UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Combat_Card, go);
    }

    public void ActivateCards()
    {
        
        // Null slots are skipped, since rows can have gaps between a handout and the next
        // replenish.
        foreach (CombatCardControl ctrl in mPlayerCards)
        {
            if (ctrl != null)
            {
                ctrl.Activate();
            }
        }
        foreach (CombatCardControl ctrl in mEnemyCards)
        {
            if (ctrl != null)
            {
                ctrl.Activate();
            }
        }
    }
    public void DeactivateCards()
    {
        foreach (CombatCardControl ctrl in mPlayerCards)
        {
            if (ctrl != null)
            {
                ctrl.Deactivate();
            }
        }
        foreach (CombatCardControl ctrl in mEnemyCards)
        {
            if (ctrl != null)
            {
                ctrl.Deactivate();
            }
        }
    }

    /// <summary>
    /// Lets the pane be passed as its ObserverBase, handing over mObserver with its registered
    /// handlers.
    /// </summary>
    public static implicit operator ObserverBase(CombatPane ui)
    {
        return ui.mObserver;
    }

}
