using UnityEngine;

/// <summary>
/// List of general notice texts.
/// </summary>
public class Ret_UserNoticeGet			// ユーザーの一般的なメッセージ
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public string[]			notice;
	}
}
