using UnityEngine;

	// /user/GetSNSMessage
public class User_GetSNSMessage			// SNSメッセージを取得
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data[] data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				id;                 // ＩＤ
		public int				msgId;
		public string			parameters;
	}
}
