using UnityEngine;

/// <summary>
/// Equipment auto-assigned to a card. Equips is a raw string.
/// </summary>
public class Ret_AutoEquip
{
	public string id;			// ＩＤ
	public string equips;		// セット
	
}
