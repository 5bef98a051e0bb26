/*
 * Sorts unit ids for the combat-set list by looking each one up through PlayerController. Higher
 * star level comes first, then higher base card id, then lower card type, then higher level. Units
 * equal on all four keys compare as 0, so the sort gives no fixed order between them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatSetUnitSortComparer : IComparer<int>
{
	public int Compare(int a, int b)
	{
		int result = 0;
		UnitModel unitCard = PlayerController.Instance.GetUnitCard(a);
		UnitModel unitCard2 = PlayerController.Instance.GetUnitCard(b);
		if (unitCard == null || unitCard2 == null)
		{
			UnityEngine.Debug.LogError("can not find unit card");
		}
		// Negative means a sorts ahead of b, so a 5-star unit returns -1 against a 3-star one and
		// is listed first.
		if (unitCard.StarLevel > unitCard2.StarLevel)
		{
			result = -1;
		}
		else if (unitCard.StarLevel < unitCard2.StarLevel)
		{
			result = 1;
		}
		else if (unitCard.BaseCardId > unitCard2.BaseCardId)
		{
			result = -1;
		}
		else if (unitCard.BaseCardId < unitCard2.BaseCardId)
		{
			result = 1;
		}
		else if (unitCard.CardType > unitCard2.CardType)
		{
			result = 1;
		}
		else if (unitCard.CardType < unitCard2.CardType)
		{
			result = -1;
		}
		else if (unitCard.Level > unitCard2.Level)
		{
			result = -1;
		}
		else if (unitCard.Level < unitCard2.Level)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}
}
