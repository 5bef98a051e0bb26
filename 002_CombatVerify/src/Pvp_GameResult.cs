using UnityEngine;

	// /pvp/gameResult
public class Pvp_GameResult
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public double			winRate;            // 勝率
		public int				token;
		public int				level_race;
		public int				level;              // ユーザーレベル
		public int				gold;               // ゴールドコイン
		public int				reputation;
	}
}
