/*
 * Runs a two-sided poker mini-game. A 52-card library is built and shuffled, each side holds five
 * cards, and up to five cards picked across both hands are ranked as one poker hand whose bonus
 * feeds combat. Picks live in one ten-slot array shared by both sides (slots 0–4 are the player's
 * hand, 5–9 the enemy's), so picking, bonus ranking, handout and AI choice all read and write the
 * same state. The expected order is InitHandCards, then PickCard, PickCards or PickCardsByAI, then
 * Handout, then ReplishCards to refill the emptied slots. Each stage reports through dispatched
 * events, combat log entries and BattleController hint calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HandCardController : SubjectBase
{
	private HandCardController()
	{
	}

	/// <summary>
	/// Created lazily on first access. Every caller shares this one instance and, with it, the pick
	/// state and the card library.
	/// </summary>
	public static HandCardController Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new HandCardController();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Count of undealt cards, which sit at the front of mCardLib. Cards played by Handout are
	/// appended after them, and Replish draws from index CardNumRemainInLib - 1.
	/// </summary>
	public int CardNumRemainInLib { get; private set; }

	/// <summary>
	/// Reads the chosen side's BonusValue for its current BonusType. With considerHandoutType set,
	/// it yields 0 for a cardType not flagged in that side's CardTypeInHandout.
	/// </summary>
	public float GetBonusValue(bool isPlayer, bool considerHandoutType, int cardType)
	{
		return !isPlayer ? this.mEnemyData.GetBonusValue(considerHandoutType, cardType) : this.mPlayerData.GetBonusValue(considerHandoutType, cardType);
	}

	public bool IsCardTypeInHandout(bool isPlayer, int cardType)
	{
		// cardType indexes an array of HandCardDef.MAX_CARD_TYPE entries, so it must lie in that
		// range.
		return (!isPlayer) ? this.mEnemyData.CardTypeInHandout[cardType] : this.mPlayerData.CardTypeInHandout[cardType];
	}

	public Poker[] PlayerHandCards
	{
		get
		{
			return this.mPlayerData.HandCards;
		}
	}
	public Poker[] EnemyHandCards
	{
		get
		{
			return this.mEnemyData.HandCards;
		}
	}
	public bool PlayerHasHandout
	{
		get
		{
			return this.mPlayerData.HasHandout;
		}
	}
	public bool EnemyHasHandout
	{
		get
		{
			return this.mEnemyData.HasHandout;
		}
	}
	/// <summary>
	/// Resets both sides and all picks, rebuilds the full library and deals. It must run before any
	/// picking, because PickCard reads every hand card.
	/// </summary>
	public void InitHandCards()
	{
		this.mPlayerData.Init();
		this.mEnemyData.Init();
		for (int i = 0; i < this.CardPickState.Length; i++)
		{
			this.CardPickState[i] = false;
		}
		this.mCardLib.Clear();
		// Values 2 to 14 for each of four card types give 52 cards. The count is taken before
		// shuffling because the shuffle does not change it.
		for (int j = 2; j <= 14; j++)
		{
			this.mCardLib.Add(new Poker(0, j));
			this.mCardLib.Add(new Poker(1, j));
			this.mCardLib.Add(new Poker(2, j));
			this.mCardLib.Add(new Poker(3, j));
		}
		this.CardNumRemainInLib = this.mCardLib.Count;
		this.ShuffleCardLib();
		// Replish deals five cards to each side from the top of the shuffled library. The bool
		// pushed next fills the fifth user-data slot after Replish's four arrays.
		CSEvent cardEvent = this.Replish();
		cardEvent.PushUserData<bool>(true);
		base.DispatchEvent(cardEvent);
	}

	/// <summary>
	/// Fisher–Yates shuffle over the whole list, including cards appended by Handout. For i from
	/// Count-1 down to 1, element i is swapped with a random index in 0..i.
	/// </summary>
	public void ShuffleCardLib()
	{
		int i = this.mCardLib.Count;
		while (i > 1)
		{
			i--;
			int index = RandomMaker.HandCardRand.Next(i + 1);
			Poker value = this.mCardLib[index];
			this.mCardLib[index] = this.mCardLib[i];
			this.mCardLib[i] = value;
		}
	}

	/// <summary>
	/// Ranks the currently picked cards from both hands as one poker hand and records in
	/// CardInBonus which slots form the ranked group. The picked cards are sorted with
	/// CompareByValue and tested by card count. The fixed-position checks assume equal values sit
	/// next to each other and, for IsStraight, rise by one.
	/// </summary>
	private HandCardController.BonusType ComputeBonus()
	{
		// Every branch below assigns a result, so Invalid is only a starting value.
		HandCardController.BonusType result = HandCardController.BonusType.Invalid;
		List<Poker> cards = new List<Poker>();
		for (int i = 0; i < HandCardController.CARD_NUM_EACH_PLAYER; i++)
		{
			if (this.CardPickState[i])
			{
				cards.Add(this.mPlayerData.HandCards[i]);
			}
			if (this.CardPickState[HandCardController.CARD_NUM_EACH_PLAYER + i])
			{
				cards.Add(this.mEnemyData.HandCards[i]);
			}
		}
		cards.Sort(new CompareByValue());
		// Parallels the sorted list. Cards outside the matched group are switched off pattern by
		// pattern.
		bool[] inBonus = new bool[cards.Count];
		for (int j = 0; j < inBonus.Length; j++)
		{
			inBonus[j] = true;
		}
		if (cards.Count == 5)
		{
			if (this.IsSameType(cards) && this.IsStraight(cards))
			{
				result = HandCardController.BonusType.StraightFlush;
			}
			else if (this.IsStraight(cards))
			{
				result = HandCardController.BonusType.Straight;
			}
			else if (this.IsSameType(cards))
			{
				result = HandCardController.BonusType.Flush;
			}
			else if ((cards[0].CardValue == cards[2].CardValue && cards[3].CardValue == cards[4].CardValue) || (cards[0].CardValue == cards[1].CardValue && cards[2].CardValue == cards[4].CardValue))
			{
				result = HandCardController.BonusType.FullHouse;
			}
			else if (cards[0].CardValue == cards[3].CardValue || cards[1].CardValue == cards[4].CardValue)
			{
				// In sorted order four equal values fill positions 0–3 or 1–4, so the odd card is
				// at 4 or at 0.
				result = HandCardController.BonusType.FourOfaKind;
				if (cards[0].CardValue == cards[3].CardValue)
				{
					inBonus.SetValue(false, 4);
				}
				else if (cards[1].CardValue == cards[4].CardValue)
				{
					inBonus.SetValue(false, 0);
				}
			}
			else if (cards[0].CardValue == cards[2].CardValue || cards[1].CardValue == cards[3].CardValue || cards[2].CardValue == cards[4].CardValue)
			{
				// Three equal values occupy 0–2, 1–3 or 2–4, and the two positions outside that
				// run are excluded.
				result = HandCardController.BonusType.ThreeOfaKind;
				if (cards[0].CardValue == cards[2].CardValue)
				{
					inBonus.SetValue(false, 3);
					inBonus.SetValue(false, 4);
				}
				else if (cards[1].CardValue == cards[3].CardValue)
				{
					inBonus.SetValue(false, 0);
					inBonus.SetValue(false, 4);
				}
				else if (cards[2].CardValue == cards[4].CardValue)
				{
					inBonus.SetValue(false, 0);
					inBonus.SetValue(false, 1);
				}
			}
			else if ((cards[0].CardValue == cards[1].CardValue && cards[2].CardValue == cards[3].CardValue) || (cards[0].CardValue == cards[1].CardValue && cards[3].CardValue == cards[4].CardValue) || (cards[1].CardValue == cards[2].CardValue && cards[3].CardValue == cards[4].CardValue))
			{
				// Two pairs leave one odd card, at position 4, 2 or 0 depending on where the pairs
				// fall.
				result = HandCardController.BonusType.TwoPair;
				if (cards[0].CardValue == cards[1].CardValue && cards[2].CardValue == cards[3].CardValue)
				{
					inBonus.SetValue(false, 4);
				}
				else if (cards[0].CardValue == cards[1].CardValue && cards[3].CardValue == cards[4].CardValue)
				{
					inBonus.SetValue(false, 2);
				}
				else if (cards[1].CardValue == cards[2].CardValue && cards[3].CardValue == cards[4].CardValue)
				{
					inBonus.SetValue(false, 0);
				}
			}
			else if (cards[0].CardValue == cards[1].CardValue || cards[1].CardValue == cards[2].CardValue || cards[2].CardValue == cards[3].CardValue || cards[3].CardValue == cards[4].CardValue)
			{
				// Worked example: sorted values 3, 7, 7, 9, 13 match cards[1] == cards[2].
				// Positions 0, 3 and 4 are cleared, so only the two 7s count.
				result = HandCardController.BonusType.OnePair;
				if (cards[0].CardValue == cards[1].CardValue)
				{
					inBonus.SetValue(false, 2);
					inBonus.SetValue(false, 3);
					inBonus.SetValue(false, 4);
				}
				else if (cards[1].CardValue == cards[2].CardValue)
				{
					inBonus.SetValue(false, 0);
					inBonus.SetValue(false, 3);
					inBonus.SetValue(false, 4);
				}
				else if (cards[2].CardValue == cards[3].CardValue)
				{
					inBonus.SetValue(false, 0);
					inBonus.SetValue(false, 1);
					inBonus.SetValue(false, 4);
				}
				else if (cards[3].CardValue == cards[4].CardValue)
				{
					inBonus.SetValue(false, 0);
					inBonus.SetValue(false, 1);
					inBonus.SetValue(false, 2);
				}
			}
			else
			{
				// No match clears every flag, so CardInBonus ends up empty.
				result = HandCardController.BonusType.None;
				Array.Clear(inBonus, 0, inBonus.Length);
			}
		}
		else if (cards.Count == 4)
		{
			// With fewer than five cards only sets and pairs are tested; straights and flushes
			// need exactly five.
			if (cards[0].CardValue == cards[3].CardValue)
			{
				result = HandCardController.BonusType.FourOfaKind;
			}
			else if (cards[0].CardValue == cards[2].CardValue || cards[1].CardValue == cards[3].CardValue)
			{
				result = HandCardController.BonusType.ThreeOfaKind;
				if (cards[0].CardValue == cards[2].CardValue)
				{
					inBonus.SetValue(false, 3);
				}
				else if (cards[1].CardValue == cards[3].CardValue)
				{
					inBonus.SetValue(false, 0);
				}
			}
			else if (cards[0].CardValue == cards[1].CardValue && cards[2].CardValue == cards[3].CardValue)
			{
				result = HandCardController.BonusType.TwoPair;
			}
			else if (cards[0].CardValue == cards[1].CardValue || cards[1].CardValue == cards[2].CardValue || cards[2].CardValue == cards[3].CardValue)
			{
				result = HandCardController.BonusType.OnePair;
				if (cards[0].CardValue == cards[1].CardValue)
				{
					inBonus.SetValue(false, 2);
					inBonus.SetValue(false, 3);
				}
				else if (cards[1].CardValue == cards[2].CardValue)
				{
					inBonus.SetValue(false, 0);
					inBonus.SetValue(false, 3);
				}
				else if (cards[2].CardValue == cards[3].CardValue)
				{
					inBonus.SetValue(false, 0);
					inBonus.SetValue(false, 1);
				}
			}
			else
			{
				result = HandCardController.BonusType.None;
				Array.Clear(inBonus, 0, inBonus.Length);
			}
		}
		else if (cards.Count == 3)
		{
			if (cards[0].CardValue == cards[2].CardValue)
			{
				result = HandCardController.BonusType.ThreeOfaKind;
			}
			else if (cards[0].CardValue == cards[1].CardValue || cards[1].CardValue == cards[2].CardValue)
			{
				result = HandCardController.BonusType.OnePair;
				if (cards[0].CardValue == cards[1].CardValue)
				{
					inBonus.SetValue(false, 2);
				}
				else if (cards[1].CardValue == cards[2].CardValue)
				{
					inBonus.SetValue(false, 0);
				}
			}
			else
			{
				result = HandCardController.BonusType.None;
				Array.Clear(inBonus, 0, inBonus.Length);
			}
		}
		else if (cards.Count == 2)
		{
			if (cards[0].CardValue == cards[1].CardValue)
			{
				result = HandCardController.BonusType.OnePair;
			}
			else
			{
				result = HandCardController.BonusType.None;
				Array.Clear(inBonus, 0, inBonus.Length);
			}
		}
		else
		{
			// Zero or one picked card never scores.
			result = HandCardController.BonusType.None;
			Array.Clear(inBonus, 0, inBonus.Length);
		}
		// Maps each flagged sorted card back to its slot by scanning every picked slot and
		// comparing with ==. CardInBonus therefore uses the same ten-slot layout as CardPickState.
		Array.Clear(this.CardInBonus, 0, this.CardInBonus.Length);
		for (int k = 0; k < cards.Count; k++)
		{
			if (inBonus[k])
			{
				for (int l = 0; l < this.CardPickState.Length; l++)
				{
					if (this.CardPickState[l])
					{
						Poker poker = (l < HandCardController.CARD_NUM_EACH_PLAYER) ? this.mPlayerData.HandCards[l] : this.mEnemyData.HandCards[l - HandCardController.CARD_NUM_EACH_PLAYER];
						if (poker == cards[k])
						{
							this.CardInBonus[l] = true;
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Needs at least two cards. It is true when every card shares the first card's CardType.
	/// </summary>
	private bool IsSameType(List<Poker> cards)
	{
		if (cards.Count > 1)
		{
			int cardType = cards[0].CardType;
			foreach (Poker card in cards)
			{
				if (cardType != card.CardType)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only five-card runs qualify, and values are compared as stored, so 14 can only end a run.
	/// For example, 10 through 14 is a straight, while 14, 2, 3, 4, 5 sorts to 2, 3, 4, 5, 14 and
	/// is not.
	/// </summary>
	private bool IsStraight(List<Poker> cards)
	{
		if (cards.Count != 5)
		{
			return false;
		}
		for (int i = 1; i < cards.Count; i++)
		{
			if (cards[i - 1].CardValue + 1 != cards[i].CardValue)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Plays the picked cards for one side and needs exactly CARD_NUM_TO_HANDOUT picks; otherwise
	/// it returns with no effect. The cards may come from either hand. Each one is appended to the
	/// library behind the undealt cards, logged, removed from its hand slot and unpicked.
	/// </summary>
	public void Handout(bool isPlayer)
	{
		int pickedNum = 0;
		bool[] cardPickState = this.CardPickState;
		for (int i = 0; i < cardPickState.Length; i++)
		{
			if (cardPickState[i])
			{
				pickedNum++;
			}
		}
		if (pickedNum != HandCardController.CARD_NUM_TO_HANDOUT)
		{
			return;
		}
		// Only this side's HasHandout is set here. BonusType and CardTypeInHandout keep the values
		// left by picking, and GetBonusValue reads them below.
		HandCardController.HandCardData handCardData = (!isPlayer) ? this.mEnemyData : this.mPlayerData;
		int[] handoutIdx = new int[HandCardController.CARD_NUM_TO_HANDOUT];
		CombatVerify.LogManager.Instance.CreateNewLog(CombatVerify.LogType.HandPlay);
		if (isPlayer)
		{
			CombatVerify.LogManager.Instance.CurHCardPlayLog.Init(CombatVerify.CAMP.USER);
		}
		else
		{
			CombatVerify.LogManager.Instance.CurHCardPlayLog.Init(CombatVerify.CAMP.MONSTER);
		}
		int j = 0;
		// Slots are walked player-then-enemy per index, so handoutIdx lists ten-slot indices in
		// that interleaved order. For example, picks at slots 1, 3 and 6 are listed as 1, 6, 3.
		int handoutCount = 0;
		while (j < HandCardController.CARD_NUM_EACH_PLAYER)
		{
			if (this.CardPickState[j])
			{
				pickedNum++;
				Poker playerCard = this.mPlayerData.HandCards[j];
				this.mCardLib.Add(playerCard);
				CombatVerify.LogManager.Instance.CurHCardPlayLog.AddHandData(playerCard.CardType, playerCard.CardValue);
				// The slot stays null until ReplishCards refills it. PickCard and the AI
				// dereference every hand card, so picking must wait for the refill.
				this.mPlayerData.HandCards[j] = null;
				handoutIdx[handoutCount++] = j;
				this.CardPickState[j] = false;
			}
			if (this.CardPickState[HandCardController.CARD_NUM_EACH_PLAYER + j])
			{
				pickedNum++;
				Poker enemyCard = this.mEnemyData.HandCards[j];
				this.mCardLib.Add(enemyCard);
				CombatVerify.LogManager.Instance.CurHCardPlayLog.AddHandData(enemyCard.CardType, enemyCard.CardValue);
				this.mEnemyData.HandCards[j] = null;
				handoutIdx[handoutCount++] = HandCardController.CARD_NUM_EACH_PLAYER + j;
				this.CardPickState[HandCardController.CARD_NUM_EACH_PLAYER + j] = false;
			}
			j++;
		}
		CombatVerify.LogManager.Instance.EndCurLog();
		handCardData.HasHandout = true;
		// User data follows E_UserData_Handout: isPlayer at 0 and the slot indices at 1.
		CSEvent cardEvent = new CSEvent(CSEventID.HandoutCard);
		cardEvent.PushUserData<bool>(isPlayer);
		cardEvent.PushUserData<int[]>(handoutIdx);
		base.DispatchEvent(cardEvent);
		// Only the player's side records statistics: one bonus for each card type 0–3, each 0
		// unless that type was flagged during picking.
		if (isPlayer)
		{
			CombatStatistics.AddCardBonus(new float[]
			{
				this.GetBonusValue(isPlayer, true, 0),
				this.GetBonusValue(isPlayer, true, 1),
				this.GetBonusValue(isPlayer, true, 2),
				this.GetBonusValue(isPlayer, true, 3)
			}, 0f);
		}
	}

	/// <summary>
	/// Clears every pick on both hands but resets bonus data for the given side only. CardInBonus
	/// is left as it was.
	/// </summary>
	private void UnpickCards(bool isPlayer)
	{
		for (int i = 0; i < this.CardPickState.Length; i++)
		{
			this.CardPickState[i] = false;
		}
		HandCardController.HandCardData handCardData = (!isPlayer) ? this.mEnemyData : this.mPlayerData;
		handCardData.BonusType = HandCardController.BonusType.None;
		Array.Clear(handCardData.CardTypeInHandout, 0, handCardData.CardTypeInHandout.Length);
		BattleController.Instance.UpdateHandcardBonus(isPlayer, false);
	}

	/// <summary>
	/// Makes the pick state match the given slot indices, which must be 0–9 or the array index
	/// throws. Differences are applied slot by slot in index order through PickCard, so its
	/// five-pick limit is checked against the state left by earlier slots.
	/// </summary>
	public void PickCards(bool isPlayer, int[] cardsIdx)
	{
		bool[] wantPicked = new bool[10];
		foreach (int idx in cardsIdx)
		{
			wantPicked[idx] = true;
		}
		HandCardController.HandCardData handCardData = (!isPlayer) ? this.mEnemyData : this.mPlayerData;
		for (int j = 0; j < wantPicked.Length; j++)
		{
			if (wantPicked[j] != this.CardPickState[j])
			{
				this.PickCard(isPlayer, j, !this.CardPickState[j]);
			}
		}
	}

	/// <summary>
	/// Toggles one of the ten slots for the acting side and returns the new BonusType as an int. It
	/// returns 0 (Invalid) when the change is refused: picking needs fewer than five picks, and
	/// unpicking needs at least one. Both hands must be full, because the hint loops read every
	/// card.
	/// </summary>
	public int PickCard(bool isPlayer, int cardIdx, bool pick)
	{
		int pickedNum = 0;
		bool[] cardPickState = this.CardPickState;
		for (int i = 0; i < cardPickState.Length; i++)
		{
			if (cardPickState[i])
			{
				pickedNum++;
			}
		}
		if ((pick && pickedNum < HandCardController.CARD_NUM_TO_HANDOUT) || (!pick && pickedNum > 0))
		{
			this.CardPickState[cardIdx] = pick;
			HandCardController.HandCardData handCardData = (!isPlayer) ? this.mEnemyData : this.mPlayerData;
			// The bonus spans picked cards from both hands but is stored only for the acting side.
			handCardData.BonusType = this.ComputeBonus();
			Poker poker = (cardIdx < HandCardController.CARD_NUM_EACH_PLAYER) ? this.mPlayerData.HandCards[cardIdx] : this.mEnemyData.HandCards[cardIdx - HandCardController.CARD_NUM_EACH_PLAYER];
			// Four hint cases, chosen by acting side and by which hand holds the toggled card. For
			// a card in the other side's hand, the hint reports whether that hand still has an
			// unpicked card of the same type. For a card in the acting side's own hand, each type
			// is marked 1 when present and 2 once any card of it is picked.
			if (!isPlayer)
			{
				if (cardIdx < HandCardController.CARD_NUM_EACH_PLAYER)
				{
					int[] typeState = new int[HandCardDef.MAX_CARD_TYPE];
					for (int j = 0; j < HandCardController.CARD_NUM_EACH_PLAYER; j++)
					{
						if (!this.CardPickState[j])
						{
							typeState[this.mPlayerData.HandCards[j].CardType] = 1;
						}
					}
					BattleController.Instance.SetCardBonusHintState(true, poker.CardType, typeState[poker.CardType] > 0, false);
				}
				else
				{
					int[] typeState2 = new int[HandCardDef.MAX_CARD_TYPE];
					for (int l = 0; l < HandCardController.CARD_NUM_EACH_PLAYER; l++)
					{
						int cardType = this.mEnemyData.HandCards[l].CardType;
						if (typeState2[cardType] == 0)
						{
							typeState2[cardType] = 1;
						}
						// A type that reaches 2 stays there, so 2 means at least one enemy card of
						// that type is picked.
						if (typeState2[cardType] > 0 && this.CardPickState[l + HandCardController.CARD_NUM_EACH_PLAYER])
						{
							typeState2[cardType] = 2;
						}
					}
					// Only the toggled card's type is updated. Flags for other types keep their
					// earlier values.
					handCardData.CardTypeInHandout[poker.CardType] = (typeState2[poker.CardType] > 1);
					BattleController.Instance.SetCardBonusHintState(false, poker.CardType, typeState2[poker.CardType] > 0, typeState2[poker.CardType] > 1);
				}
			}
			else if (cardIdx >= HandCardController.CARD_NUM_EACH_PLAYER)
			{
				int[] typeState3 = new int[HandCardDef.MAX_CARD_TYPE];
				for (int m = 0; m < HandCardController.CARD_NUM_EACH_PLAYER; m++)
				{
					if (!this.CardPickState[m + HandCardController.CARD_NUM_EACH_PLAYER])
					{
						typeState3[this.mEnemyData.HandCards[m].CardType] = 1;
					}
				}
				BattleController.Instance.SetCardBonusHintState(false, poker.CardType, typeState3[poker.CardType] > 0, false);
			}
			else
			{
				int[] typeState4 = new int[HandCardDef.MAX_CARD_TYPE];
				for (int n = 0; n < HandCardController.CARD_NUM_EACH_PLAYER; n++)
				{
					int cardType2 = this.mPlayerData.HandCards[n].CardType;
					if (typeState4[cardType2] == 0)
					{
						typeState4[cardType2] = 1;
					}
					if (typeState4[cardType2] > 0 && this.CardPickState[n])
					{
						typeState4[cardType2] = 2;
					}
				}
				handCardData.CardTypeInHandout[poker.CardType] = (typeState4[poker.CardType] > 1);
				BattleController.Instance.SetCardBonusHintState(true, poker.CardType, typeState4[poker.CardType] > 0, typeState4[poker.CardType] > 1);
			}
			BattleController.Instance.UpdateHandcardBonus(isPlayer, true);
			return (int)handCardData.BonusType;
		}
		return 0;
	}

	/// <summary>
	/// Picks cards for one side. Without enhanceAI it tries the side's own five slots in order, and
	/// PickCard refuses picks once five are held. With enhanceAI, HandOutPokeAI chooses five cards
	/// from a list holding the acting side's cards at 0–4 and the other side's at 5–9.
	/// </summary>
	public void PickCardsByAI(bool isPlayer, bool enhanceAI)
	{
		Poker[] selfCards = isPlayer ? this.mPlayerData.HandCards : this.mEnemyData.HandCards;
		Poker[] otherCards = (!isPlayer) ? this.mPlayerData.HandCards : this.mEnemyData.HandCards;
		if (!enhanceAI)
		{
			for (int i = 0; i < HandCardController.CARD_NUM_EACH_PLAYER; i++)
			{
				this.PickCard(isPlayer, isPlayer ? i : i + HandCardController.CARD_NUM_EACH_PLAYER, true);
			}
		}
		else
		{
			List<Poker> allCards = new List<Poker>();
			foreach (Poker poker in selfCards)
			{
				allCards.Add(poker);
			}
			foreach (Poker otherPoker in otherCards)
			{
				allCards.Add(otherPoker);
			}
			// Per card type, sums Power over each side's live units. The AI uses these totals to
			// weigh each combination.
			UnitModel[,] selfUnits = isPlayer ? BattleController.Instance.PlayerUnits : BattleController.Instance.EnemyUnits;
			UnitModel[,] enyUnits = (!isPlayer) ? BattleController.Instance.PlayerUnits : BattleController.Instance.EnemyUnits;
			int[] selfPower = new int[HandCardDef.MAX_CARD_TYPE];
			int[] enyPower = new int[HandCardDef.MAX_CARD_TYPE];
			for (int k = 0; k < selfUnits.GetLength(0); k++)
			{
				for (int l = 0; l < selfUnits.GetLength(1); l++)
				{
					UnitModel unitModel = selfUnits[k, l];
					if (unitModel != null && !unitModel.Dead)
					{
						selfPower[unitModel.CardType] += unitModel.Power;
					}
				}
			}
			for (int m = 0; m < enyUnits.GetLength(0); m++)
			{
				for (int n = 0; n < enyUnits.GetLength(1); n++)
				{
					UnitModel unitModel2 = enyUnits[m, n];
					if (unitModel2 != null && !unitModel2.Dead)
					{
						enyPower[unitModel2.CardType] += unitModel2.Power;
					}
				}
			}
			HandCardController.HandOutPokeAI handOutPokeAI = new HandCardController.HandOutPokeAI(allCards, selfPower, enyPower);
			int[] pickedIdx = handOutPokeAI.HandOut();
			for (int j = 0; j < pickedIdx.Length; j++)
			{
				// AI indices are in self-first order, so for the enemy they are mapped back by
				// swapping halves: AI index 2 becomes slot 7, and 6 becomes slot 1. New picks are
				// added without clearing earlier ones.
				int idx = pickedIdx[j];
				int cardIdx = idx;
				if (!isPlayer)
				{
					if (idx >= HandCardController.CARD_NUM_EACH_PLAYER)
					{
						cardIdx = idx - HandCardController.CARD_NUM_EACH_PLAYER;
					}
					else
					{
						cardIdx = idx + HandCardController.CARD_NUM_EACH_PLAYER;
					}
				}
				this.PickCard(isPlayer, cardIdx, true);
			}
		}
	}

	/// <summary>
	/// After this, GetBonusValue with considerHandoutType returns 0 for every type of that side
	/// until picking flags types again.
	/// </summary>
	public void ClearHandoutCardType(bool isPlayer)
	{
		HandCardController.HandCardData handCardData = (!isPlayer) ? this.mEnemyData : this.mPlayerData;
		Array.Clear(handCardData.CardTypeInHandout, 0, handCardData.CardTypeInHandout.Length);
	}

	/// <summary>
	/// Refills the empty slots of both hands and dispatches the replenish event with isPlayer as
	/// the fifth datum. It then clears the given side's HasHandout.
	/// </summary>
	public void ReplishCards(bool isPlayer)
	{
		CSEvent cardEvent = this.Replish();
		cardEvent.PushUserData<bool>(isPlayer);
		base.DispatchEvent(cardEvent);
		if (isPlayer)
		{
			this.mPlayerData.HasHandout = false;
		}
		else
		{
			this.mEnemyData.HasHandout = false;
		}
	}

	/// <summary>
	/// Deals into every null hand slot of both sides, logs the new cards per side, sorts both hands
	/// and builds a ReplenishCard event without dispatching it. Sorting reorders hand slots, so
	/// slot indices taken before the refill no longer point at the same cards.
	/// </summary>
	private CSEvent Replish()
	{
		List<Poker> playerNew = new List<Poker>();
		List<Poker> enemyNew = new List<Poker>();
		// With fewer than five undealt cards, the whole list, played cards included, is reshuffled
		// and all of it counts as undealt again.
		if (this.CardNumRemainInLib < 5)
		{
			this.ShuffleCardLib();
			this.CardNumRemainInLib = this.mCardLib.Count;
		}
		Poker poker = null;
		int idx = 0;
		int typeIdx = 0;
		int batTurnNum = BattleController.Instance.BatTurnNum;
		while (idx < HandCardController.CARD_NUM_EACH_PLAYER)
		{
			if (this.mPlayerData.HandCards[idx] == null)
			{
				// In GUIDE combat the player's card is built rather than drawn. For turn 3 and
				// slot 0 the value is (3 + 0) % 13 + 2 = 5. On turn 0, slots 0–2 get 5 and slots 3
				// and 4 get their own index. The type cycles with the slot index modulo
				// MAX_CARD_TYPE.
				if (CombatState.CombatType == BatType.GUIDE)
				{
					if (batTurnNum > 0)
					{
						poker = new Poker(typeIdx % HandCardDef.MAX_CARD_TYPE, (batTurnNum + idx) % 13 + 2);
					}
					else
					{
						poker = new Poker(typeIdx % HandCardDef.MAX_CARD_TYPE, (idx >= 3) ? idx : 5);
					}
				}
				else
				{
					poker = this.mCardLib[this.CardNumRemainInLib - 1];
				}
				// The top undealt card is removed in both modes, so in GUIDE combat it leaves the
				// library while the built card is dealt instead.
				this.mCardLib.RemoveAt(this.CardNumRemainInLib - 1);
				this.CardNumRemainInLib--;
				this.mPlayerData.HandCards[idx] = poker;
				playerNew.Add(poker);
			}
			if (this.mEnemyData.HandCards[idx] == null)
			{
				if (CombatState.CombatType == BatType.GUIDE)
				{
					// Random.Range with int arguments excludes the upper bound, so these values
					// run from 2 to 13.
					poker = new Poker(typeIdx % HandCardDef.MAX_CARD_TYPE, UnityEngine.Random.Range(2, 14));
				}
				else
				{
					poker = this.mCardLib[this.CardNumRemainInLib - 1];
				}
				this.mCardLib.RemoveAt(this.CardNumRemainInLib - 1);
				this.CardNumRemainInLib--;
				this.mEnemyData.HandCards[idx] = poker;
				enemyNew.Add(poker);
			}
			idx++;
			typeIdx++;
		}
		// One HandAdd entry is written per side, even when that side received no new cards.
		CombatVerify.LogManager.Instance.CreateNewLog(CombatVerify.LogType.HandAdd);
		CombatVerify.LogManager.Instance.CurHCardAddLog.Init(CombatVerify.CAMP.USER);
		foreach (Poker playerCard in playerNew)
		{
			CombatVerify.LogManager.Instance.CurHCardAddLog.AddHandData(playerCard.CardType, playerCard.CardValue);
		}
		CombatVerify.LogManager.Instance.EndCurLog();
		CombatVerify.LogManager.Instance.CreateNewLog(CombatVerify.LogType.HandAdd);
		CombatVerify.LogManager.Instance.CurHCardAddLog.Init(CombatVerify.CAMP.MONSTER);
		foreach (Poker enemyCard in enemyNew)
		{
			CombatVerify.LogManager.Instance.CurHCardAddLog.AddHandData(enemyCard.CardType, enemyCard.CardValue);
		}
		CombatVerify.LogManager.Instance.EndCurLog();
		Array.Sort<Poker>(this.mPlayerData.HandCards, new CompareByValue());
		Array.Sort<Poker>(this.mEnemyData.HandCards, new CompareByValue());
		playerNew.Sort(new CompareByValue());
		enemyNew.Sort(new CompareByValue());
		// The order matches E_UserData_Replenish indices 0–3; the caller appends index 4.
		CSEvent cardEvent = new CSEvent(CSEventID.ReplenishCard);
		cardEvent.PushUserData<Poker[]>(this.mPlayerData.HandCards);
		cardEvent.PushUserData<Poker[]>(playerNew.ToArray());
		cardEvent.PushUserData<Poker[]>(this.mEnemyData.HandCards);
		cardEvent.PushUserData<Poker[]>(enemyNew.ToArray());
		return cardEvent;
	}

	/// <summary>
	/// Indexed by (int)BonusType, one entry per enum member in declaration order. Invalid and None
	/// give 0, OnePair gives 0.25, and StraightFlush gives 3.
	/// </summary>
	private static readonly float[] BonusValue = new float[]
	{
		0f,
		0f,
		0.25f,
		0.5f,
		0.5f,
		0.75f,
		1f,
		1f,
		2f,
		3f
	};
	public const int CARD_NUM_EACH_PLAYER = 5;
	public const int CARD_NUM_TO_HANDOUT = 5;
	/// <summary>
	/// Positions of the pushed user data in the HandoutCard and ReplenishCard events.
	/// </summary>
	public static class E_UserData_Handout { public const int IsPlayer = 0, Index = 1; }
	public static class E_UserData_Replenish { public const int LeftCards = 0, NewLeftCards = 1, RightCards = 2, NewRightCards = 3, IsLeftOverLimit = 4; }
	private static HandCardController sInstance;
	private HandCardController.HandCardData mPlayerData = new HandCardController.HandCardData();
	private HandCardController.HandCardData mEnemyData = new HandCardController.HandCardData();
	private List<Poker> mCardLib = new List<Poker>();
	/// <summary>
	/// Ten-slot layout shared with CardInBonus: index i below 5 is player hand slot i, and index 5
	/// + i is enemy hand slot i.
	/// </summary>
	public bool[] CardPickState = new bool[10];
	public bool[] CardInBonus = new bool[10];

	/// <summary>
	/// One side's hand and bonus state. Both sides are created with the controller and reset by
	/// Init.
	/// </summary>
	private class HandCardData
	{
		public HandCardData()
		{
		}

		public void Init()
		{
			for (int i = 0; i < this.HandCards.Length; i++)
			{
				this.HandCards[i] = null;
			}
			this.HasHandout = false;
			this.BonusType = HandCardController.BonusType.None;
			for (int j = 0; j < this.CardTypeInHandout.Length; j++)
			{
				this.CardTypeInHandout[j] = false;
			}
		}

		public float GetBonusValue(bool considerHandoutType, int cardType)
		{
			if (considerHandoutType)
			{
				// Example: with BonusType TwoPair, a flagged type returns 0.5 and an unflagged one
				// returns 0.
				return (!this.CardTypeInHandout[cardType]) ? 0f : HandCardController.BonusValue[(int)this.BonusType];
			}
			return HandCardController.BonusValue[(int)this.BonusType];
		}

		public Poker[] HandCards = new Poker[HandCardController.CARD_NUM_EACH_PLAYER];

		public bool HasHandout;

		public HandCardController.BonusType BonusType = HandCardController.BonusType.None;

		/// <summary>
		/// One flag per card type, set by PickCard only for the toggled card's type when that card
		/// lies in this side's own hand.
		/// </summary>
		public bool[] CardTypeInHandout = new bool[HandCardDef.MAX_CARD_TYPE];
	}

	/// <summary>
	/// Declaration order matters: members index BonusValue, and PickCard returns them as ints, with
	/// Invalid as 0.
	/// </summary>
	public enum BonusType
	{
		Invalid,
		None,
		OnePair,
		TwoPair,
		ThreeOfaKind,
		Straight,
		Flush,
		FullHouse,
		FourOfaKind,
		StraightFlush
	}

	/// <summary>
	/// Scores candidate five-card sets drawn from ten cards and returns the best set's indices; the
	/// acting side's cards are at 0–4 and the other side's at 5–9. A score is the BonusValue of the
	/// poker rank plus two small additions, scaled by the acting side's power over its card types.
	/// </summary>
	private class HandOutPokeAI
	{
		public HandOutPokeAI(List<Poker> handPoker, int[] selfPowerEachType, int[] enyPowerEachType)
		{
			this.mHandPoker = handPoker;
			this.mSelfPowerEachType = selfPowerEachType;
			this.mEnyPowerEachType = enyPowerEachType;
			this.mCombins = new List<int[]>();
			this.mSelfCanAttTypeNum = 0;
			foreach (int selfPower in selfPowerEachType)
			{
				if (selfPower > 0)
				{
					this.mSelfCanAttTypeNum++;
				}
			}
			this.mEnyCanAttTypeNum = 0;
			foreach (int enyPower in enyPowerEachType)
			{
				if (enyPower > 0)
				{
					this.mEnyCanAttTypeNum++;
				}
			}
		}

		public int[] HandOut()
		{
			return this.GetMaxComb();
		}

		/// <summary>
		/// Unless the acting side has power in every card type, each candidate starts with one of
		/// its own cards whose type has power and adds every 4-card set from the other nine: C(9,4)
		/// = 126 per such card, so a set holding two such cards is listed more than once. Otherwise
		/// all C(10,5) = 252 sets are listed. With no candidates, the acting side's own cards 0–4
		/// are returned.
		/// </summary>
		private int[] GetMaxComb()
		{
			int[] allIdx = new int[10];
			for (int i = 0; i < 10; i++)
			{
				allIdx[i] = i;
			}
			if (this.mSelfCanAttTypeNum < HandCardDef.MAX_CARD_TYPE)
			{
				for (int j = 0; j < HandCardController.CARD_NUM_EACH_PLAYER; j++)
				{
					if (this.mSelfPowerEachType[this.mHandPoker[j].CardType] > 0)
					{
						int[] remainIdx = new int[10];
						Array.Copy(allIdx, remainIdx, 10);
						remainIdx[j] = -1;
						int[] comb = new int[HandCardController.CARD_NUM_TO_HANDOUT];
						for (int k = 0; k < HandCardController.CARD_NUM_TO_HANDOUT; k++)
						{
							comb[k] = -1;
						}
						comb[0] = j;
						this.CreateComb(remainIdx, 4, comb);
					}
				}
			}
			else
			{
				int[] emptyComb = new int[HandCardController.CARD_NUM_TO_HANDOUT];
				for (int l = 0; l < HandCardController.CARD_NUM_TO_HANDOUT; l++)
				{
					emptyComb[l] = -1;
				}
				this.CreateComb(allIdx, HandCardController.CARD_NUM_TO_HANDOUT, emptyComb);
			}
			if (this.mCombins.Count == 0)
			{
				int[] defaultComb = new int[HandCardController.CARD_NUM_TO_HANDOUT];
				for (int m = 0; m < HandCardController.CARD_NUM_TO_HANDOUT; m++)
				{
					defaultComb[m] = m;
				}
				return defaultComb;
			}
			// Only a strictly higher score replaces the best, so ties and all-zero scores keep the
			// earliest candidate.
			float maxVal = 0f;
			int maxIdx = 0;
			for (int n = 0; n < this.mCombins.Count; n++)
			{
				float combVal = this.CalCombVal(this.mCombins[n]);
				if (combVal > maxVal)
				{
					maxVal = combVal;
					maxIdx = n;
				}
			}
			return this.mCombins[maxIdx];
		}

		/// <summary>
		/// Appends to mCombins every way of filling combLen more -1 slots of comb with non -1
		/// indices from set, in increasing order. Each call copies set first, so recursion leaves
		/// the caller's remain untouched. For example, set {0..4} with combLen 2 yields {0,1},
		/// {0,2} through {3,4}, ten sets. set must hold ten entries.
		/// </summary>
		private void CreateComb(int[] set, int combLen, int[] comb)
		{
			int[] remain = new int[10];
			Array.Copy(set, remain, 10);
			if (combLen <= 0)
			{
				this.mCombins.Add(comb);
			}
			else
			{
				int availNum = 0;
				foreach (int idx in set)
				{
					if (idx != -1)
					{
						availNum++;
					}
				}
				// Each pass takes the lowest remaining index and marks it used in remain, so later
				// branches only use higher ones. The bound stops while combLen indices can still
				// follow; with 5 available and combLen 2, the first pick ranges over the four
				// lowest.
				for (int j = 0; j < availNum - combLen + 1; j++)
				{
					int picked = -1;
					for (int k = 0; k < 10; k++)
					{
						if (remain[k] != -1)
						{
							picked = k;
							remain[k] = -1;
							break;
						}
					}
					int[] newComb = new int[HandCardController.CARD_NUM_TO_HANDOUT];
					Array.Copy(comb, newComb, HandCardController.CARD_NUM_TO_HANDOUT);
					for (int l = 0; l < HandCardController.CARD_NUM_TO_HANDOUT; l++)
					{
						if (newComb[l] == -1)
						{
							newComb[l] = picked;
							break;
						}
					}
					this.CreateComb(remain, combLen - 1, newComb);
				}
			}
		}

		/// <summary>
		/// Power is the acting side's total over distinct types among its own cards in the set, and
		/// with none the score is 0. Example: own cards of types 0, 0, 1 with powers 10 and 6 give
		/// 16, and a pair with additions 0 and 0.2 scores (0.25 + 0 + 0.2) × 16 = 7.2.
		/// </summary>
		private float CalCombVal(int[] comb)
		{
			int[] types = new int[HandCardController.CARD_NUM_TO_HANDOUT];
			int[] values = new int[HandCardController.CARD_NUM_TO_HANDOUT];
			int[] counted = new int[HandCardDef.MAX_CARD_TYPE];
			int power = 0;
			for (int i = 0; i < HandCardController.CARD_NUM_TO_HANDOUT; i++)
			{
				types[i] = this.mHandPoker[comb[i]].CardType;
				values[i] = this.mHandPoker[comb[i]].CardValue;
				if (comb[i] < HandCardController.CARD_NUM_EACH_PLAYER && counted[types[i]] == 0 && this.mSelfPowerEachType[types[i]] > 0)
				{
					counted[types[i]] = 1;
					power += this.mSelfPowerEachType[types[i]];
				}
			}
			if (power == 0)
			{
				return 0f;
			}
			float combVal = (HandCardController.BonusValue[(int)this.CalPokerBonus(values, types)] + this.CalSelfAdd(comb) + this.CalEnyAdd(comb)) * (float)power;
			return combVal;
		}

		/// <summary>
		/// Checks ranks in this order: straight flush, four of a kind, full house, flush, straight,
		/// three of a kind, two pair, one pair. Example: 7, 7, 7, 9, 9 has one value seen three
		/// times and one seen twice, so it is a full house.
		/// </summary>
		private HandCardController.BonusType CalPokerBonus(int[] pokerVal, int[] pokerType)
		{
			int[] sameValCount = this.StatNumOfSameVal(pokerVal);
			int straightNum = this.StatMaxStraightNum(pokerVal);
			bool isFlush = this.IsFlush(pokerType);
			HandCardController.BonusType result;
			if (straightNum == 5 && isFlush)
			{
				result = HandCardController.BonusType.StraightFlush;
			}
			else if (sameValCount[4] > 0)
			{
				result = HandCardController.BonusType.FourOfaKind;
			}
			else if (sameValCount[3] > 0 && sameValCount[2] > 0)
			{
				result = HandCardController.BonusType.FullHouse;
			}
			else if (isFlush)
			{
				result = HandCardController.BonusType.Flush;
			}
			else if (straightNum == 5)
			{
				result = HandCardController.BonusType.Straight;
			}
			else if (sameValCount[3] > 0)
			{
				result = HandCardController.BonusType.ThreeOfaKind;
			}
			else if (sameValCount[2] > 1)
			{
				result = HandCardController.BonusType.TwoPair;
			}
			else if (sameValCount[2] > 0)
			{
				result = HandCardController.BonusType.OnePair;
			}
			else
			{
				result = HandCardController.BonusType.None;
			}
			return result;
		}

		private bool IsFlush(int[] pokerType)
		{
			int firstType = -1;
			bool result = true;
			foreach (int type in pokerType)
			{
				if (firstType == -1)
				{
					firstType = type;
				}
				else if (type != firstType)
				{
					result = false;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Sorts the caller's array in place, so values no longer line up with types afterwards;
		/// IsFlush does not depend on order. Repeated values neither extend nor end a run. 5 comes
		/// back only when all five values chain with no gap, as in 5, 6, 7, 8, 9.
		/// </summary>
		private int StatMaxStraightNum(int[] pokerVal)
		{
			int maxNum = -1;
			int curNum = 1;
			int lastVal = -1;
			Array.Sort<int>(pokerVal);
			foreach (int val in pokerVal)
			{
				if (lastVal == -1)
				{
					lastVal = val;
				}
				else if (val == lastVal + 1)
				{
					curNum++;
					lastVal++;
				}
				else if (val != lastVal)
				{
					if (curNum > maxNum)
					{
						maxNum = curNum;
					}
					curNum = 1;
					lastVal = -1;
				}
			}
			if (curNum > maxNum)
			{
				maxNum = curNum;
			}
			return maxNum;
		}

		/// <summary>
		/// valCount is indexed by card value, so values must be below 20. result[c] counts how many
		/// distinct values occur exactly c times, for c from 0 to 4; the caller reads only indices
		/// 2–4.
		/// </summary>
		private int[] StatNumOfSameVal(int[] pokerVal)
		{
			int[] valCount = new int[20];
			int[] result = new int[5];
			foreach (int val in pokerVal)
			{
				valCount[val]++;
			}
			foreach (int count in valCount)
			{
				if (count < result.Length)
				{
					result[count]++;
				}
			}
			return result;
		}

		/// <summary>
		/// stat[0] counts distinct types, among the other side's cards in the set, in which the
		/// acting side has power; stat[1] counts the acting side's own cards. Integer division
		/// makes this zero below four such types. Four types with one own card give 4 / 4 × 1 × 0.2
		/// = 0.2.
		/// </summary>
		private float CalSelfAdd(int[] comb)
		{
			int[] stat = this.CalLakeTypeAndEmptyPos(comb, true);
			return (float)(stat[0] / 4 * stat[1]) * this.mSelfAddRatio;
		}

		/// <summary>
		/// Mirror case: types among the acting side's cards in which the other side has power,
		/// divided in integers by the other side's card count, or by 1 when it has none. Three
		/// types over 2 cards give 1 × 0.2; three types with no other-side cards give 0.6.
		/// </summary>
		private float CalEnyAdd(int[] comb)
		{
			int[] stat = this.CalLakeTypeAndEmptyPos(comb, false);
			return (float)(stat[0] / ((stat[1] <= 0) ? 1 : stat[1])) * this.mEnyAddRatio;
		}

		/// <summary>
		/// Returns [typeNum, ownNum]. With isSelf, "own" means indices below 5; otherwise it means
		/// indices 5 and up, and power is read from the matching side.
		/// </summary>
		private int[] CalLakeTypeAndEmptyPos(int[] comb, bool isSelf)
		{
			int[] powerEachType = (!isSelf) ? this.mEnyPowerEachType : this.mSelfPowerEachType;
			int ownNum = 0;
			bool[] isOwn = new bool[HandCardController.CARD_NUM_TO_HANDOUT];
			for (int i = 0; i < HandCardController.CARD_NUM_TO_HANDOUT; i++)
			{
				isOwn[i] = false;
				if ((isSelf && comb[i] < HandCardController.CARD_NUM_EACH_PLAYER) || (!isSelf && comb[i] >= HandCardController.CARD_NUM_EACH_PLAYER))
				{
					isOwn[i] = true;
					ownNum++;
				}
			}
			int[] otherTypes = new int[HandCardDef.MAX_CARD_TYPE];
			for (int j = 0; j < HandCardController.CARD_NUM_TO_HANDOUT; j++)
			{
				if (!isOwn[j])
				{
					otherTypes[this.mHandPoker[comb[j]].CardType] = 1;
				}
			}
			int typeNum = 0;
			for (int k = 0; k < HandCardDef.MAX_CARD_TYPE; k++)
			{
				if (otherTypes[k] == 1 && powerEachType[k] > 0)
				{
					typeNum++;
				}
			}
			return new int[]
			{
				typeNum,
				ownNum
			};
		}

		private List<Poker> mHandPoker;

		private int[] mSelfPowerEachType;

		private int[] mEnyPowerEachType;

		private List<int[]> mCombins;

		private int mIdxAdd;

		private int mSelfCanAttTypeNum;

		private int mEnyCanAttTypeNum;

		/// <summary>
		/// Weights applied to the integer results of CalSelfAdd and CalEnyAdd.
		/// </summary>
		private float mSelfAddRatio = 0.2f;

		private float mEnyAddRatio = 0.2f;
	}
}
