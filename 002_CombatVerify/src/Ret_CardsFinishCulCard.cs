using UnityEngine;

/// <summary>
/// Reply for finishing cultivation. Data is a bare int.
/// </summary>
public class Ret_CardsFinishCulCard
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	public int data;			// データ応答
	
}
