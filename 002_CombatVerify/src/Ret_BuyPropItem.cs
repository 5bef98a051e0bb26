/*
 * Plain data holder carrying an id and a count as integers.
 */
using UnityEngine;

public class Ret_BuyPropItem			// 小道具を買う
{
	public int id;
	public int number;
	
}
