/*
 * Sorts unit ids. Units whose UnitId is in CardsInfo.usedCardIds come first, then higher star
 * level, then higher base card id, then lower card type, then higher level. Ties return 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitSortComparer : IComparer<int>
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
		// Used status returns before any other key is read, so a used low-star unit sorts ahead of
		// an unused high-star one.
		bool flag = CardsInfo.usedCardIds.Contains(unitCard.UnitId);
		bool flag2 = CardsInfo.usedCardIds.Contains(unitCard2.UnitId);
		if (flag && !flag2)
		{
			return -1;
		}
		if (!flag && flag2)
		{
			return 1;
		}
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
