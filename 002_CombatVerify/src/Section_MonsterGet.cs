/*
 * Response shape for /section/monsterGet: ret, msg and an array of monster entries with stats,
 * position and battle links.
 */
using UnityEngine;

	// /section/monsterGet
public class Section_MonsterGet
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data[] data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public int				base_card_id;
		public int				level;              // レベル
		public int				position;           // 、座っているスポット
		public int				hp;                 // HP、またはMP
		public int				power;
		public int				hpCorrect;
		public int				powerCorrect;
		/// <summary>
		/// isBoss is an int, not a bool.
		/// </summary>
		public int				isBoss;

		public int				battleId;
		public int				sectionId;
	}
}
