/*
 * Turns a reward payload into a queue of drop cards and shows them one at a time. Each
 * ReceiveReward overload fills dropItemList, either directly or through a SetSource that converts
 * a server reply, stores the pre and post callbacks and calls Play. Play builds one hidden card
 * per item through InitDropComs and InstantiateDropItem, then shows the first card. Each card's
 * click shows the next one, and the last card's click runs the post callback. All state lives in
 * the singleton, so a new ReceiveReward replaces the list and callbacks of the previous call.
 */
using System.Collections.Generic;
using UnityEngine;

class DropPlayManager
{
	private static DropPlayManager sInstance;

	public DropPlayManager()
	{

	}

	public static DropPlayManager Instance()
	{
		if (sInstance == null)
		{
			sInstance = new DropPlayManager();
		}
		return sInstance;
	}

	/// <summary>
	/// SpinIn turns on each card's drop animation. SimpleIn, used only by the single-DropItem
	/// overload, turns it off.
	/// </summary>
	private enum Style
	{
		SpinIn,
	    SimpleIn,
	}
	private Style mStyle;
	private UIEventListener.VoidDelegate preCallback;
	private UIEventListener.VoidDelegate postCallback;

	/// <summary>
	/// Filled by SetSource or a ReceiveReward overload and read by InitDropComs during Play.
	/// </summary>
	private List<DropItem> dropItemList = new List<DropItem>();

	public void ReceiveReward(Mall_DrawCard.nest_data[] data, UIEventListener.VoidDelegate preCallback, float delayTime1, UIEventListener.VoidDelegate postCallback)
	{
		this.mStyle = Style.SpinIn;
		this.SetSource(data);

		this.preCallback = preCallback;
		this.postCallback = postCallback;

		this.Play();
	}

	public void ReceiveReward(User_ConsumeGiftCode.nest_data data, UIEventListener.VoidDelegate preCallback, float delayTime1, UIEventListener.VoidDelegate postCallback)
	{
		this.mStyle = Style.SpinIn;
		this.SetSource(data);
		
		this.preCallback = preCallback;
		this.postCallback = postCallback;
		
		this.Play();
	}

	public void ReceiveReward(User_GetInviteRwd.nest_data data, UIEventListener.VoidDelegate preCallback, float delayTime1, UIEventListener.VoidDelegate postCallback)
	{
		this.mStyle = Style.SpinIn;
		this.SetSource(data);
		
		this.preCallback = preCallback;
		this.postCallback = postCallback;
		
		this.Play();
	}

	//邮件领奖
	public void ReceiveReward(Mail_Receive.nest_data data, UIEventListener.VoidDelegate preCallback, float delayTime1, UIEventListener.VoidDelegate postCallback)
	{
		this.mStyle = Style.SpinIn;
		this.SetSource(data);
		
		this.preCallback = preCallback;
		this.postCallback = postCallback;
		
		this.Play();
	}

	public void ReceiveReward(DropItem data, UIEventListener.VoidDelegate preCallback, float delayTime1, UIEventListener.VoidDelegate postCallback)
	{
		// A single item gets SimpleIn, so its card appears without the drop animation.
		this.mStyle = Style.SimpleIn;
		     
		this.dropItemList.Clear();
		this.dropItemList.Add(data);
		
		this.preCallback = preCallback;
		this.postCallback = postCallback;
		
		this.Play();
	}

	//Data Type: List<DropItem>
	public void ReceiveReward(List<DropItem> dropItemList, UIEventListener.VoidDelegate preCallback, float delayTime1, UIEventListener.VoidDelegate postCallback)
	{
		this.mStyle = Style.SpinIn;
		
		// The caller's list object itself becomes dropItemList, so a later overload that clears
		// dropItemList clears that same list.
		this.dropItemList = dropItemList;
		
		this.preCallback = preCallback;
		this.postCallback = postCallback;
		
		this.Play();
	}


	//Data Type: Mall_DrawCard.nest_data[]
	private void SetSource(Mall_DrawCard.nest_data[] data)
	{
		// Each entry's id string goes through PlayerController.ParseIDStr and becomes one
		// DropItem, whatever count is parsed, with its type taken from DropItem.GetCardDropType.
		// Entries that fail to parse are logged and skipped.
		this.dropItemList.Clear();
		for (int i = 0; i < data.Length; i++)
		{
			int id;
			int num;
			if (PlayerController.ParseIDStr(data[i].id, out id, out num))
			{
				this.dropItemList.Add(new DropItem(DropItem.GetCardDropType(id), id, data[i].level));
			}
			else
			{
				Debug.LogError("error");
			}
		}
	}

