using UnityEngine;

/// <summary>
/// Reply for buying an extra cultivation slot. Data is a bare int.
/// </summary>
public class Ret_CardsAddCulSlot			// 育成施設を購入
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	public int data;			// データ応答
	
}
