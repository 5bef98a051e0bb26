using UnityEngine;

	// /friend/get
public class Friend_Get
{
	/// <summary>
	/// Result code of the reply. The data is only meaningful when the call succeeded.
	/// </summary>
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data[] data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				friendId;           // IDは、友達
		public string			fname;              // ユーザ名
		public int				level;              // レベル
		public int				iconId;             // アバター
		/// <summary>
		/// Stored as an int time value, as sent by the server.
		/// </summary>
		public int				lastLoginTime;      // 最後に来たのは時間
	}
}
