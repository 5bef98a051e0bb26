/*
 * Sorts prop item ids by higher StarLv first, then higher BaseId, returning 0 when both match.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropSortComparer : IComparer<int>
{
	public int Compare(int a, int b)
	{
		int result = 0;
		PropItem propItem = PlayerController.Instance.GetPropItem(a);
		PropItem propItem2 = PlayerController.Instance.GetPropItem(b);
		if (propItem == null || propItem2 == null)
		{
			UnityEngine.Debug.LogError("can not find treasure card");
		}
		// There is no used-card check here; star level is the first key.
		if (propItem.StarLv > propItem2.StarLv)
		{
			result = -1;
		}
		else if (propItem.StarLv < propItem2.StarLv)
		{
			result = 1;
		}
		else if (propItem.BaseId > propItem2.BaseId)
		{
			result = -1;
		}
		else if (propItem.BaseId < propItem2.BaseId)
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
