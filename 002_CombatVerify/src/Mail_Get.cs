using UnityEngine;

	// /mail/get
public class Mail_Get			// メール一覧受領
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data[] data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				ico;                // アバター
		public int				level;              // レベル
		public string			name;               // ユーザ名
		/// <summary>
		/// Attached rewards, claimed later through mail receive.
		/// </summary>
		public nest_ext			ext;
		public int				id;                 // ＩＤ
		public int				mailType;           // メールタイプ
		public string			senderName;         // 寄稿者名
		public int				sender;
		public string			title;              // タイトル
		public string			content;            // メール本文
		/// <summary>
		/// Kept as raw ints for status and isOld, exactly as the server sends them.
		/// </summary>
		public int				status;
		public int				sendTime;           // 時刻送信
		public int				isOld;
		
		// 本 ext dictを渡す
		public class nest_ext
		{
			public int				giftCash;           // 引き換え券
			public int				gold;               // ゴールドコイン
			public int				energy;
			public int				reputation;
			/// <summary>
			/// Cards attached to the mail, each with a count and a level.
			/// </summary>
			public nest_cards[]		cards;

			// 本 cards dictを渡す
			public class nest_cards
			{
				public int				cardId;             // ＩＤ
				public int				number;             // カウント
				public int				level;              // レベル
			}
		}
	}
}
