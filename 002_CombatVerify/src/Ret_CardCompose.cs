using UnityEngine;

/// <summary>
/// The card produced by composing.
/// </summary>
public class Ret_CardCompose
{
	public string id;			// ＩＤ
	public int level;			// レベル
	
}
