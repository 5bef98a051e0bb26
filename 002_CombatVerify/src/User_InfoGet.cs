/*
 * Response shape for /user/InfoGet: ret and msg, then one data object with the player's profile
 * and arrays of owned cards, equipment, materials, fragments, treasures and properties. Each
 * nested class mirrors one dict of the payload and is matched to its keys by field name. Ids are
 * strings for cards, equipment, materials and treasures but ints for the user, fragments and
 * properties, so lookups across these lists must respect each type.
 */
using UnityEngine;

	// /user/InfoGet
public class User_InfoGet			// ユーザー情報の取得
{
	public int ret;				// 応答の種類
	public string msg;			// 応答メッセージ
	
	public nest_data data;		// データ応答

	// 第data dictを渡す
	public class nest_data
	{
		/// <summary>
		/// user is a single object, while every other member of data is an array.
		/// </summary>
		public nest_user		user;				// ユーザー情報

		public nest_userCards[]		userCards;
		public nest_userEquips[]	userEquips;
		public nest_materials[]		materials;
		public nest_fragments[]		fragments;
		public nest_treasures[]		treasures;
		public nest_properties[]	properties;

		// 本 user dictを渡す
		public class nest_user
		{
			/// <summary>
			/// Every record class here carries the same string cas field next to its id.
			/// </summary>
			public string		cas;
			public int			id;                 // ＩＤ
			public int			passportId;
			public string		name;               // ユーザ名
			public int			iron;
			public int			sex;                // 性別
			public int			registTime;         // 登録時間
			public int			firstLoginTime;
			public int			lastLoginTime;      // 最後のログイン
			public int			keepLoginDay;
			public int			level;              // レベル
			public int			exp;                // ＥＸＰ
			public int			gold;               // ゴールドコイン
			public int			cash;
			public int			energy;
			public int			maxEnergy;
			public int			lastModifyEnergyTime;
			public int			vip;
			public int			vip_level;
			public int			friendNum;
			public int			lastModifyFriendListTime;
			public int			lastSection;
			public int			increaseId;
			public int			score;              // ポイント
			public int			giftCash;           // GiftCash
			public int			hackerVal;
			/// <summary>
			/// handCardSeed, skillSeed and cardSkillSeed also appear in the /section/startBattle
			/// payload; each is an int, the type RandomMaker.Init accepts.
			/// </summary>
			public int			handCardSeed;       // ハンドカードシード
			public int			skillSeed;
			public int			cardSkillSeed;
			public int			maxCardNum;         // 制限の枚数
			/// <summary>
			/// hasTakenChpAward, secStarLevel and cntSectionEnter are int arrays, unlike the scalar
			/// counters around them.
			/// </summary>
			public int[]			hasTakenChpAward;
			public int			inviteCodeUsed;
			public int			matrixDefIdx;
			public int			expNeedByUpgrade;   // アップグレードレベル必要ＥＸＰ
			/// <summary>
			/// treasures is a single string here, separate from the nest_treasures array on data.
			/// </summary>
			public string		treasures;
			public int			exePower;           // Execution
			public int			maxExePower;        // 最大行使力
			public int			lastModifyExePowerTime;
			public int			inviteCode;         // 招待状のコード
			public string		snsUserName;
			public string		snsToken;
			public string		snsTokenSecret;
			public int			snsPlatformId;
			public int			culNum;
			/// <summary>
			/// matrixArr is a string array, next to the int matrixDefIdx.
			/// </summary>
			public string[]			matrixArr;
			public int			inviteFriendsNum;
			public string		inviteFrdRwd;
			public int[]			secStarLevel;
			/// <summary>
			/// time is a string while the other time fields are ints, so it needs parsing before
			/// any arithmetic.
			/// </summary>
			public string		time;               // 現在の時刻のサーバ
			public int[]			cntSectionEnter;
			public int			pvpToken;
			public int			maxPvpToken;
		}
		
		// 本 userCards dictを渡す
		public class nest_userCards
		{
			public string		cas;
			public string		id;                 // ＩＤ
			public int			userId;
			public int			type;               // 属性タイプ
			public int			cardId;             // カードＩＤ
			public int			level;              // レベル
			public int			exp;                // ＥＸＰ
			/// <summary>
			/// equips and addSkills are single strings rather than arrays.
			/// </summary>
			public string		equips;
			public string		addSkills;
			public int			magicLevel;
			public int			magicAddHp;
			public int			magicAddPower;
			public int			lastModifyTime;     // 更新時刻
			public int			starLevel;
			public int			hp;                 // ＨＰ
			public int			power;              // 能力
			public int			status;
			public int			proLevel;
			public int			subType;            // 副系統
		}
		
		// 本 userEquips dictを渡す
		public class nest_userEquips
		{
			public string		cas;
			public string		id;                 // ＩＤ
			public int			cardId;             // カードＩＤ
			public int			userId;
			public int			type;               // 属性タイプ
			public int			level;              // レベル
			public int			exp;                // ＥＸＰ
			public int			starLevel;
			public int			hp;                 // ＨＰ
			public int			power;              // 能力
			/// <summary>
			/// subAttributes is one string here, whereas the formation entries of other responses
			/// use string[].
			/// </summary>
			public string		subAttributes;      // 副属性値
			public int			limit;
			public int			status;
			public int			proLevel;
		}
		
		// 本 materials dictを渡す
		public class nest_materials
		{
			public string		cas;
			public string		id;                 // ＩＤ
			public int			cardId;             // カードＩＤ
			public int			magicLevel;
			public int			starLevel;
			public int			price;              // 代価
			public int			type;               // 属性タイプ
			public int			exp;                // ＥＸＰ
		}
		
		// 本 fragments dictを渡す
		public class nest_fragments
		{
			public string		cas;
			public int			id;                 // ＩＤ
			public int			number;             // 数量
		}
		
		// 本 treasures dictを渡す
		public class nest_treasures
		{
			public string		cas;
			public string		id;                 // ＩＤ
			public int			cardId;             // カードＩＤ
			public int			userId;
			public int			type;               // タイプ
			public int			level;              // レベル
			public int			exp;                // ＥＸＰ
			public int			starLevel;
			public int			power;
			public int			skillId;
			public int			status;
			public int			proLevel;
		}
		
		// 本 properties dictを渡す
		public class nest_properties
		{
			public string		cas;
			public int			id;
			public int			number;
			public string		name;
			public int			type;
			public string		content;
			public int			picId;
		}
	}
}
