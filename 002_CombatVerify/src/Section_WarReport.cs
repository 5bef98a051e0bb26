using UnityEngine;

	// /section/warReport
public class Section_WarReport
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				nextSectionId;
		public bool				validateRet;
	}
}
