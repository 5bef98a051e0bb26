/*
 * Sorts material card ids. Cards whose MatId is in CardsInfo.usedCardIds come first, then higher
 * star level, then higher base card id. Ties return 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialSortComparer : IComparer<int>
{
	public int Compare(int a, int b)
	{
		int result = 0;
		MaterialCard materialCard = PlayerController.Instance.GetMaterialCard(a);
		MaterialCard materialCard2 = PlayerController.Instance.GetMaterialCard(b);
		if (materialCard == null || materialCard2 == null)
		{
			UnityEngine.Debug.LogError("can not find treasure card");
		}
		// Used status is checked before star level, so it outranks both later keys.
		bool flag = CardsInfo.usedCardIds.Contains(materialCard.MatId);
		bool flag2 = CardsInfo.usedCardIds.Contains(materialCard2.MatId);
		if (flag && !flag2)
		{
			return -1;
		}
		if (!flag && flag2)
		{
			return 1;
		}
		if (materialCard.StarLevel > materialCard2.StarLevel)
		{
			result = -1;
		}
		else if (materialCard.StarLevel < materialCard2.StarLevel)
		{
			result = 1;
		}
		else if (materialCard.BaseCardId > materialCard2.BaseCardId)
		{
			result = -1;
		}
		else if (materialCard.BaseCardId < materialCard2.BaseCardId)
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
