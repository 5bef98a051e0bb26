/*
 * Displays one invite-count reward with a claim button. Init builds a list of drops from the
 * reward's currency fields and its card string, and spawns one attachment prototype per drop under
 * the Table1 child. The state setter shows one of three parts: the get button, the already-claimed
 * mark or the not-yet mark. The click handler passes awardId out only while the state is CanGet.
 */
using UnityEngine;
using System.Collections.Generic;

class Item_FriendReward : MonoBehaviour
{
	public enum State
	{
		CantGet,
		CanGet,
		HaveGet,
	}

	private State mState;
	public Transform GetBtnTf;
	public Transform HaveGetTf;
	public Transform CantGetTf;
	public UILabel titleLabel;
	
	public int awardId { get; set;}

	public State state
	{
		get
		{
			return mState;
		}
		set
		{
			mState = value;
			switch (mState)
			{
			case State.CantGet:
				GetBtnTf.localScale = UIInfo.closeToZero;
				HaveGetTf.localScale = UIInfo.closeToZero;
				CantGetTf.localScale = new Vector3(35f, 35f, 1f);
				break;
			case State.CanGet:
				GetBtnTf.localScale = Vector3.one;
				HaveGetTf.localScale = UIInfo.closeToZero;
				CantGetTf.localScale = UIInfo.closeToZero;
				break;
			case State.HaveGet:
				GetBtnTf.localScale = UIInfo.closeToZero;
				HaveGetTf.localScale = new Vector3(139f, 109f, 1f);
				CantGetTf.localScale = UIInfo.closeToZero;
				break;
			}
		}
	}
	
	public void Init (mc_invite_reward data)
	{		
		NGUITools.SetActive(gameObject, true);
		
		Transform table1Tf = transform.FindChild ("Table1");

		titleLabel.text = string.Format(Localization.instance.Get("_InviteFriendNum"), data.invite_num);
		
		List<DropItem> itemList = new List<DropItem>();
		
		// Currencies with a zero amount are left out of the list.
		if (data.giftCash != 0)
		{
			itemList.Add (new DropItem (DropType.CRYSTAL, data.giftCash, 0));
		}
		if (data.gold != 0)
		{
			itemList.Add (new DropItem (DropType.GOLD, data.gold, 0));
		}
		if (data.reputation != 0)
		{
			itemList.Add (new DropItem (DropType.REPUTATION, data.reputation, 0));
		}
		if (data.cards.Length != 0)
		{
			// The card string holds entries split by ';', each in the form 'baseId_level_count';
			// an empty string adds no cards.
			string[] addCard = data.cards.Split(new char[]{';'});
			for (int i = 0; i < addCard.Length; i++)
			{
				string[] tmpStr = addCard[i].Split(new char[]{'_'});
				int baseId = int.Parse(tmpStr[0]);
				int lev = int.Parse(tmpStr[1]);
				int num = int.Parse(tmpStr[2]);
				// Ids 600000 to 699999 become one fragment drop and ids 70000 to 79999 one item
				// drop, each carrying the count. Any other id adds count separate card drops at
				// the given level, so '300101_5_2' gives two level-5 cards.
				if (baseId / 100000 == 6)
				{
					itemList.Add(new DropItem(DropType.CARD_FRAGMENT, baseId, num));
				}
				else if (baseId / 10000 == 7)
				{
					itemList.Add (new DropItem (DropType.PROPERTY_ITEM, baseId, num));
				}
				else 
				{
					for (int j = 0; j < num; j++)
					{
						itemList.Add (new DropItem (DropItem.GetCardDropType (baseId), baseId, lev));
					}
				}
			}
		}
		
		foreach (DropItem item in itemList)
		{
			GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Attachment);
			go.transform.parent = table1Tf;
			go.GetComponent <RewardControl>().Init(item);
		}
		NGUITools.SetActive(table1Tf.gameObject, true);
		// The table is repositioned after all children are attached so the new rewards are laid
		// out together.
		table1Tf.GetComponent<UITable>().ForceReposition();
	}
	
	public System.Action<GameObject, int> getAwardCallBack
	{
		set
		{
			// State is read at click time, so a handler bound once follows later state changes.
			UIEventListener.Get(GetBtnTf.gameObject).onClick = delegate(GameObject go) {
				if (state == State.CanGet)
				{
					value(go, awardId);
				}
			};
		}
	}
}
