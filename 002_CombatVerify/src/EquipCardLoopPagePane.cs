/*
 * Shows every equip card the player owns, in EquipSortComparer order, with no filtering or stat
 * comparison; objects come from and return to the Card_Equip pool.
 */
using UnityEngine;
using System.Collections.Generic;

class EquipCardLoopPagePane : CardLoopPagePane {
	
	public EquipCardLoopPagePane () : base(){
	}
	
	protected override void FilterCards ()
	{
		mCardIds.Clear();
		
		SortedDictionary<int,EquipCard>.Enumerator iterator = PlayerController.Instance.EquipEnumerator;
		while(iterator.MoveNext()){
			EquipCard card = iterator.Current.Value;
			mCardIds.Add(card.EquipId);
		}
		
		EquipSortComparer comparer = new EquipSortComparer();
		mCardIds.Sort(comparer);	
	}
	
	/// <summary>
	/// Filled cards are left inactive, and their clicks go to cardClickCallback.
	/// </summary>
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
	
	/// <summary>
	/// Blank placeholder used to pad pages to eight, shrunk to UIInfo.closeToZero.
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
		// Scale is reset so a shrunk blank comes out of the pool at normal size.
		go.transform.localScale = Vector3.one;

		UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Card_Equip,go);
	}
	
	/// <summary>
	/// Refills an existing slot while paging; scale is reset because the slot may have been shrunk.
	/// </summary>
	protected override void InitCard (GameObject go, int timeId)
	{
		go.transform.localScale = Vector3.one;
		EquipCard equipCard = PlayerController.Instance.GetEquipCard(timeId);
		go.GetComponent<BigCardControl>().Init(equipCard);
		UIEventListener.Get(go).onClick = cardClickCallback;	
	}
}
