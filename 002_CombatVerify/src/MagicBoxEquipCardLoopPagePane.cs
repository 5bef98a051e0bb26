/*
 * Lists only level-1 equip cards that are neither in training nor in use, sorted by
 * EquipSortComparer. The cards are drawn from the Card_Equip pool without stat deltas, and blanks
 * pad each page to eight.
 */
using UnityEngine;
using System.Collections.Generic;

class MagicBoxEquipCardLoopPagePane : CardLoopPagePane {
	/// <summary>
	/// Only cards at this level are listed.
	/// </summary>
	private const int RestrictCardLevel = 1;
	
	public MagicBoxEquipCardLoopPagePane () : base(){
	}
	
	protected override void FilterCards ()
	{
		mCardIds.Clear();
		
		SortedDictionary<int,EquipCard>.Enumerator iterator = PlayerController.Instance.EquipEnumerator;
		while(iterator.MoveNext()){
			EquipCard card = iterator.Current.Value;
			// A card is kept only if all three tests pass: level 1, not training, not used.
			if(card.Level == RestrictCardLevel && !CardsInfo.trainingCardsTimeIds.Contains(card.EquipId) && !CardsInfo.usedCardIds.Contains(card.EquipId))
				mCardIds.Add(card.EquipId);
		}
		
		EquipSortComparer comparer = new EquipSortComparer();
		mCardIds.Sort(comparer);	
	}
	
	protected override GameObject CreateCard (int timeId)
	{
		GameObject card = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Equip);
		if(card != null){
			BigCardControl bcc = card.GetComponent<BigCardControl>();
			bcc.Init(PlayerController.Instance.GetEquipCard(timeId));
			NGUITools.SetActive(card,false);
			UIEventListener.Get(card).onClick = cardClickCallback;	
		}
		return card;
	}
	
	protected override GameObject CreateCard ()
	{
		// Blank placeholder, shrunk and inactive.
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
		// Scale is restored before pooling so blanks are reusable as full cards.
		go.transform.localScale = Vector3.one;

		UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Card_Equip,go);
	}
	
	protected override void InitCard (GameObject go, int timeId)
	{
		// Refills a slot while paging; full scale undoes any earlier shrinking.
		go.transform.localScale = Vector3.one;
		EquipCard equipCard = PlayerController.Instance.GetEquipCard(timeId);
		go.GetComponent<BigCardControl>().Init(equipCard);
		UIEventListener.Get(go).onClick = cardClickCallback;	
	}
}
