/*
 * Shows the compose screen for one target card: the big card on the left, up to five material
 * slots, the gold cost and a compose button. Setting composeCardBaseId builds the target card, and
 * Show reads the player's compose info into the slots, formula fields and cost. ComposeCard checks
 * materials and gold, disables its button and sends the request. Ret_UserCardCompose plays the
 * compose animation and refreshes the info on success, or shows the error code otherwise, and
 * re-enables the button either way. The animation steps share mCard, useCards and mDropCard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComposeCardPane2 : UIPane
{
	private const string path = "GUI2.0/Prefabs/CardSystem/ComposeCardPane2";
	
	/// <summary>
	/// Slot 0 is the core icon and slots 1 to 4 hold the other materials. The indices match the
	/// needCardID positions used in InitComposeInfo.
	/// </summary>
	private UnityEngine.Transform[] useCards;
	private UnityEngine.Object baoliePrefab;
		
	public ComposeCardPane2() : base(path)
	{
		useCards = new UnityEngine.Transform[5];
		baoliePrefab = UnityEngine.Resources.Load("GUI2.0/Effect/compose/baokai");
		InitEvent ();
		mCard = leftTweenTf.FindChild("Card");
		useCards[0] = centerTweenTf.FindChild("CoreIcon");
		useCards[1] = centerTweenTf.FindChild("Icon1");
		useCards[2] = centerTweenTf.FindChild("Icon2");
		useCards[3] = centerTweenTf.FindChild("Icon3");
		useCards[4] = centerTweenTf.FindChild("Icon4");
		
		composePrice = bottomLeftTweenTf.FindChild("Cost/Label").GetComponent<UILabel>();
		mBottomRightTweenTf2 = go_pane.transform.FindChild("BottomRight2/TweenTransform");
		btnComposeGo = mBottomRightTweenTf2.FindChild("Button1").gameObject;
		// Both detail panes return to this pane's Show, which rereads the compose info before
		// showing again.
		UIEventListener.Get(btnComposeGo).onClick = ComposeCard;

		matDetailPane = new GeneralDetailPane(DetailShowMode.COMPOSE_MAT);
		matDetailPane.SetReturnCallback(Show);
		unitDetailPane = new UnitDetailPane(DetailShowMode.COMPOSE);
		unitDetailPane.SetReturnCallback(Show);
		
		
	}
	
	void InitEvent()
	{
		UIEventManager.Instance().Ret_UserCardCompose = Ret_UserCardCompose;
	}
	
	void Ret_UserCardCompose(CSEvent evt)
	{
		Loading.Instance().Hide();
		
		// User data 0 is the result code. A value of 0 means success, and any other value is
		// passed to ErrorCode to show its dialog.
		int ret = evt.GetUserData<int>(0);
		if(ret==0)
		{
			// 合成成功
			UICoroutineManager.Instance().StartCoroutine(ComposeCardAni());
			
			InitComposeInfo(mComposeCardBaseId);
		}
		else
		{
			ErrorCode.Instance().ShowErrorDialog(ret);
		}
		
		// Restores the handler that ComposeCard swapped for a no-op, on success and on failure
		// alike.
		UIEventListener.Get(btnComposeGo).onClick = ComposeCard;
	}
	
	CardType mCardType;
	int mComposeCardBaseId;
	/// <summary>
	/// Setting the id also derives mCardType and rebuilds the left card. It must be set before
	/// Show, because InitComposeInfo there reads mComposeCardBaseId.
	/// </summary>
	public int composeCardBaseId
	{
		get
		{
			return mComposeCardBaseId;
		}
		set
		{
			mComposeCardBaseId = value;
			mCardType  = IDUtil.GetCardType(mComposeCardBaseId);
			// The old card is detached before Destroy because Unity only destroys objects at the
			// end of the frame. Without detaching, the FindChild("Card") below could still find
			// the old card.
			if(leftTweenTf.FindChild("Card")!=null) 
			{
				GameObject card = leftTweenTf.FindChild("Card").gameObject;
				card.transform.parent = null;
				UnityEngine.Object.Destroy(card);
			}
			GameObject go;
			
			// Equip and treasure share the equip card prototype, while material and property share
			// the material one. Each card is placed at the same local position and named "Card" so
			// that later FindChild calls reach it.
			switch(mCardType)
			{
			case CardType.EQUIP:
			case CardType.TREASURE:
				go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Equip);
				go.transform.parent = leftTweenTf;
				go.transform.localPosition = new Vector3(250f, 7f, 0f);
				go.name = "Card";
				NGUITools.SetActive(go, true);
				break;
			case CardType.UNIT:
				go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Unit);
				go.transform.parent = leftTweenTf;
				go.transform.localPosition = new Vector3(250f, 7f, 0f);
				go.name = "Card";
				go.transform.parent = leftTweenTf;
				NGUITools.SetActive(go, true);
				break;
			case CardType.MATERIAL:
			case CardType.PROPERTY:
				go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Mat);
				go.transform.parent = leftTweenTf;
				go.transform.localPosition = new Vector3(250f, 7f, 0f);
				go.name = "Card";
				NGUITools.SetActive(go, true);
				break;
			default:
				Debug.LogError("error");
				break;
			}
			
			mCard = leftTweenTf.FindChild("Card");
			
			// Clicking the target card hides this pane and opens the unit or material detail pane
			// for the card's base id, with time id 0. Those panes call Show when they return.
			UIEventListener.Get(mCard.gameObject).onClick = delegate(GameObject cardGo)
			{
				Hide();
				BigCardControl ctrl = cardGo.GetComponent<BigCardControl>();

				// card type
				switch(ctrl.cardType)
				{
				case CardType.UNIT:
					unitDetailPane.timeId = 0;
					unitDetailPane.baseId = ctrl.baseId;
					unitDetailPane.Show();
					break;
				case CardType.EQUIP:
				case CardType.MATERIAL:
				case CardType.TREASURE:
					matDetailPane.TimeId = 0;
					matDetailPane.BaseId = ctrl.baseId;
					matDetailPane.Show();
					break;
				default:
					Debug.LogError("error");
					break;
				}
			};
			
			BigCardControl bigcard = leftTweenTf.FindChild("Card").GetComponent<BigCardControl>();
			// Fills the big card from the table row that matches mCardType. If the row is missing,
			// the card stays as the prototype left it.
			switch(mCardType)
			{
			case CardType.UNIT:
				DB_BaseUnit unitInfo;
				DBManager.Instance().FindBaseUnitData(composeCardBaseId, out unitInfo);
				if(unitInfo!=null)
				{
					bigcard.Init(unitInfo);
				}
				break;
			case CardType.EQUIP:
				DB_BaseEquip weapon;
				DBManager.Instance().FindBaseEquipData(composeCardBaseId, out weapon);
				if(weapon!=null)
				{
					bigcard.Init(weapon);
				}
				break;
			case CardType.TREASURE:
				DB_BaseTreasure armor;
				DBManager.Instance().FindBaseTreasureData(composeCardBaseId, out armor);
				if(armor!=null)
				{
					bigcard.Init(armor);
				}
				break;
			case CardType.MATERIAL:
				DB_BaseMaterial mat;
				DBManager.Instance().FindBaseMaterialData(composeCardBaseId, out mat);
				if(mat!=null)
				{
					bigcard.Init(mat);
				}
				break;
			default:
				Debug.LogError("error");
				break;
				
			}
		}
	}
	
	private void ShowUnitDetailPane(GameObject go)
	{
		
	}
	
	int formulaId;
	UILabel composePrice;
	int composePriceVal;

	Transform mBottomRightTweenTf2;
	GameObject btnComposeGo;
	GeneralDetailPane matDetailPane;
	UnitDetailPane  unitDetailPane;

	
	bool mCanCompose;
	
	List<int> usedCardBaseID;
	List<int> usedCardTimeID;
	int needMatNum;
	Transform mCard;
	
	int consumedFormulaId;
	int consumedFormulaNum;
	
	GameObject mDropCard;
	


	/// <summary>
	/// The checks run in order: materials first, then gold against composePriceVal. A player short
	/// of both sees only the material message.
	/// </summary>
	void ComposeCard(GameObject go)
	{
		// 合成公式中的素材数量不足
		if(!mCanCompose)
		{
			MessageBox.ShowMessage(string.Format(Localization.instance.Get("m_MatNotEnough")));
			return;
		}
		
		// 金币不足
		if(composePriceVal>PlayerController.Instance.Gold)
		{
			MessageBox.ShowMessage(string.Empty, string.Format(Localization.instance.Get("_NeedGold"), composePriceVal));
			return;
		}
		
		Loading.Instance().Show();
		// Swapping in a no-op handler blocks repeated requests until Ret_UserCardCompose puts
		// ComposeCard back.
		UIEventListener.Get(btnComposeGo).onClick = UIEventListenerExtension.NullVoidDelegate;
		
		PlayerController.Instance.ReqCardCompose(formulaId, usedCardTimeID, usedCardBaseID, consumedFormulaId, consumedFormulaNum, composePriceVal);
	}
	
	/// <summary>
	/// Turns on the input mask and disables the escape key for the whole sequence. The four steps
	/// run one after another, waiting 1, 0.5, 1 and 1 seconds, about 3.5 seconds in all, before
	/// both are restored.
	/// </summary>
	IEnumerator ComposeCardAni()
	{
		UIMaskManager.Instance().active = true;
		CardGame.activeEscKey = false;

		leftTweenTf.parent.GetComponent<GokitAniCtrl>().Play (true);
		yield return UICoroutineManager.Instance().StartCoroutine(MatDispear());
		yield return UICoroutineManager.Instance().StartCoroutine(MatFly());
		yield return UICoroutineManager.Instance().StartCoroutine(MaincardDispear());
		yield return UICoroutineManager.Instance().StartCoroutine(MaincardFly());
		
		CardGame.activeEscKey = true;
		UIMaskManager.Instance().active = false;
	}
		
	/// <summary>
	/// When the id has no compose info, the formula fields, slots and cost keep their previous
	/// values. Only the slot click handlers are rewired.
	/// </summary>
	private void InitComposeInfo(int targetId)
	{
		PlayerModel.ComposeInfo info = PlayerController.Instance.GetComposeInfo(targetId);
		
		if(info != null)
		{
			formulaId = info.id;
			usedCardBaseID = info.usedCardBaseID;
			usedCardTimeID = info.usedCardTimeID;
			needMatNum = info.needCardID.Length;
			// Only the first required card is checked. If it is a fragment, its id and count are
			// sent as the consumed formula; otherwise both are sent as 0.
			if(IDUtil.GetCardType(info.needCardID[0])==CardType.FRAGMENT)
			{
				// core 卡牌
				consumedFormulaId = info.needCardID[0];
				consumedFormulaNum = info.needCardNum[0];
			}
			else
			{
				consumedFormulaId = 0;
				consumedFormulaNum  = 0;
			}
			// 素材最多有5张，初始化素材信息
			for(int i=0; i<info.needCardID.Length; ++i)
			{
				useCards[i].GetComponent<ComposeMatControl>().Init(info.needCardID[i], info.needCardNum[i]);
			}
			// 空的素材也初始化一下
			for(int i=info.needCardID.Length; i<5; ++i)
			{
				useCards[i].GetComponent<ComposeMatControl>().InitAsNull();
			}
					
						
			composePrice.text = string.Format(Localization.instance.Get("_ConsumeGold"),info.useGold);
			composePriceVal = info.useGold;
			// ComposeCard reads this flag. A compose count of 0 or less blocks composing and shows
			// the materials message.
			mCanCompose = info.composeNum>0;
		}
		for(int i=0; i<useCards.Length; ++i)
		{
			UIEventListener.Get(useCards[i].gameObject).onClick = delegate(GameObject xx)
			{
				ComposeMatControl ctrl = xx.GetComponent<ComposeMatControl>();
				// A slot with base id 0 ignores the click. Any other slot opens the material
				// detail pane, which returns here through Show.
				if(ctrl.BaseId != 0)
				{
					Hide ();
					matDetailPane.TimeId = 0;
					matDetailPane.BaseId = ctrl.BaseId;
					matDetailPane.Show ();
				}
			};
		}
	}
	
	public override void Show ()
	{
		InitComposeInfo(mComposeCardBaseId);
		base.Show ();
	}
	
	/// <summary>
	/// Removes any drop card left from the last animation before the base pane's hide step.
	/// </summary>
	public override void Hide ()
	{
		if(mDropCard!=null)
		{
			UnityEngine.Object.Destroy(mDropCard);
		}
		base.PreHide ();
	}
	
	public override void HideAndClean ()
	{
		if(mDropCard!=null)
		{
			UnityEngine.Object.Destroy(mDropCard);
		}
		base.HideAndClean ();
	}
	
	IEnumerator MatDispear()
	{
		
		// Only the first needMatNum slots are animated. Their coroutines run in parallel, and this
		// step waits a fixed second rather than waiting for them to finish.
		for(int index=0;index < needMatNum; ++index)
		{
			UICoroutineManager.Instance().StartCoroutine(UIEffectManager.Instance.CardDispear(useCards[index], Vector3.zero));
		}
		yield return new WaitForSeconds(1f);
	}
	
	IEnumerator MatFly()
	{
		for(int index=0; index < needMatNum; ++index)
		{
			UICoroutineManager.Instance().StartCoroutine(UIEffectManager.Instance.CardFly(useCards[index], mCard, Vector3.zero));
		}
		yield return new WaitForSeconds(0.5f);
	}
	
	IEnumerator MaincardDispear()
	{
		
		// The target card stays inactive until the drop card is clicked; the callback set in
		// MaincardFly reactivates it.
		NGUITools.SetActive(mCard.gameObject, false);
		UICoroutineManager.Instance().StartCoroutine(UIEffectManager.Instance.BaoKai(mCard));
		yield return new WaitForSeconds(1f);
		
	}
	
	IEnumerator MaincardFly()
	{
		// The drop card goes under the shared temp node, offset -80 on z, and stays inactive until
		// ctrl.Show.
		mDropCard = UnityEngine.Object.Instantiate(Resources.Load("GUI2.0/Prefabs/Effect/ComposeDropCard")) as GameObject;
		
		ComposeDropCard ctrl = mDropCard.GetComponent<ComposeDropCard>();
		
		NGUITools.SetActive(mDropCard, false);
		
		mDropCard.transform.parent = UIInfo.Instance().tempNode.transform;
		mDropCard.transform.localPosition = new Vector3(0f , 0f, -80f);
		BigCardControl bigcard = mCard.GetComponent<BigCardControl>();
		// Card types without a case below keep the UNIT_CARD default.
		DropType dropType = DropType.UNIT_CARD;
		switch(mCardType)
		{
		case CardType.UNIT:
			dropType = DropType.UNIT_CARD;
			break;
		case CardType.EQUIP:
			dropType = DropType.EQUIP_CARD;
			break;
		case CardType.TREASURE:
			dropType = DropType.TREASURE_CARD;
			break;
		case CardType.MATERIAL:
			dropType = DropType.MATERIAL_CARD;
			break;
		}
		ctrl.Init(new DropItem(dropType, bigcard.baseId, bigcard.level), true);
		ctrl.ClickCallback = delegate(GameObject go)
		{
			NGUITools.SetActive(mCard.gameObject, true);
		};
		ctrl.Show();
		yield return new WaitForSeconds(1f);
	}
	

    void ComposeCardDebug(GameObject go)
    {
    }
}
