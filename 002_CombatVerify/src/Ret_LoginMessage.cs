using UnityEngine;

/// <summary>
/// Session id and key returned by login.
/// </summary>
public class Ret_LoginMessage			// ログイン
{
	public int sid;				// ユーザーのＩＤ　
	public string key;			// ＩＤ認証
	
}