	private void SetSource(User_ConsumeGiftCode.nest_data data)
	{
		// Currencies come first, in the order crystal, reputation, gold, and each is added only
		// when nonzero. The amount goes in the second DropItem argument.
		this.dropItemList.Clear();
		if (data.crystal != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.CRYSTAL, data.crystal, 0));
		}
		if (data.reputation != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.REPUTATION, data.reputation, 0));
		}
		if (data.gold != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.GOLD, data.gold, 0));
		}

		//card id; cardNum
		if (data.cards.Length > 0)
		{
			for (int i = 0; i < data.cards.Length; i++)
			{
				// Ids without an underscore are logged and skipped before any parsing.
				if (data.cards[i].id.IndexOf('_') != -1)
				{
					int id;
					int num;
					if (PlayerController.ParseIDStr(data.cards[i].id, out id, out num))
					{
						// Ids from 600000 to 699999 are fragments and ids from 70000 to 79999 are
						// property items. Both expand into one DropItem per unit, so id 612345
						// with count 3 gives three CARD_FRAGMENT entries. Every other id becomes a
						// single card carrying the entry's level.
						if (id / 100000 == 6)
						{
							for (int k = 0; k < num; k++)
							{
								this.dropItemList.Add(new DropItem(DropType.CARD_FRAGMENT, id, 1));
							}
						}
						else if (id / 10000 == 7)
						{
							for (int k = 0; k < num; k++)
							{
								this.dropItemList.Add(new DropItem(DropType.PROPERTY_ITEM, id, 1));
							}
						}
						else
						{
							this.dropItemList.Add(new DropItem(DropItem.GetCardDropType(id), id, data.cards[i].level));
						}
					}
				}
				else
				{
					Debug.LogError("error");
				}
				
			}
		}
	}

	private void SetSource(User_GetInviteRwd.nest_data data)
	{
		// Uses the same conversion as the gift-code reply: nonzero crystal, reputation and gold
		// first, then cards.
		this.dropItemList.Clear();
		if (data.crystal != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.CRYSTAL, data.crystal, 0));
		}
		if (data.reputation != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.REPUTATION, data.reputation, 0));
		}
		if (data.gold != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.GOLD, data.gold, 0));
		}

		//card id; cardNum
		if (data.cards.Length > 0)
		{
			for (int i = 0; i < data.cards.Length; i++)
			{
				if (data.cards[i].id.IndexOf('_') != -1)
				{
					int id;
					int num;
					if (PlayerController.ParseIDStr(data.cards[i].id, out id, out num))
					{
						if (id / 100000 == 6)
						{
							for (int k = 0; k < num; k++)
							{
								this.dropItemList.Add(new DropItem(DropType.CARD_FRAGMENT, id, 1));
							}
						}
						else if (id / 10000 == 7)
						{
							for (int k = 0; k < num; k++)
							{
								this.dropItemList.Add(new DropItem(DropType.PROPERTY_ITEM, id, 1));
							}
						}
						else
						{
							this.dropItemList.Add(new DropItem(DropItem.GetCardDropType(id), id, data.cards[i].level));
						}
					}
				}
				else
				{
					Debug.LogError("error");
				}
				
			}
		}
	}

	private void SetSource(Mail_Receive.nest_data data)
	{
		// Mail rewards map giftCash to CRYSTAL and also add ENERGY, in the order crystal, energy,
		// gold, reputation. Cards follow the same rules as the other sources.
		this.dropItemList.Clear();
		if (data.giftCash != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.CRYSTAL, data.giftCash, 0));
		}
		if (data.energy != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.ENERGY, data.energy, 0));
		}
		if (data.gold != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.GOLD, data.gold, 0));
		}
		if (data.reputation != 0)
		{
			this.dropItemList.Add(new DropItem(DropType.REPUTATION, data.reputation, 0));
		}

		//card id; cardNum
		if (data.cards.Length > 0)
		{
			for (int i = 0; i < data.cards.Length; i++)
			{
				if (data.cards[i].id.IndexOf('_') != -1)
				{
					int id;
					int num;
					if (PlayerController.ParseIDStr(data.cards[i].id, out id, out num))
					{
						if (id / 100000 == 6)
						{
							for (int k = 0; k < num; k++)
							{
								this.dropItemList.Add(new DropItem(DropType.CARD_FRAGMENT, id, 1));
							}
						}
						else if (id / 10000 == 7)
						{
							for (int k = 0; k < num; k++)
							{
								this.dropItemList.Add(new DropItem(DropType.PROPERTY_ITEM, id, 1));
							}
						}
						else
						{
							this.dropItemList.Add(new DropItem(DropItem.GetCardDropType(id), id, data.cards[i].level));
						}
					}
				}
				else
				{
					Debug.LogError("error");
				}
				
			}
		}
	}
	
	/// <summary>
	/// Static index of the card currently shown. InitDropComs resets it to 0, and each non-last
	/// card's click advances it and shows that card.
	/// </summary>
	private static int mIndex;
	private List<Item_DropCard> InitDropComs()
	{
		mIndex = 0;
		List<Item_DropCard> dropComList = new List<Item_DropCard>();
		foreach (DropItem dropItem in this.dropItemList)
		{
			Item_DropCard dropCom = InstantiateDropItem(dropItem);
			// Items with no card (InstantiateDropItem returned null) are left out, so the chain
			// links only cards that exist.
			if (dropCom != null)
			{
				dropComList.Add(dropCom);
			}
		}

		//add callback
		for (int i = 0; i < dropComList.Count; i++)
		{
			if (this.mStyle == Style.SpinIn)
			{
				dropComList[i].haveDropAni = true;
			}
			else
			{
				dropComList[i].haveDropAni = false;
			}

			// The last card ends the sequence by passing the clicked GameObject to postCallback.
			// With three cards, clicking card 0 shows card 1, clicking card 1 shows card 2, and
			// clicking card 2 calls postCallback.
			if (i == dropComList.Count - 1)
			{
				dropComList[i].ClickCallback = (go) =>
				    { 
					if (this.postCallback != null) this.postCallback(go);
				};			

			}
			else
			{
				dropComList[i].ClickCallback = (go) =>
				   {
					dropComList[++mIndex].Show();
				};
			}
		}

		return dropComList;
	}	

	/// <summary>
	/// Each prefab is loaded from Resources on first use and kept for later cards.
	/// </summary>
	private Object mUnitCardPrefab;
	private Object mEquipCardPrefab;
	private Object mMatCardPrefab;
	private Object mPropPrefab;
	private Object mSimplePrefab;
	
	private void Play()
	{
		List<Item_DropCard> dropComList = this.InitDropComs();
		
		// With nothing to show, only postCallback runs, with a null GameObject, and preCallback is
		// skipped. Otherwise preCallback runs before the first card is shown.
		if (dropComList.Count == 0)
		{
			if (this.postCallback != null) this.postCallback(null);
			return;
		}
		else
		{
			if (preCallback != null) this.preCallback(null);
		}
		dropComList[0].Show();
	}

	private Item_DropCard CreateUnitCard(DropItem data)
	{
		if (this.mUnitCardPrefab == null)
		{
			this.mUnitCardPrefab = Resources.Load("GUI2.0/Prefabs/DropItem/DropItem_UnitCard");
		}
		// The card is parented under UIInfo.dynamicTf at z -100 and left inactive, so it stays
		// hidden until its Show is called.
		GameObject go = Object.Instantiate(this.mUnitCardPrefab) as GameObject;
		go.name = "DropItem_UnitCard";
		go.transform.parent = UIInfo.Instance().dynamicTf;
		go.transform.localPosition = new Vector3(0, 0, -100);
		go.transform.localScale = Vector3.one;
		NGUITools.SetActive(go, false);
		Item_DropCard item_com = go.GetComponent<Item_DropCard>();
		// The first child carries the BigCardControl that displays the card; it and Item_DropCard
		// both get the same DropItem.
		go.transform.GetChild(0).GetComponent<BigCardControl>().Init(data);
		item_com.Init(data);
		return item_com;
	}

	private Item_DropCard CreateEquipCard(DropItem data)
	{
		if (this.mEquipCardPrefab == null)
		{
			this.mEquipCardPrefab = Resources.Load("GUI2.0/Prefabs/DropItem/DropItem_EquipCard");
		}
		GameObject go = Object.Instantiate(this.mEquipCardPrefab) as GameObject;
		go.name = "DropItem_EquipCard";
		go.transform.parent = UIInfo.Instance().dynamicTf;
		go.transform.localPosition = new Vector3(0, 0, -100);
		go.transform.localScale = Vector3.one;
		NGUITools.SetActive(go, false);
		Item_DropCard item_com = go.GetComponent<Item_DropCard>();
		go.transform.GetChild(0).GetComponent<BigCardControl>().Init(data);		
		item_com.Init(data);
		return item_com;
	}
	
	private Item_DropCard CreateMatCard(DropItem data)
	{
		if (this.mMatCardPrefab == null)
		{
			this.mMatCardPrefab = Resources.Load("GUI2.0/Prefabs/DropItem/DropItem_MatCard");
		}
		GameObject go = Object.Instantiate(this.mMatCardPrefab) as GameObject;
		go.name = "DropItem_MatCard";
		go.transform.parent = UIInfo.Instance().dynamicTf;
		go.transform.localPosition = new Vector3(0, 0, -100);
		go.transform.localScale = Vector3.one;
		NGUITools.SetActive(go, false);
		Item_DropCard item_com = go.GetComponent<Item_DropCard>();
		go.transform.GetChild(0).GetComponent<BigCardControl>().Init(data);
		item_com.Init(data);
		return item_com;
	}

	private Item_DropCard CreatePropCard(DropItem data)
	{
		if (this.mPropPrefab == null)
		{
			this.mPropPrefab = Resources.Load("GUI2.0/Prefabs/DropItem/DropItem_PropCard");
		}
		GameObject go = Object.Instantiate(this.mPropPrefab) as GameObject;
		go.name = "DropItem_PropCard";
		go.transform.parent = UIInfo.Instance().dynamicTf;
		go.transform.localPosition = new Vector3(0, 0, -100);
		go.transform.localScale = Vector3.one;
		NGUITools.SetActive(go, false);
		Item_DropCard item_com = go.GetComponent<Item_DropCard>();
		go.transform.GetChild(0).GetComponent<BigCardControl>().Init(data);
		item_com.Init(data);
		return item_com;
	}
	
	/// <summary>
	/// Currency and fragment items use this prefab, whose first child has a RewardControl instead
	/// of a BigCardControl.
	/// </summary>
	private Item_DropCard CreateSimpleCard(DropItem data)
	{
		if (this.mSimplePrefab == null)
		{
			this.mSimplePrefab = Resources.Load("GUI2.0/Prefabs/DropItem/DropItem_Simple");
		}
		GameObject go = Object.Instantiate(this.mSimplePrefab) as GameObject;
		go.name = "DropItem_Simple";
		go.transform.parent = UIInfo.Instance().dynamicTf;
		go.transform.localPosition = new Vector3(0, 0, -100);
		go.transform.localScale = Vector3.one;
		NGUITools.SetActive(go, false);
		Item_DropCard item_com = go.GetComponent<Item_DropCard>();
		go.transform.GetChild(0).GetComponent<RewardControl>().Init(data);
		item_com.Init(data);
		return item_com;
	}
	
	private Item_DropCard InstantiateDropItem(DropItem data)
	{
		Item_DropCard item_com = null;
		// TREASURE_CARD only logs, and any type not listed falls through. Both return null, which
		// InitDropComs leaves out of the sequence.
		switch (data.ItemType)
		{
		case DropType.GOLD:
		case DropType.REPUTATION:
		case DropType.ENERGY:
		case DropType.PVP_TOKEN:
		case DropType.CRYSTAL:
		case DropType.CARD_STORE_SLOT:
		case DropType.ACTION_POINT:
		item_com = CreateSimpleCard(data);
		break;
		case DropType.UNIT_CARD:
		item_com = CreateUnitCard(data);
		break;
		case DropType.EQUIP_CARD:
		item_com = CreateEquipCard(data);
		break;
		case DropType.MATERIAL_CARD:
		item_com = CreateMatCard(data);
		break;
		case DropType.TREASURE_CARD:
			Debug.Log("没有宝物卡了");
		break;
		case DropType.CARD_FRAGMENT:
		item_com = CreateSimpleCard(data);
		break;
		case DropType.PROPERTY_ITEM:
		item_com = CreatePropCard(data);
		break;
		}
		return item_com;
	
	}
}
