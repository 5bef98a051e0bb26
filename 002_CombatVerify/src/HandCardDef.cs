public class HandCardDef
{
	public const int SWORD = 0;		// 剑牌
	public const int BOW = 1;		// 弓牌
	public const int MAGIC = 2;		// 魔法牌
	public const int BOOK = 3;		// 法术牌

	public const int MAX_CARD_TYPE = 4;		//最大卡牌种类

	/// <summary>
	/// Face values run 2 to 14 (A), matching Poker.ValueStr indexed by value minus 2.
	/// </summary>
	public const int MAX_CARD_VALUE = 14;		//最大卡牌面值, 从2-A, 共13张, 加上王
	
	public const int MAX_HAND_CARD_NUM = 12;		//最大手牌数

	public const int PREVIEW_CARD_NUM = 3;		//牌堆预览牌数

	//	手牌组合数
	public const float BonusRateType = 0.2f;
	//牌组加成
	public const float BonusRateDeck = 0.1f;

	//定义了各种手牌组合的数字标记(对于在牌管理中返回结果时标明种类有用）
	public const int INVALID = -1;
	/// <summary>
	/// These are result tags, distinct from the card suit constants above.
	/// </summary>
	public const int SINGLE = 0;		//单牌
	public const int STRAIGHT = 1;		//顺子(大于两个且仅一种卡牌面值递增）
	public const int MULTI_STRAIGHT = 2;   //多顺(大于两个的顺子多次产生)
	public const int SAME_VALUE = 3;		//组合普通牌-同面值多张(大于两个之上）
}
