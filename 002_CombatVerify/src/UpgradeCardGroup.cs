/*
 * Manages a grid of card icons offered as materials for upgrading one target card, and keeps
 * totals for the current selection. InitCards fills the grid either with material cards or with
 * owned units or equips of a given star level, leaving out the target and any used, training or
 * locked cards. Clicking an icon toggles it through Mark, and the switcher button selects or
 * clears every enabled card. After each change, CalValues recomputes added exp, gold cost,
 * promotion and enchant gains and calls updateAction. Clear returns the icons to the prototype
 * pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UpgradeCardGroup : MonoBehaviour {

	/// <summary>
	/// Called with false after every recomputation and after deselect-all. ClearSelection does not
	/// call it.
	/// </summary>
	public System.Action<bool> updateAction;

	public ButtonTextSwitcher buttonTextSwitcher;
	public Transform gridTf;
	public Transform Stars;
	private int mUpgradedCardTimeId;
	/// <summary>
	/// Compared with each selected icon's BaseId. Only copies of the same base card add promotion
	/// levels.
	/// </summary>
	private int mUpgradedCardBaseId;
	private CardType mCardType;
	/// <summary>
	/// Star level of the target card from the database. CalValues passes it to every gold cost
	/// calculation.
	/// </summary>
	private int mStarLevel;

	private List<GameObject> mCards = new List<GameObject>();
	public List<GameObject> selectedCards = new List<GameObject>();
	public int addedExp;
	public float costGold;
	public int addedProLevel;
	public int addedEnchantLv;

	public UpgradeCardGroup ()
	{
	}

	void Start () {
		name = "UpgradeCardGroup";
	}

	/// <summary>
	/// Expects seven star children. A positive level shows 0 to starLevel-1, hides the rest and
	/// enlarges the inner Star of child 0. Level 0 hides children 6 to 1 and the inner Star,
	/// leaving only child 0's own frame at its current scale.
	/// </summary>
	void InitTitleStars (int starLevel)
	{
		Vector3 scale = UIInfo.closeToZero;
		if (starLevel > 0) {
			for (int i = 6; i >= starLevel; --i) {
				Stars.GetChild (i).transform.localScale = scale;
			}
			for (int i = 0; i < starLevel; ++i) {
				Stars.GetChild (i).transform.localScale = Vector3.one;
			}
			Stars.GetChild (0).FindChild ("Star").transform.localScale = new Vector3 (20f, 20f, 1f);

		} else {
			for (int i = 6; i >0; --i) {
				Stars.GetChild (i).transform.localScale = scale;
			}
			Stars.GetChild (0).FindChild ("Star").transform.localScale = scale;
		}

	}

	/// <summary>
	/// Counts every grid child, disabled ones included.
	/// </summary>
	public int cardCount { get { return gridTf.childCount; } }

	void InitButtonTextSwitcherActions () {
		// Index 0 selects every enabled card in the grid and recomputes the totals. Index 1 deselects all
		// and zeroes them.
		buttonTextSwitcher.actions = new UIEventListener.VoidDelegate[] {
			delegate(GameObject go) {
				selectedCards.Clear();
				for (int i = 0; i < gridTf.childCount; i++) {
					GameObject card = gridTf.GetChild (i).gameObject;
					CardIcon icon = card.GetComponent<CardIcon> ();
					// Used and locked cards are never added by select-all.
					if (icon.Used || icon.Locked) continue;
					icon.Selected = true;
					selectedCards.Add (card);
				}
				CalValues();
			},
			delegate (GameObject go) {
				foreach (GameObject _card in selectedCards) {
					_card.GetComponent<CardIcon> ().Selected = false;
				}
				selectedCards.Clear ();
				addedExp = 0;
				costGold = 0f;
				addedProLevel = 0;
				addedEnchantLv = 0;
				if (null != updateAction) updateAction (false);
			}
		};
	}

	/// <summary>
	/// starLevel filters which cards are offered, while the target's own star level comes from the
	/// database. If a lookup returns null, mStarLevel keeps its previous value.
	/// </summary>
	public void InitCards (int starLevel, CardType cardType, int upgradedCardTimeId, int upgradedCardBaseId)
	{
		mUpgradedCardBaseId = upgradedCardBaseId;
		mUpgradedCardTimeId = upgradedCardTimeId;
		mCardType = cardType;
		switch (cardType) {
		case CardType.UNIT:		DB_BaseUnit u; DBManager.Instance().FindBaseUnitData(upgradedCardBaseId, out u);	if (null != u) mStarLevel = u.star_level; break;
		case CardType.TREASURE:	DB_BaseTreasure u2; DBManager.Instance().FindBaseTreasureData(upgradedCardBaseId, out u2); if (null != u2) mStarLevel = u2.star_level;	break;
		case CardType.EQUIP:	DB_BaseEquip u3; DBManager.Instance().FindBaseEquipData(upgradedCardBaseId, out u3);	if (null != u3) mStarLevel = u3.star_level; break;
		default: Debug.LogError("error");	break;
		}
		InitButtonTextSwitcherActions ();
		InitTitleStars (starLevel);
		// Star level 0 offers material cards of the matching kind instead of owned cards.
		if (starLevel == 0) {
			Debug.Log("starlevel=0");
			List<GameObject> mats = new List<GameObject>();
			switch (mCardType) {
			case CardType.UNIT:
				mats = CardsInfo.GetUpgradeMatCards (MatTypeToUpgrade.ForUnit);
				break;
			case CardType.EQUIP:
				mats = CardsInfo.GetUpgradeMatCards (MatTypeToUpgrade.ForEquip);
				break;
			case CardType.TREASURE:
				mats = CardsInfo.GetUpgradeMatCards (MatTypeToUpgrade.ForTreasure);
				break;
			default: Debug.LogError("error"); break;
			}
			foreach (GameObject go in mats) {
				InitCard (go);
			}
			Debug.Log("starlevel0:"+mats.Count);
		} else {
			List<GameObject> all = new List<GameObject> ();
			switch (cardType) {
			case CardType.UNIT:
			         var o1 = PlayerController.Instance.UnitEnumerator;
				while(o1.MoveNext())
				{
					UnitModel card = o1.Current.Value;
					if (card.StarLevel == starLevel) {
						// Leaves out the target itself and every card listed as used, training or
						// locked, so these never reach the grid.
						if (card.UnitId == upgradedCardTimeId)	continue;
						if (CardsInfo.usedCardIds.Contains (card.UnitId))	continue;
						if (CardsInfo.trainingCardsTimeIds.Contains (card.UnitId))	continue;
						if (CardsInfo.lockedCardIds.Contains (card.UnitId))	continue;
						GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon);
						CardIcon icon = go.GetComponent<CardIcon> ();
						icon.Init (card);	all.Add (go);
					}
				}
				break;
			case CardType.EQUIP:
					var o2 = PlayerController.Instance.EquipEnumerator;
				while(o2.MoveNext())
				{
					EquipCard card = o2.Current.Value;
					if (card.StarLevel == starLevel) {
						if (card.EquipId == upgradedCardTimeId)	continue;
						if (CardsInfo.usedCardIds.Contains (card.EquipId))	continue;
						if (CardsInfo.trainingCardsTimeIds.Contains (card.EquipId))	continue;
						if (CardsInfo.lockedCardIds.Contains (card.EquipId))	continue;
						GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon);
						CardIcon icon = go.GetComponent<CardIcon> ();
						icon.Init (card);	all.Add (go);
					}
				}
				break;
			default: Debug.LogError("error"); break;
			}
			// Sorted before parenting, so grid order follows CardCamparer.
			all.Sort (new CardsInfo.CardCamparer ());

			foreach (GameObject go in all) {
				InitCard (go);
			}
		}
	}

	/// <summary>
	/// Leaves each icon inactive under the grid. Used or locked icons are disabled; others are
	/// enabled with Mark as their handler.
	/// </summary>
	void InitCard (GameObject go)
{
		NGUITools.SetActive (go, false);
		go.transform.parent = gridTf;
		CardIcon icon = go.GetComponent<CardIcon> ();
		icon.collider.enabled = true;
		if (icon.Used || icon.Locked) {
			icon.Disable ();
		} else {
			icon.Enable (Mark);
		}
	}
	
	/// <summary>
	/// Toggles the clicked icon in and out of selectedCards, then recomputes all totals.
	/// </summary>
	void Mark (GameObject go)
{
		CardIcon icon = go.GetComponent<CardIcon> ();
	
		if (icon.Selected) {
			icon.Selected = false;
			selectedCards.Remove (go);
		} else {
			icon.Selected = true;
			selectedCards.Add (go);
		}
		CalValues ();
	}

	/// <summary>
	/// Resets the selection and totals without notifying updateAction. Entries that are null are
	/// skipped.
	/// </summary>
	public void ClearSelection ()
{
		foreach (GameObject go in selectedCards) {
			if (null != go)
				go.GetComponent<CardIcon> ().Selected = false;
		}
		selectedCards.Clear ();
		addedProLevel = 0;
		addedExp = 0;
		costGold = 0f;
		addedEnchantLv = 0;
	}

	public void ForceReposition ()
{
		gridTf.GetComponent<UIGrid> ().ForceReposition ();
	}

	/// <summary>
	/// Offers material cards only. The target ids and mStarLevel are left as they were, and
	/// CalValues still uses them.
	/// </summary>
	public void InitCards (MatTypeToUpgrade matType)
	{
		InitButtonTextSwitcherActions ();
		InitTitleStars (0);
		List<GameObject> cards = CardsInfo.GetUpgradeMatCards (matType);
		foreach (GameObject go in cards) {
			InitCard (go);
		}
	}

	/// <summary>
	/// Deselects, then returns every grid child to the pool, walking backwards. selectedCards and
	/// the totals are left unchanged.
	/// </summary>
	public void Clear ()
{
		foreach (GameObject _card in selectedCards) {
			_card.GetComponent<CardIcon> ().Selected = false;
		}
		for (int i = gridTf.childCount; i>0; --i) {
			Transform childTf = gridTf.GetChild (i-1);
			UIPrototypeManager.Instance ().ReturnGameObject (E_PrototypeType.CardIcon, childTf.gameObject);
		}
	}

	void UpgradeCost ()
{

	}

	/// <summary>
	/// Recomputes all totals from scratch. Units, equips and treasures add ExpValue of their
	/// current exp, while materials add their Exp directly. Each card's gold cost depends on the
	/// target's star level, its own star level and that exp. Only units and materials add enchant
	/// levels. A card whose model lookup returns null adds only promotion.
	/// </summary>
	private void CalValues ()
{
		addedExp = 0;
		costGold = 0f;
		addedProLevel = 0;
		addedEnchantLv = 0;
		int cost;
		int[] cids = new int[selectedCards.Count];
		for (int i=0; i<cids.Length; ++i) {
			CardIcon icon = selectedCards[i].GetComponent<CardIcon> ();
			if(mUpgradedCardBaseId == icon.BaseId)	addedProLevel += icon.PromotionLevel;
			cids [i] = selectedCards [i].GetComponent<CardIcon> ().timeId;
			switch (icon.cardType) {
			case CardType.UNIT:
				UnitModel unitcard = PlayerController.Instance.GetUnitCard (icon.timeId);
				if (null != unitcard) {
					cost = UsrCardBase.ExpValue (unitcard.CurExp);
					addedExp += cost;
					costGold += UsrCardBase.getUpGradeCost (this.mStarLevel, unitcard.StarLevel, cost, mCardType);
					addedEnchantLv += unitcard.EnchantLevel;
				}
				break;
			case CardType.EQUIP:
				 EquipCard equipCard = PlayerController.Instance.GetEquipCard (icon.timeId);
				if (null != equipCard) {
					cost = UsrCardBase.ExpValue (equipCard.CurExp);
					addedExp += cost;
					costGold += UsrCardBase.getUpGradeCost (this.mStarLevel, equipCard.StarLevel, cost, mCardType);
				}
				break;
			case CardType.MATERIAL:
				 MaterialCard  material = PlayerController.Instance.GetMaterialCard (icon.timeId);
				if (null != material) {
					cost = material.Exp;
					addedExp += cost;
					costGold += UsrCardBase.getUpGradeCost (this.mStarLevel, material.StarLevel, cost, mCardType);
					addedEnchantLv += material.MagicLevel;
				}
				break;
			case CardType.TREASURE:
					TreasureCard treasure = PlayerController.Instance.GetTreasureCard (icon.timeId);
				if (null != treasure) {
					cost = UsrCardBase.ExpValue (treasure.CurExp);
					addedExp += cost;
					costGold += UsrCardBase.getUpGradeCost(this.mStarLevel, treasure.StarLevel, cost, this.mCardType);
				}
				break;
			default: Debug.LogError("error"); break;
			}
		}
		if (null != updateAction) updateAction (false);
	}
}
