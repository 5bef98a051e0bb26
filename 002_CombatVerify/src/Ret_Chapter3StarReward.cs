using UnityEngine;

/// <summary>
/// Chapter star reward. The type decides what id_number refers to.
/// </summary>
public class Ret_Chapter3StarReward
{
	public string id_number;	// ＩＤ
	public int level;			// レベル
	public int type;				// 属性タイプ
	
}
