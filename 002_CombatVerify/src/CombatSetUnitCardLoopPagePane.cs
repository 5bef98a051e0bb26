/*
 * Lists the unit cards that may go into a formation slot. The unit already in the slot is pinned
 * first, and every card shows its hp and power compared with that unit. FilterCards builds the
 * list, CreateCard and InitCard fill card objects, and objects are pooled as Card_Unit.
 */
using UnityEngine;
using System.Collections.Generic;


class CombatSetUnitCardLoopPagePane : CardLoopPagePane {
	
	public int entryUnitTimeId = 0;
	/// <summary>
	/// Base card id of the entry unit, or 0 when there is no entry unit or it is not found.
	/// </summary>
	public int entryUnitBaseId {
		get{
			if(entryUnitTimeId != 0){
				UnitModel model = PlayerController.Instance.GetUnitCard(entryUnitTimeId);
				if(model != null)
					return model.BaseCardId;
			}
			return 0;
		}
	}	//上阵卡牌为0,则佣兵本集合操作，就是总牌组
	
	private int mInitHp = 0;
	private int mInitPower = 0;
	
	public CombatSetUnitCardLoopPagePane () : base(){
		gameObject.name = "CombatSetUnitCardLoopPagePane";
	}
		
	/// <summary>
	/// With an entry unit and page 0 showing, this is the entry unit's card.
	/// </summary>
	public Transform GetFirstCard(){
		Transform pageTf = mLoopPagePanel.GetPageTransform(1);
		if(pageTf != null){
			if(pageTf.childCount > 0){
				Transform cardTf = pageTf.GetChild(0);
				if(cardTf != null)
					return cardTf;
			}
		}	
		return null;
	}
	
	protected override void FilterCards ()
	{
		mCardIds.Clear();
		
		if(entryUnitTimeId != 0){
			UnitModel model = PlayerController.Instance.GetUnitCard(entryUnitTimeId);
			mInitHp = model.BaseHP;
			mInitPower = model.BasePower;
		}else{
			mInitHp = 0;
			mInitPower = 0;
		}


		SortedDictionary<int,UnitModel>.Enumerator iterator = PlayerController.Instance.UnitEnumerator;
		while(iterator.MoveNext()){
			UnitModel card = iterator.Current.Value;
			// Skipped: the entry unit itself, units in training, and units whose base card is
			// already in the formation being edited, unless that base card is the entry unit's
			// own.
			if(card.UnitId == entryUnitTimeId || (card.BaseCardId != entryUnitBaseId && RoleStanceInfo.Instance().CurEditingFmtCardBaseIds.Contains(card.BaseCardId)) || CardsInfo.trainingCardsTimeIds.Contains(card.UnitId))
				continue;
			
			mCardIds.Add(card.UnitId);
		}
		
		CombatSetUnitSortComparer comparer = new CombatSetUnitSortComparer();
		mCardIds.Sort(comparer);
		
		if(entryUnitTimeId != 0){
			UnitModel model = PlayerController.Instance.GetUnitCard(entryUnitTimeId);
			mInitHp = model.BaseHP;
			mInitPower = model.BasePower;
			// Inserted after sorting so the entry unit is always first.
			mCardIds.Insert(0,entryUnitTimeId);
		}	
	}
	
	protected override GameObject CreateCard (int timeId)
	{
		GameObject card = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Unit);
		if(card != null){
			BigCardControl bcc = card.GetComponent<BigCardControl>();
			UnitModel model = PlayerController.Instance.GetUnitCard(timeId);
			bcc.Init(model);
			NGUITools.SetActive(card,false);
			// Only the entry unit keeps the used-or-locked sprite and is marked used; every other
			// card has that sprite shrunk away.
			if(timeId != entryUnitTimeId){
				bcc.usedOrLockedSprite.transform.localScale = UIInfo.closeToZero;
			}else{
				bcc.used = true;
			}

			// Example: entry hp 100 and candidate hp 120 give addValue1 20; with no entry unit the
			// baselines are 0, so raw stats show.
			bcc.addValue1 = bcc.hp - mInitHp;
			bcc.addValue2 = bcc.power - mInitPower;
			
			UIEventListener.Get(card).onClick = cardClickCallback;	
		}
		return card;
	}
	
	/// <summary>
	/// Blank placeholder that pads pages to eight cards.
	/// </summary>
	protected override GameObject CreateCard ()
	{
		GameObject card = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Unit);
		if(card != null){
			card.transform.localScale = UIInfo.closeToZero;

			NGUITools.SetActive(card,false);
			
			UIEventListener uiel = UIEventListener.Get(card);
			uiel.onClick = cardClickCallback;	
		}
		return card;
	}
	
	protected override void RecycleCardGameobject (GameObject go)
	{
		go.transform.localScale = Vector3.one;
		UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Card_Unit,go);
	}
	
	/// <summary>
	/// Refills a slot while paging: the sprite is hidden on every card except the entry unit, and
	/// the deltas are recomputed.
	/// </summary>
	protected override void InitCard (GameObject go, int timeId)
	{		
		go.transform.localScale = Vector3.one;
		UnitModel unitCard = PlayerController.Instance.GetUnitCard(timeId);
		BigCardControl bcc = go.GetComponent<BigCardControl>();		
		bcc.Init(unitCard);
		if(timeId != entryUnitTimeId){
			bcc.usedOrLockedSprite.transform.localScale = UIInfo.closeToZero;
		}
		
		bcc.addValue1 = bcc.hp - mInitHp;
		bcc.addValue2 = bcc.power - mInitPower;
		UIEventListener.Get(go).onClick = cardClickCallback;
	}
}
