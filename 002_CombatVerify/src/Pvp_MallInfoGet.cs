using UnityEngine;

	// /pvp/mallInfoGet
public class Pvp_MallInfoGet
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public nest_mallInfo[]	mallInfo;
		public int				nextRefreshTime;    // 次の更新時間

		// mallInfo nest_data から直接アクセス
		public class nest_mallInfo
		{
			public int				cardId;             // ＩＤ
			public int				cardLevel;
			public int				price;              // 値
			/// <summary>
			/// Limit and buyNum are per slot. The difference between them is how many purchases
			/// remain.
			/// </summary>
			public int				limit;
			public int				buyNum;             // 数の購入
			public int				pos;
		}
	}
}
