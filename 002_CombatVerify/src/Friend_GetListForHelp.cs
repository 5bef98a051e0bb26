using UnityEngine;

	// /friend/getListForHelp
public class Friend_GetListForHelp
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data[] data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public nest_formation[] formation;		// ポジション情報
		public nest_treasures[] treasures;		// 小物システム

		public int				pvpLevel;
		public int				friendId;           // IDは、友達
		public string			fname;              // ユーザ名
		public int				level;              // レベル
		public int				iconId;             // アバター
		public int				lastLoginTime;      // 最後に来たのは時間

		/// <summary>
		/// Kept as an int flag rather than a bool, to match the reply format.
		/// </summary>
		public int				isFriend;

		// 本 formation dictを渡す
		public class nest_formation
		{
			public int				base_card_id;
			public int				level;              // レベル
			public string[]			subAttributes;      // カードの取得属性
			public int				hp;                 // HP、またはMP
			public int				power;
			/// <summary>
			/// The correction fields are kept apart from the base hp and power as sent.
			/// </summary>
			public int				hpCorrect;
			public int				powerCorrect;
			public int				position;           // 、座っているスポット
		}
		
		// 本 treasures dictを渡す
		public class nest_treasures
		{
			public int				id;
			public int				level;              // 小物のレベル
			public int				starLevel;          // 小物の星のレベル
			public int				power;
		}
	}
}
