/*
 * Lists the prop items the player holds at least one of, sorted by PropSortComparer, with objects
 * from and back to the Card_Prop pool.
 */
using UnityEngine;
using System.Collections.Generic;

class PropCardLoopPagePane : CardLoopPagePane {
	
	public PropCardLoopPagePane () : base(){
	}
	
	protected override void FilterCards ()
	{
		mCardIds.Clear();
		List<PropItem>.Enumerator iterator = PlayerController.Instance.PropItemEnumerator;
		while(iterator.MoveNext()){
			PropItem prop = iterator.Current;
			// Props with a count of zero or less are left out; the list holds base ids, which
			// GetPropItem is later called with.
			if(prop.Num > 0)
				mCardIds.Add(prop.BaseId);
		}
		
		PropSortComparer comparer = new PropSortComparer();
		mCardIds.Sort(comparer);	
	}
	
	protected override GameObject CreateCard (int timeId)
	{
		// Filled cards are left inactive, and clicks go to cardClickCallback.
		GameObject card = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Prop);
		if(card != null){
			BigCardControl bcc = card.GetComponent<BigCardControl>();
			bcc.Init(PlayerController.Instance.GetPropItem(timeId));
			NGUITools.SetActive(card,false);
			UIEventListener.Get(card).onClick = cardClickCallback;	
		}
		return card;
	}
	
	protected override GameObject CreateCard ()
	{
		// Blank placeholder that pads a page to eight.
		GameObject card = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Prop);
		if(card != null){
			card.transform.localScale = UIInfo.closeToZero;
			
			NGUITools.SetActive(card,false);
			
			UIEventListener uiel = UIEventListener.Get(card);
			uiel.onClick = cardClickCallback;	//方便清除
		}
		return card;
	}
	
	protected override void RecycleCardGameobject (GameObject go)
	{
		// Scale is reset so a shrunk blank is normal size when reused.
		go.transform.localScale = Vector3.one;
		UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Card_Prop,go);
	}
	
	protected override void InitCard (GameObject go, int timeId)
	{
		// Refills a slot while paging; full scale undoes any earlier shrinking.
		go.transform.localScale = Vector3.one;
		PropItem prop = PlayerController.Instance.GetPropItem(timeId);
		go.GetComponent<BigCardControl>().Init(prop);
		UIEventListener.Get(go).onClick = cardClickCallback;
	}
}
