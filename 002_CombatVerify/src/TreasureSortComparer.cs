/*
 * Sorts treasure card ids. Cards whose TreasureId is in CardsInfo.usedCardIds come first, then
 * lower TresType, then lower star level, then higher level. Ties return 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreasureSortComparer : IComparer<int>
{
	public int Compare(int a, int b)
	{
		int result = 0;
		TreasureCard treasureCard = PlayerController.Instance.GetTreasureCard(a);
		TreasureCard treasureCard2 = PlayerController.Instance.GetTreasureCard(b);
		if (treasureCard == null || treasureCard2 == null)
		{
			UnityEngine.Debug.LogError("can not find treasure card");
		}
		// Used status is checked first and returns at once, so it outranks every later key.
		bool flag = CardsInfo.usedCardIds.Contains(treasureCard.TreasureId);
		bool flag2 = CardsInfo.usedCardIds.Contains(treasureCard2.TreasureId);
		if (flag && !flag2)
		{
			return -1;
		}
		if (!flag && flag2)
		{
			return 1;
		}
		int tresType = (int)treasureCard.TresType;
		int tresType2 = (int)treasureCard2.TresType;
		if (tresType > tresType2)
		{
			result = 1;
		}
		else if (tresType < tresType2)
		{
			result = -1;
		}
		else if (treasureCard.StarLevel > treasureCard2.StarLevel)
		{
			result = 1;
		}
		else if (treasureCard.StarLevel < treasureCard2.StarLevel)
		{
			result = -1;
		}
		else if (treasureCard.Level > treasureCard2.Level)
		{
			result = -1;
		}
		else if (treasureCard.Level < treasureCard2.Level)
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
