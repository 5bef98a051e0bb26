using UnityEngine;

	// /mall/consumePackage
public class Mall_ConsumePackage
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data[] data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public string			id;                 // ＩＤ
		public int				level;              // レベル
	}
}
