/*
 * Static counters gather combat results across battles: battles, wins, turns, deaths, damage,
 * healing, card bonus and gold. Read-only properties turn these totals into per-turn averages and
 * a star rating. GetData and SetData pass the fields through an ArrayList in one fixed order that
 * both must share, and Clear resets them.
 */
using UnityEngine;
using System.Collections;

public static class CombatStatistics
{
	public static ResultType BatResult;
	public static int TotalBatNum;
	public static int WinBatNum;
	
	public static int TotalTurn;
	public static int TotalDieNum;
	public static int TotalDamage; 
	public static int TotalHeal;
	public static float TotalCardBonus;
	
	public static int AdvGoldGain;
	
	public static int LastStarEstimate;
	
	public static int AvgDamage
	{
		get { return TotalTurn != 0 ? (int)(TotalDamage / (float)TotalTurn) : 0; }
	}
	
	public static int AvgHeal
	{
		get { return TotalTurn != 0 ? (int)(TotalHeal / (float)TotalTurn) : 0; }
	}

	public static int AvgCardBonus
	{
		// Per-turn bonus scaled by 100. For example, a total of 1.5 over 3 turns gives 50.
		get { return TotalTurn != 0 ? (int)(TotalCardBonus * 100 / TotalTurn) : 0; }
	}
	
	public static int StarEstimate // 难度评分
	{
		get
		{
			if (BatResult == ResultType.Win)
			{
				if (TotalDieNum == 0) 
					return 3; //胜利评3星
				// For example, a win with 3 deaths over 5 battles rates 2 stars, and a win with 5
				// deaths rates 1. Fail and Retreat both rate 0.
				if (TotalDieNum < TotalBatNum) 
					return 2; // 胜利，但有阵亡，评分为2星
				else 
					return 1;
			}
			else
				return 0;
		}
	}

	/// <summary>
	/// Each living player unit adds its card type's typeBonus entry to deckBonus, and the sum is
	/// split over those units. For example, deckBonus 0.2 with unit bonuses 0.4 and 0.6 adds 1.2 /
	/// 2 = 0.6. typeBonus must have an entry for every CardType in play.
	/// </summary>
	public static void AddCardBonus(float[] typeBonus, float deckBonus)
	{
		int charCnt = 0;
		UnitModel um;
		UnitModel[,] units = BattleController.Instance.PlayerUnits;
		for(int i = 0, count1 = units.GetLength(0); i < count1; ++i)
		{
			for (int j = 0, count2 = units.GetLength(1); j < count2; ++j)
			{
				um = units[i, j];
				if (um != null && !um.Dead)
				{
					++charCnt;
					deckBonus += typeBonus[um.CardType];
				}
			}
		}
		
		// Averages the bonus over living player units; with none alive nothing is added.
		if (charCnt > 0)
			TotalCardBonus += deckBonus / charCnt;
	}
	
	public static string GetDesc()
	{
		return string.Format("{0}  Battle, TotalBat {1}/WinBat {2}, TotalTurn {3}/AvgDam {4}-AvgHeal {5}, Gold {6}",
			BatResult == ResultType.Win ? "Win" : "Lose", TotalBatNum, WinBatNum, TotalTurn, AvgDamage, AvgHeal, AdvGoldGain);		
	}
	
	public static ArrayList GetData()
	{
		ArrayList arg = new ArrayList();
		arg.Add(BatResult);
		arg.Add(TotalBatNum);
		arg.Add(WinBatNum);
		arg.Add(TotalTurn);
		arg.Add(TotalDieNum);
		arg.Add(TotalDamage);
		arg.Add(TotalHeal);
		// The bonus is stored as whole hundredths, so a total of 1.237 is saved as 123 and SetData
		// restores it as 1.23.
		arg.Add((int)(TotalCardBonus * 100));
		arg.Add(AdvGoldGain);
		
		return arg;
	}
	
	/// <summary>
	/// Reads in exactly the order GetData writes. arg needs at least nine items of the matching
	/// boxed types, or a cast throws.
	/// </summary>
	public static void SetData(ArrayList arg)
	{
		int idx = 0;
		
		BatResult = (ResultType)arg[idx++];
		TotalBatNum = (int)arg[idx++];
		WinBatNum = (int)arg[idx++];
		TotalTurn = (int)arg[idx++];
		TotalDieNum = (int)arg[idx++];
		TotalDamage = (int)arg[idx++];
		TotalHeal = (int)arg[idx++];
		TotalCardBonus = (int)arg[idx++] / 100f;
		AdvGoldGain = (int)arg[idx++];
	}
	
	public static void Clear()
	{
		BatResult = ResultType.Fail;
		AdvGoldGain = TotalTurn = WinBatNum = TotalBatNum = 0;
		TotalHeal = TotalDamage = TotalDieNum = 0;
		TotalCardBonus = 0f;
		// -1 lies outside StarEstimate's 0 to 3 range.
		LastStarEstimate = -1;
	}
    public enum ResultType
    {
        Fail = 0,
        Win = 1,
        Retreat = 2,
    }
}
