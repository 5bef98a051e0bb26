using UnityEngine;

	// /mail/receive
public class Mail_Receive			// メールを受け取る
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				giftCash;           // 引き換え券
		public int				gold;               // ゴールドコイン
		public int				energy;
		public int				reputation;
		public nest_cards[]		cards;

		// 本 cards dictを渡す
		public class nest_cards
		{
			/// <summary>
			/// The card id here is a string, unlike cardId in the mail list.
			/// </summary>
			public string			id;                 // ＩＤ
			public int				level;              // レベル
		}
	}
}
