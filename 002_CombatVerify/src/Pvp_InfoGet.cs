using UnityEngine;

	// /pvp/InfoGet
public class Pvp_InfoGet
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
		public int				winNum;             // 数勝利
		public int				lossNum;
		public int				reputation;
	}
}
