using UnityEngine;

	// /section/drawCardEnd
public class Section_DrawCardEnd
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				type;               // アイテムの種類
		public string			id_number;          // ＩＤ
		/// <summary>
		/// The meaning of level depends on type.
		/// </summary>
		public int				level;              // タイプ0：星のレベル 1、Magiskのレベル
	}
}
