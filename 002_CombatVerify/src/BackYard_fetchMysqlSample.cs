using UnityEngine;

[System.Serializable]
public class DB_ComposeFormula
{
	public int		id;					// ID
	public int		goal_id;			// 目標ID
	public string	formula;			// 方程式
	public int		unlock;
	public int		price;				// 値段
	public string	desc;				// 説明

}

[System.Serializable]
public class DB_TreasureSkillTrigger
{
	public int	type;					// トリガータイプ
	public int	trigger_id;				// トリガーID

}

[System.Serializable]
public class mc_invite_reward
{
	public int		id;
	public int		invite_num;					// 招待数
	public int		giftCash;
	public int		gold;
	public int		reputation;
	public string	cards;

}

[System.Serializable]
public class mc_sns_list
{
	public int		id;						// 識別
	public string	name;					// SNS名
	/// <summary>
	/// is_access is an int rather than a bool, so checks must compare it with a number.
	/// </summary>
	public int		is_access;

}

[System.Serializable]
public class mc_sns_message
{
	public int		id;				// 識別
	public int		type;			// SNSTypeEnum
	public string	content;		// メッセージ
	public int		gold;

}

[System.Serializable]
public class mc_user_level_defined_data
{
	public int	level;					// ユーザーレベル
	public int	card_capacity;			// カードの上限

}

[System.Serializable]
public class mc_card_cultivate_exp
{
	public int	id;				// 識別
	public int	chapter_id;		// 章ID
	public int	star_level;		// レベル星
	public int	get_exp;		// GetExp

}

[System.Serializable]
public class mc_card_cultivate_time
{
	public int	star_level;		// レベル星
	public int	time;			// 時間

}

[System.Serializable]
public class mc_level_break_by_promotion
{
	public int	star_level;		// レベル星
	/// <summary>
	/// pro_1 to pro_5 are five separate columns, not an array, so code that indexes by step has to
	/// pick the field by name.
	/// </summary>
	public int	pro_1;
	public int	pro_2;
	public int	pro_3;
	public int	pro_4;
	public int	pro_5;

}

[System.Serializable]
public class mc_pvp_mall
{
	public int	pvp_level;
	public int	pos_num;
	public int	rare_card_ratio;	// カードの割合のまれなレベル

}

[System.Serializable]
public class mc_pvp_level_defined_data
{
	public int	pvp_level;
	public int	max_rpt;				// 最大報酬ランク

}

/// <summary>
/// Each array stays null until something assigns or deserializes it, so an absent table reads as
/// null rather than empty.
/// </summary>
[System.Serializable]
public class BackYard_fetchMysqlSample
{
	// 各フィールドは、　いずれかのテーブルを取得して返すために使用されます。
	// テーブル構造に合わせて、変更してください。

	public DB_BaseUnit[]	mc_base_char_cards;			// 様々なカード
	public DB_BaseEquip[]	mc_base_equip_cards;
	public DB_BaseMaterial[]	mc_base_material_cards;	// 各種材料

	public DB_BaseTreasure[]		mc_base_treasure_cards;		// 小物
	public DB_BasePropItem[]		mc_property_cards;			// 道具
	public DB_FragDropSecId[]		mc_base_fragment_cards;		// 断片

	public DB_Buff[]			mc_buff;					// バフ情報
	public DB_CardSkill[]	mc_card_skill1;

	public DB_ChapterInfo[]			mc_chapters;					// 章情報
	public DB_BaseUnitTypeAttribute[]	mc_char_extra_attribute;
	/// <summary>
	/// Here and for several fields below, the element type has exactly the same name as the field.
	/// </summary>
	public mc_continual_login_award[]	mc_continual_login_award;		// 連続ログイン報酬
	public DB_EquipSubAttribute[]		mc_base_sub_attribute;
	public mc_mobile_pay_info[]			mc_mobile_pay_info;
	public mc_fqa[]						mc_fqa;						// よくある質問
	public DB_PasSkillTrigger[]		mc_trigger;			// 受動スキルトリガー
	public mc_pay_draw_cards[]		mc_pay_draw_cards;	// ドローカードの支払い
	public mc_pay_function[]		mc_pay_function;	// 課金機能
	public DB_UnitSkillInfo[]		mc_char_skill;
	public DB_SectionInfo[]			mc_sections;		// 部
	public DB_Skill[]				mc_skills;
	public mc_vouch[]				mc_vouch;

	public DB_ComposeFormula[]			mc_compose_formula;			// 材料を合成する計画
	public DB_TreasureSkillTrigger[]	mc_treasure_skill_trigger;	// 小物スキルのトリガー

	public mc_invite_reward[]			mc_invite_reward;

	public mc_sns_list[]				mc_sns_list;				// SNSのリスト
	public mc_sns_message[]				mc_sns_message;

	public mc_user_level_defined_data[]	mc_user_level_defined_data;

	public mc_card_cultivate_exp[]		mc_card_cultivate_exp;		// ＥＸＰ育成カードの取得
	public mc_card_cultivate_time[]		mc_card_cultivate_time;		// カードの育成星レベルの長さに応じて

	public mc_level_break_by_promotion[]	mc_level_break_by_promotion;

	public mc_pvp_mall[]					mc_pvp_mall;
	public mc_pvp_level_defined_data[]		mc_pvp_level_defined_data;
}
