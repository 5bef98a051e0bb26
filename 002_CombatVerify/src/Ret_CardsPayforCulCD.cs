using UnityEngine;

/// <summary>
/// Reply for paying to skip the cultivation cooldown. Data is a bare int.
/// </summary>
public class Ret_CardsPayforCulCD
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	public int data;			// データ応答
	
}
