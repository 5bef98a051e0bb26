using UnityEngine;

/// <summary>
/// Data is a bare int here, not an object.
/// </summary>
public class Ret_CardsCancelCulCard			// 育成カードキャンセル
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	public int data;			// データ応答
	
}
