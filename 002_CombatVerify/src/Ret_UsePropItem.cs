using UnityEngine;

/// <summary>
/// Item used and the number consumed.
/// </summary>
public class Ret_UsePropItem			// 小道具を使用
{
	public string id;			// ＩＤ
	public int type;			// タイプ
	public int level;			// レベル
	public int number;			// 使用番号
	
}
