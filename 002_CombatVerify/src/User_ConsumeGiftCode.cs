using UnityEngine;

	// /user/consumeGiftCode
public class User_ConsumeGiftCode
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
		public nest_card[]		cards;

		// 本 cards dictを渡す
		public class nest_card
		{
			public string			id;                 // ＩＤ
			public int				level;              // レベル
		}
	}
}
