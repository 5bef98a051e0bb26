/*
 * Sorts equip card ids fetched through PlayerController. Cards whose EquipId is in the shared
 * CardsInfo.usedCardIds set come first, then higher star level, then lower Type, then lower
 * RequireType, then higher level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipSortComparer : IComparer<int>
{
	public int Compare(int a, int b)
	{
		int result = 0;
		EquipCard equipCard = PlayerController.Instance.GetEquipCard(a);
		EquipCard equipCard2 = PlayerController.Instance.GetEquipCard(b);
		if (equipCard == null || equipCard2 == null)
		{
			UnityEngine.Debug.LogError("can not find equip card");
		}
		// These early returns make used status outrank every other key: a used 1-star card sorts
		// ahead of an unused 7-star card.
		bool flag = CardsInfo.usedCardIds.Contains(equipCard.EquipId);
		bool flag2 = CardsInfo.usedCardIds.Contains(equipCard2.EquipId);
		if (flag && !flag2)
		{
			return -1;
		}
		if (!flag && flag2)
		{
			return 1;
		}
		if (equipCard.StarLevel > equipCard2.StarLevel)
		{
			result = -1;
		}
		else if (equipCard.StarLevel < equipCard2.StarLevel)
		{
			result = 1;
		}
		else
		{
			// The enum is cast to int, so its numeric value decides the order and lower values
			// come first.
			int type = (int)equipCard.Type;
			int type2 = (int)equipCard2.Type;
			if (type > type2)
			{
				result = 1;
			}
			else if (type < type2)
			{
				result = -1;
			}
			else
			{
				int requireType = equipCard.RequireType;
				int requireType2 = equipCard2.RequireType;
				if (requireType < requireType2)
				{
					result = -1;
				}
				else if (requireType > requireType2)
				{
					result = 1;
				}
				else if (equipCard.Level > equipCard2.Level)
				{
					result = -1;
				}
				else if (equipCard.Level < equipCard2.Level)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
		}
		return result;
	}
}
