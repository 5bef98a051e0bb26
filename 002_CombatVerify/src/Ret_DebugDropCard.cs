using UnityEngine;

/// <summary>
/// A card granted through the debug drop call.
/// </summary>
public class Ret_DebugDropCard			// カードを落とす
{
	public string id;			// ＩＤ
	public int level;			// レベル
	
}
