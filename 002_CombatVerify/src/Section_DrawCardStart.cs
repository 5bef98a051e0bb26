using UnityEngine;

	// /section/drawCardStart
public class Section_DrawCardStart
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data[] data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				type;               // タイプ
		public int				id_number;          // ＩＤ
		public int				level;              // レベル
	}
}
