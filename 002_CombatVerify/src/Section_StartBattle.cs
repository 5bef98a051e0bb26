using UnityEngine;

	// /section/startBattle
public class Section_StartBattle
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public nest_drop[]		drop;
		/// <summary>
		/// These three seeds initialise the battle generators, so local battles replay the same
		/// way.
		/// </summary>
		public int				handCardSeed;       // ハンドカードシード
		public int				skillSeed;
		public int				cardSkillSeed;
		public int				cntSecEnter;
		public nest_meetSomeOne[]	meetSomeOne;	// 誰かに出会う

		// drop nest_data から直接アクセス
		public class nest_drop
		{
			public int				type;               // タイプ
			public int				id_number;          // ＩＤ
			public int				level;              // レベル
			/// <summary>
			/// Links the drop to a battle id.
			/// </summary>
			public int				batId;
		}
		
		// meetSomeOne nest_data から直接アクセス
		public class nest_meetSomeOne
		{
			public int				id;                 // ＩＤ
			public string			name;
			public int				icon;               // アバター
			public int				level;              // レベル
		}
	}
}
