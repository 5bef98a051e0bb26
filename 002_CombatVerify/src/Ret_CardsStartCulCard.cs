using UnityEngine;

/// <summary>
/// Cultivation started for one card, with its end time and exp.
/// </summary>
public class Ret_CardsStartCulCard			// 育成カードを始める
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public string			cardId;             // ＩＤ
		public int				finishTime;         // 残り時間
		public int				getExp;             // ＥＸＰ取得
	}
}
