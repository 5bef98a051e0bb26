/*
 * Builds one star-level row of compose-target icons in a grid. InitCards hides the unused title
 * stars and collects every compose target of the given star level and card type. It splits them
 * into targets the player owns, either directly or through the target's core material, and targets
 * the player does not own. It then adds pooled CardIcon_Compose icons under gridTf: owned ones
 * first, with clickCallback and their compose count, then unowned ones with a no-op click and a
 * count of zero. Clear returns every icon to the pool, and ForceReposition lays the grid out
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComposeCardGroup : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		name = "ComposeCardGroup";
	}
	
	/// <summary>
	/// Scales star children from index 6 down to starLevel close to zero, so only the first
	/// starLevel stars stay visible. For starLevel 3, children 6, 5, 4 and 3 are hidden and
	/// children 0 to 2 remain. Nothing here restores a hidden star.
	/// </summary>
	private void InitTitleStars(int starLevel)
	{
		for(int i=6; i>=starLevel; --i)
		{
			Stars.GetChild(i).transform.localScale = UIInfo.closeToZero;
		}
	}
	
	// button delegate event
	public UIEventListener.VoidDelegate clickCallback;
	
	/// <summary>
	/// Counts every child of gridTf, owned and unowned icons alike, until Clear returns them.
	/// </summary>
	public int cardCount
	{
		get
		{
			return gridTf.childCount;
		}
	}
	
	public Transform gridTf;
	public Transform Stars;
	
	List<GameObject> mCards = new List<GameObject>();

	public void InitCards(int starLevel, CardType cardType)
	{
		InitTitleStars(starLevel);
		// tempCard holds the compose targets whose core material the player owns. Such targets are
		// listed with the owned ones even when the player does not have the target card itself.
		List<int> tempCard = new List<int>();
		List<int> IdHaved = new List<int>();
		List<int> IdNo = new List<int>();
		// combineID 中的记录都是玩家已有的精华卡牌 其中尚未合成的卡牌需显示合成出来的卡牌
		foreach(int baseId in DBManager.Instance().ComposeCoreMatIds)
		{
			if(CardsInfo.HavedCard.Contains (baseId))
			{
				tempCard.Add (DBManager.Instance().GetComposeTargetId(baseId));
			}
		}
			
		// Each branch filters its own table by star level and ComposeTargetIds, then sorts the ids
		// into IdHaved or IdNo. A type without a branch, such as TREASURE here, only logs an error
		// and adds no icons.
		switch(cardType)
		{
		case CardType.UNIT:
			var allCardList = DBManager.Instance().GetBaseUnitList();
			foreach(DB_BaseUnit card in allCardList)
			{
				if(card.star_level == starLevel)
				{
					int id = card.char_id;
					if(DBManager.Instance().ComposeTargetIds.Contains(id))
					{
						if(CardsInfo.HavedCard.Contains(id) || tempCard.Contains(id))
						{
							IdHaved.Add (id);
						}
						else
						{
							IdNo.Add (id);
						}
					}
				}
			}
			//首先显示拥有的合成精华卡牌
			foreach(int Id in IdHaved)
			{
				GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Compose);
				UIEventListener.Get(go).onClick = clickCallback;
				go.transform.parent = gridTf;
				CardIcon cardIcon = go.GetComponent<CardIcon>();
				DB_BaseUnit cardData;
				// If the lookup fails, the icon is still parented to the grid. Its star level, id
				// and compose count stay as the pooled object left them.
				if(DBManager.Instance().FindBaseUnitData(Id, out cardData))
				{
					cardIcon.StarLevel = cardData.star_level;
					cardIcon.BaseId = Id;
					PlayerModel.ComposeInfo info = PlayerController.Instance.GetComposeInfo(Id);
					cardIcon.composeNum = info.composeNum;
				}
			}
			break;
		case CardType.EQUIP:
			var allCardList2 = DBManager.Instance().GetBaseEquipList();
			foreach(DB_BaseEquip card in allCardList2)
			{
				if(card.star_level == starLevel)
				{
					int id = card.id;
					if(DBManager.Instance().ComposeTargetIds.Contains(id))
					{
						if(CardsInfo.HavedCard.Contains(id) || tempCard.Contains(id))
						{
							IdHaved.Add (id);
						}
						else
						{
							IdNo.Add (id);
						}
					}
				}
			}
			//首先显示拥有的合成精华卡牌
			foreach(int Id in IdHaved)
			{
				GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Compose);
				UIEventListener.Get(go).onClick = clickCallback;
				go.transform.parent = gridTf;
				CardIcon cardIcon = go.GetComponent<CardIcon>();
				DB_BaseEquip cardData;
				if(DBManager.Instance().FindBaseEquipData(Id, out cardData))
				{
					cardIcon.StarLevel = cardData.star_level;
					cardIcon.BaseId = Id;
					PlayerModel.ComposeInfo info = PlayerController.Instance.GetComposeInfo(Id);
					cardIcon.composeNum = info.composeNum;
				}
			}
			break;
		case CardType.MATERIAL:
			var allCardList3 = DBManager.Instance().GetBaseMaterialList();
			foreach(DB_BaseMaterial card in allCardList3)
			{
				if(card.star_level == starLevel)
				{
					int id = card.id;
					if(DBManager.Instance().ComposeTargetIds.Contains(id))
					{
						if(CardsInfo.HavedCard.Contains(id) || tempCard.Contains(id))
						{
							IdHaved.Add (id);
						}
						else
						{
							IdNo.Add (id);
						}
					}
				}
			}
			//首先显示拥有的合成精华卡牌
			foreach(int Id in IdHaved)
			{
				GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Compose);
				UIEventListener.Get(go).onClick = clickCallback;
				go.transform.parent = gridTf;
				CardIcon cardIcon = go.GetComponent<CardIcon>();
				DB_BaseMaterial cardData;
				if(DBManager.Instance().FindBaseMaterialData(Id, out cardData))
				{
					cardIcon.StarLevel = cardData.star_level;
					cardIcon.BaseId = Id;
					PlayerModel.ComposeInfo info = PlayerController.Instance.GetComposeInfo(Id);
					cardIcon.composeNum = info.composeNum;
				}
			}
			break;
		case CardType.PROPERTY:
			// Property items come from the mall list, so star level and id are read through
			// BaseItem. The lookup below uses the base prop item table instead.
			var allCardList4 = DBManager.Instance().GetMallPropList();
			foreach(Mall_PropItemInfo card in allCardList4)
			{
				if(card.BaseItem.star_level == starLevel)
				{
					int id = card.BaseItem.id;
					if(DBManager.Instance().ComposeTargetIds.Contains(id))
					{
						if(CardsInfo.HavedCard.Contains(id) || tempCard.Contains(id))
						{
							IdHaved.Add (id);
						}
						else
						{
							IdNo.Add (id);
						}
					}
				}
			}
			//首先显示拥有的合成精华卡牌
			foreach(int Id in IdHaved)
			{
				GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Compose);
				UIEventListener.Get(go).onClick = clickCallback;
				go.transform.parent = gridTf;
				CardIcon cardIcon = go.GetComponent<CardIcon>();
				DB_BasePropItem cardData;
				if(DBManager.Instance().FindBasePropItemData(Id, out cardData))
				{
					cardIcon.StarLevel = cardData.star_level;
					cardIcon.BaseId = Id;
					PlayerModel.ComposeInfo info = PlayerController.Instance.GetComposeInfo(Id);
					cardIcon.composeNum = info.composeNum;
				}
			}
			break;
		default:
			Debug.LogError("error");
			break;
		}
		//显示没有的设置为灰色
		foreach(int Id in IdNo)
		{
			GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_Compose);
			// A no-op delegate replaces any handler the pooled object may still carry, so unowned
			// icons never call clickCallback.
			UIEventListener.Get(go).onClick = UIEventListenerExtension.NullVoidDelegate;
			go.transform.parent = gridTf;
			CardIcon cardIcon = go.GetComponent<CardIcon>();
			cardIcon.BaseId = 1;
			cardIcon.StarLevel = starLevel;
			cardIcon.composeNum= 0;
		}
	}
	
	public void Clear()
	{
		// Walks from the last child to the first, so the index stays valid if returning a child to
		// the pool detaches it from gridTf.
		for (int i = gridTf.childCount; i > 0; --i)
		{
			Transform child = gridTf.GetChild(i - 1);
			UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.CardIcon_Compose, child.gameObject);
		}
	
	}
	
	/// <summary>
	/// Makes the UIGrid on gridTf lay its children out again, for use after InitCards or Clear have
	/// changed them.
	/// </summary>
	public void ForceReposition()
	{
		gridTf.GetComponent<UIGrid>().ForceReposition();
	}
}
