/*
 * Lets the player choose equipment for one slot of one unit. FilterCards gathers the unit's
 * current item for that slot and every free item that fits the slot. Each card then shows how its
 * stats differ from the item named by entryEquipTimeId. CreateCard and InitCard apply the same
 * delta rules, and all objects come from and return to the Card_Equip pool.
 */
using UnityEngine;
using System.Collections.Generic;


class CombatSetEquipCardLoopPagePane : CardLoopPagePane {
	
	/// <summary>
	/// Unit being equipped, and the item whose stats are the baseline; an item id of 0 gives a
	/// baseline of zero.
	/// </summary>
	public int entryUnitTimeId = 0;
	public int entryEquipTimeId = 0;
	
	public EquipSlot equipSlot;
	
	private int mInitHp = 0;
	private int mInitPower = 0;
	
	public CombatSetEquipCardLoopPagePane () : base(){
	}
		
	/// <summary>
	/// Returns the first child of slot 1, the slot that holds the current page, or null when the
	/// slot is missing or empty.
	/// </summary>
	public Transform GetFirstCard(){
		Transform pageTf = mLoopPagePanel.GetPageTransform(1);
		if(pageTf != null){
			if(pageTf.childCount > 0){
				Transform cardTf = pageTf.GetChild(0);
				return cardTf;
			}
		}	
		return null;
	}
	
	protected override void FilterCards ()
	{
		// Always opens on the first page, overriding the page saved by Hide.
		mPageIndex = 0;

		if(entryEquipTimeId != 0){
			EquipCard card = PlayerController.Instance.GetEquipCard(entryEquipTimeId);
			mInitHp = card.Hp;
			mInitPower = card.Power;
		}else{
			mInitHp = 0;
			mInitPower = 0;
		}

		mCardIds.Clear();


		UnitModel unitModel = PlayerController.Instance.GetUnitCard(entryUnitTimeId);

		EquipCard oldEquipCard = null;
		// The unit's current item for the chosen slot is added before the inventory scan, but the
		// later sort can move it away from first place.
		if(unitModel != null){
			switch(equipSlot){
			case EquipSlot.Weapon:
				oldEquipCard = unitModel.GetEquipBySlot(EquipSlot.Weapon);
				if(oldEquipCard != null)
					mCardIds.Add(oldEquipCard.EquipId);
				break;
			case EquipSlot.Armor:
				oldEquipCard = unitModel.GetEquipBySlot(EquipSlot.Armor);
				if(oldEquipCard != null)
					mCardIds.Add(oldEquipCard.EquipId);
				break;
			case EquipSlot.Medal:
				oldEquipCard = unitModel.GetEquipBySlot(EquipSlot.Medal);
				if(oldEquipCard != null)
					mCardIds.Add(oldEquipCard.EquipId);
				break;
			}
		}
		
		SortedDictionary<int,EquipCard>.Enumerator iterator = PlayerController.Instance.EquipEnumerator;
		while(iterator.MoveNext()){
			EquipCard card = iterator.Current.Value;
			// Items already used or in training are skipped.
			if(CardsInfo.usedCardIds.Contains(card.EquipId) || CardsInfo.trainingCardsTimeIds.Contains(card.EquipId))
				continue;

			switch(equipSlot){
			case EquipSlot.Weapon:
				// Weapons must match the unit's weapon type: Sword, Bow, Staff and Book take
				// RequireType 0, 1, 2 and 3.
				WeaponType type = IDUtil.GetWeaponTypeByUnit(entryUnitTimeId);
				switch(type){
				case WeaponType.Sword:
					if(card.RequireType == 0)
						mCardIds.Add(card.EquipId);
					break;
				case WeaponType.Bow:
					if(card.RequireType == 1)
						mCardIds.Add(card.EquipId);
					break;
				case WeaponType.Staff:
					if(card.RequireType == 2)
						mCardIds.Add(card.EquipId);
					break;
				case WeaponType.Book:
					if(card.RequireType == 3)
						mCardIds.Add(card.EquipId);
					break;
				}
				break;
			case EquipSlot.Armor:
				if(card.Type == EquipType.Armor)
					mCardIds.Add(card.EquipId);
				break;
			case EquipSlot.Medal:
				if(card.Type == EquipType.Medal)
					mCardIds.Add(card.EquipId);
				break;
			}
		}
		
		EquipSortComparer comparer = new EquipSortComparer();
		mCardIds.Sort(comparer);	
	}
	
	/// <summary>
	/// Fills a pooled card and leaves it inactive, then sets the deltas: weapons show power only,
	/// armour hp only, medals both. Example: baseline power 30 and card power 45 give addValue2 15.
	/// </summary>
	protected override GameObject CreateCard (int timeId)
	{
		GameObject card = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Equip);
		if(card != null){
			BigCardControl bcc = card.GetComponent<BigCardControl>();
			EquipCard ec = PlayerController.Instance.GetEquipCard(timeId);
			bcc.Init(ec);
			NGUITools.SetActive(card,false);
			UIEventListener.Get(card).onClick = cardClickCallback;	
			
			EquipType type = IDUtil.GetEquipType(bcc.baseId);
			switch(type){
			case EquipType.Weapon:
				bcc.addValue1 = 0;
				bcc.addValue2 = bcc.power - mInitPower;
				break;
			case EquipType.Armor:
				bcc.addValue1 = bcc.hp - mInitHp;
				bcc.addValue2 = 0;
				break;
			case EquipType.Medal:
				bcc.addValue1 = bcc.hp - mInitHp;
				bcc.addValue2 = bcc.power - mInitPower;
				break;
			}
		}
		return card;
	}
	
	/// <summary>
	/// Blank placeholder: shrunk and inactive, but still wired to cardClickCallback.
	/// </summary>
	protected override GameObject CreateCard ()
	{
		GameObject card = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Equip);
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
		// Scale is reset before pooling because blanks and emptied slots were shrunk.
		go.transform.localScale = Vector3.one;

		UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Card_Equip,go);
	}
	
	/// <summary>
	/// Refills a slot while paging with the same delta rules as CreateCard, restoring full scale in
	/// case the object was a blank.
	/// </summary>
	protected override void InitCard (GameObject go, int timeId)
	{
		go.transform.localScale = Vector3.one;
		EquipCard equipCard = PlayerController.Instance.GetEquipCard(timeId);
		BigCardControl bcc = go.GetComponent<BigCardControl>();
		bcc.Init(equipCard);

		EquipType type = IDUtil.GetEquipType(bcc.baseId);
		switch(type){
		case EquipType.Weapon:
			bcc.addValue1 = 0;
			bcc.addValue2 = bcc.power - mInitPower;
			break;
		case EquipType.Armor:
			bcc.addValue1 = bcc.hp - mInitHp;
			bcc.addValue2 = 0;
			break;
		case EquipType.Medal:
			bcc.addValue1 = bcc.hp - mInitHp;
			bcc.addValue2 = bcc.power - mInitPower;
			break;
		}

		UIEventListener.Get(go).onClick = cardClickCallback;	
	}
}
