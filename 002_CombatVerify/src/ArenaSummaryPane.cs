/*
 * Shows the arena summary pane after a fight. The constructor binds the localized number labels
 * and stores the gold, prestige, previous level-match type and previous win rate it is given. Show
 * runs CoShow on the shared coroutine manager. CoShow reveals the pane, animates the counters up
 * from CombatStatistics and the player's current win rate, and announces keep or promotion results
 * for PVP_LEVEL combats. Only after that does it arm the screen click. That click runs the
 * caller's function and then HideAndClean, and PostHide destroys the pane object once the hide
 * animation time has passed.
 */
using UnityEngine;
using System.Collections;

class ArenaSummaryPane : UIPane {
	
	const string path = "GUI2.0/Prefabs/CombatUI/ArenaSummaryPane";
	NumberControl roundNumCom;
	NumberControl avgDamageCom;
	NumberControl avgBonusCom;
	NumberControl getPrestigeCom;
	NumberControl getGoldCom;
	NumberControl winRateCom;
	
	int mPrestigue;
	int mGoldGain;
	int mLvMatchType;
	
	UIEventListener.VoidDelegate screenClickCallback;

	/// <summary>
	/// oldLvMatchType is kept as an int and cast to ArenaLvMatchType in CoShow. oldWinRate is a
	/// fraction that is turned into a whole percentage below.
	/// </summary>
	public ArenaSummaryPane(int gold,int reputation,int oldLvMatchType,float oldWinRate) : base(path) {
		mGoldGain = gold;
		mPrestigue = reputation;

		mLvMatchType = oldLvMatchType;

		roundNumCom = leftTweenTf.FindChild("Label1").GetComponent<NumberControl>();
		roundNumCom.format = Localization.instance.Get("_RoundNum");
		roundNumCom.Value = 0;

		avgDamageCom = leftTweenTf.FindChild("Label3").GetComponent<NumberControl>();
		avgDamageCom.format = Localization.instance.Get("_AvgDamage");
		avgDamageCom.Value = 0;

		avgBonusCom = leftTweenTf.FindChild("Label4").GetComponent<NumberControl>();
		avgBonusCom.format = Localization.instance.Get("_AvgBonus");
		avgBonusCom.Value = 0;

		getPrestigeCom = leftTweenTf.FindChild("Label5").GetComponent<NumberControl>();
		getPrestigeCom.format = Localization.instance.Get("_GetPrestige");
		getPrestigeCom.Value = 0;

		getGoldCom = leftTweenTf.FindChild("Label6").GetComponent<NumberControl>();
		getGoldCom.format = Localization.instance.Get("_GetGold");
		getGoldCom.Value = 0;

		Transform centerTf = go_pane.transform.FindChild("Right").GetChild(0);

		winRateCom = centerTf.FindChild("Label1").GetComponent<NumberControl>();
		winRateCom.format = Localization.instance.Get("_WinRateChange");
		// The old rate is truncated to a whole percent, so 0.456 becomes 45. Setting from to the
		// same value makes the later Begin animate from the old rate to the new one.
		winRateCom.Value = (int)(oldWinRate *100);
		winRateCom.from = winRateCom.Value;
	}

	public override void Show ()
	{
		UICoroutineManager.Instance().StartCoroutine(CoShow());
		visual = true;
	}
	
	IEnumerator CoShow() {
		// The timings add up: the pane appears at 0.2 s, the counters start at 0.9 s, the win rate
		// at 1.2 s, and the click is armed about 0.5 s later, or 0.8 s later for PVP_LEVEL.
		yield return new WaitForSeconds(0.2f);
		NGUITools.SetActive (go_pane, true); 
		yield return new WaitForSeconds(0.7f);
		// 数值动画
		roundNumCom.Begin(0.3f, CombatStatistics.TotalTurn);
		avgDamageCom.Begin(0.3f, CombatStatistics.AvgDamage);
		avgBonusCom.Begin(0.3f, CombatStatistics.AvgCardBonus);
		getGoldCom.Begin(0.3f, mGoldGain);
		getPrestigeCom.Begin(0.3f, mPrestigue);
		yield return new WaitForSeconds(0.3f);
		winRateCom.Begin(0.3f,(int)( PlayerController.Instance.PvpWinRate *100));

		if((CombatState.CombatType == BatType.PVP_LEVEL))
		{
			yield return new WaitForSeconds(0.3f);
			switch((ArenaLvMatchType)mLvMatchType)
			{
			case ArenaLvMatchType.LEVEL_MATCH_KEEP:
			{
				// Any lost battle, meaning total battles above wins, counts as a failure. The rank
				// string is indexed by the player's PvpLevel as it is now.
				if(CombatStatistics.TotalBatNum>CombatStatistics.WinBatNum)
				{
					BubbleTextManager.Instance().Show(string.Format(Localization.instance.Get("_LevelKeepFail"),UIInfo.Instance().rankStrings[PlayerController.Instance.PvpLevel]));
				}
				else
				{
					BubbleTextManager.Instance().Show(Localization.instance.Get("m_LevelKeepSuccess"));
				}
			}
				break;
			case ArenaLvMatchType.LEVEL_MATCH_PROM:
			{
				if(CombatStatistics.TotalBatNum>CombatStatistics.WinBatNum)
				{
					BubbleTextManager.Instance().Show(Localization.instance.Get("m_LevelPromFail"));
				}
				else
				{
					BubbleTextManager.Instance().Show(string.Format(Localization.instance.Get("_LevelPromSuccess"),UIInfo.Instance().rankStrings[PlayerController.Instance.PvpLevel]));
				}
			}
				break;
			}
		}
		// button
		yield return new WaitForSeconds(0.5f); 
		// The delegate held in screenClickCallback at this moment is the one installed.
		// SetCallback must therefore run before this point, because a later call changes the field
		// but not this handler.
		UIEventListener.Get(centerTweenTf.gameObject).onClick = screenClickCallback;

	}
	
	public void SetCallback(UIEventListener.VoidDelegate func) {
		screenClickCallback = delegate(GameObject go) {
			func(go);
			HideAndClean();
		};
	}
	
	protected override IEnumerator PostHide ()
	{
		yield return new WaitForSeconds(AnimationTime);
		GameObject.Destroy(go_pane);
	}
}
