using UnityEngine;

	// /mall/InfoGet
public class Mall_InfoGet
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		public nest_cardPackage[] cardPackage;

		public string			notice;             // 通知

		// 本 cardPackage dictを渡す
		public class nest_cardPackage
		{
			public int				id;                 // ＩＤ
			public string			name;               // 名前
			public int				goods_type;         // タイプ
			/// <summary>
			/// Content is a raw string and is not parsed here.
			/// </summary>
			public string			content;            // コンテンツ
			public int				price;              // 値
			/// <summary>
			/// Selects the currency used for price.
			/// </summary>
			public int				pay_type;           // 料金体系
			public string			pic_name;           // 名前の写真
			public string			desc;               // 説明
		}
	}
}
