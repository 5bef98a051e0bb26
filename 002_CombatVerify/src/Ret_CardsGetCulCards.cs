using UnityEngine;

/// <summary>
/// Cards currently in cultivation.
/// </summary>
public class Ret_CardsGetCulCards
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public nest_cardInfo[] cardInfo;

		// 本 cardInfo dictを渡す
		public class nest_cardInfo
		{
			public string			id;                 // ＩＤ
			/// <summary>
			/// Kept as an int time value, as the server sends it.
			/// </summary>
			public int				finishTime;         // 残り時間
			public int				getExp;             // ＥＸＰ取得
		}
	}
}
