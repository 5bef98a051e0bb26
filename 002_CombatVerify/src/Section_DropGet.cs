using UnityEngine;

	// /section/dropGet
public class Section_DropGet
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				expGain;
		public int				nextLvExp;
		public int				Lv;                 // レベル
		public int				lastSection;
		public nest_awards[]	awards;

		// 本 awards dictを渡す
		public class nest_awards
		{
			public int				type;
			public string			id_number;          // ＩＤ
			/// <summary>
			/// The meaning of level depends on type.
			/// </summary>
			public int				level;              // タイプ0：星のレベル 1、Magiskのレベル
		}
	}
}
