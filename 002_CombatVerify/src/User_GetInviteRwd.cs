using UnityEngine;

	// /user/getInviteRwd
public class User_GetInviteRwd
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				crystal;
		public int				gold;               // 入手は、ゴールドコイン
		public int				reputation;
		public nest_cards[]		cards;

		// 本 cards dictを渡す
		public class nest_cards
		{
			public string			id;                 // ＩＤ
			public int				level;              // レベル
		}
	}
}
