/*
 * Shows every material card the player owns, sorted by MaterialSortComparer, with objects from and
 * back to the Card_Mat pool.
 */
using UnityEngine;
using System.Collections.Generic;

class MatCardLoopPagePane : CardLoopPagePane {
	
	public MatCardLoopPagePane () : base(){
	}
	
	protected override void FilterCards ()
	{
		mCardIds.Clear();
		
		// No filter: every material id is listed.
		SortedDictionary<int,MaterialCard>.Enumerator iterator = PlayerController.Instance.MaterialEnumerator;
		while(iterator.MoveNext()){
			mCardIds.Add(iterator.Current.Value.MatId);
		}
		
		MaterialSortComparer comparer = new MaterialSortComparer();
		mCardIds.Sort(comparer);	
	}
	
	protected override GameObject CreateCard (int timeId)
	{
		// Filled cards are left inactive, and clicks go to cardClickCallback.
		GameObject card = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Mat);
		if(card != null){
			BigCardControl bcc = card.GetComponent<BigCardControl>();
			bcc.Init(PlayerController.Instance.GetMaterialCard(timeId));
			NGUITools.SetActive(card,false);
			UIEventListener.Get(card).onClick = cardClickCallback;	
			
		}
		return card;
	}
	
	protected override GameObject CreateCard ()
	{
		// Blank placeholder that pads a page to eight, shrunk to UIInfo.closeToZero.
		GameObject card = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Mat);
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
		// Scale is reset so a shrunk blank is normal size when reused.
		go.transform.localScale = Vector3.one;

		UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Card_Mat,go);
	}
	
	protected override void InitCard (GameObject go, int timeId)
	{
		// Refills a slot while paging; full scale undoes any earlier shrinking.
		go.transform.localScale = Vector3.one;
		MaterialCard materialCard = PlayerController.Instance.GetMaterialCard(timeId);
		go.GetComponent<BigCardControl>().Init(materialCard);
		UIEventListener.Get(go).onClick = cardClickCallback;	
	}
}
