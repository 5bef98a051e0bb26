using UnityEngine;

	// /pvp/gameEnter
public class Pvp_GameEnter
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data[] data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public nest_formation[]		formation;
		public int				userId;
		public string			userName;           // ユーザ名
		public int				userLevel;          // レベル
		public int				userIcon;           // アバター
		public nest_treasures[]	treasures;
		public int				pvpLevel;           // ポイントレベル
		/// <summary>
		/// Win ratio as a double. Its scale is whatever the server sends.
		/// </summary>
		public double			winRatio;

		// formation nest_dataから直接アクセス
		public class nest_formation
		{
			public int				base_card_id;
			public int				level;              // レベル
			public string[]			subAttributes;      // カードの取得属性
			public int				hp;                 // HP、またはMP
			public int				power;
			public int				hpCorrect;
			public int				powerCorrect;
			public int				position;           // 、座っているスポット
		}
		
		// treasures nest_data から直接アクセス
		public class nest_treasures
		{
			public int				id;                 // ＩＤ
			public int				level;              // レベル
			public int				starLevel;          // 星のレベル
			public int				power;
		}
	}
}
