using UnityEngine;

/// <summary>
/// Price and currency for one prop item.
/// </summary>
public class Ret_PropItemInfoList
{
	public int id;				// ＩＤ
	public int price;			// 値
	public int pay_type;		// 料金体系
	
}
