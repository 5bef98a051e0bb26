using UnityEngine;

	// /friend/recommend
public class Friend_Recommend
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data[] data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				id;                 // ＩＤ
		public string			name;               // ユーザ名
		public int				icon;               // アバター
		public int				level;              // レベル
		public int				lastLoginTime;      // ログインするたびに時
		public int				pvpLevel;           // ポイントレベル
	}
}
