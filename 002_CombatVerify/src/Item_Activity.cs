/*
 * Shows one activity section in a book slot: stars, entry-count label, reward, action-point cost
 * and name. It keeps the section id and cost for the tap checks in ActivityPane.
 */
using UnityEngine;

class Item_Activity : MonoBehaviour {
	
	public PageCurlContents pageCurlContents;
	public UILabel consumeMoblityLabel;
	public UILabel nameLabel;
	public UILabel timeLabel;
	public RewardControl rewardCom;

	public Transform starsTf;
	private int mStarLevel;
	
	/// <summary>
	/// Write-only property that forwards the tap handler to the attached PageCurlContents.
	/// </summary>
	public UIEventListener.VoidDelegate callback
	{
		set {
			pageCurlContents.callback = value;
		}
	}
	
	public int SectionId
	{
		get;
		set;
	}
	
	public int ActionPointCost
	{
		get;
		set;
	}

	void InitReward(string coreAward)
	{
		DropItem dropItem = null;
		DBManager.Instance().ParseCoreRewardStr(coreAward, out dropItem);
		
		if (dropItem != null)
		{
			rewardCom.Init(dropItem);
		}
		else
		{
			// If the reward string yields no drop item, the slot shows a gold reward of 0.
			rewardCom.InitAsGold(0);
		}
	}

	public void Init(DBManager.ActivitySectionData data)
	{
		SectionLimitInfo limitInfo = DBManager.Instance().GetSectionLimitInfo(data.sectionId);
		if (limitInfo != null) {
			starLevel = limitInfo.StarLv;
		} else {
			starLevel = 0;
		}
		
		// The counter "entered / max" appears only when there is a nonzero MaxEnterCnt; otherwise
		// the label is shrunk away.
		if (limitInfo != null && limitInfo.MaxEnterCnt != 0) {
			timeLabel.transform.localScale = new Vector3(30,30,1);
			timeLabel.text = string.Format(Localization.instance.Get("_TimeLimit"), limitInfo.HasEnterCnt, limitInfo.MaxEnterCnt);
		} else {
			timeLabel.transform.localScale = UIInfo.closeToZero;
		}
		SectionId = data.sectionId;
		InitReward(data.coreAward);

		ActionPointCost = data.exePowerNeeded;
		consumeMoblityLabel.text = string.Format("-{0}", ActionPointCost);
		
		nameLabel.text = data.name;
	}

	public int starLevel{
		set{
			mStarLevel = value;
			// Values above 3 are clamped to 3. The first mStarLevel stars show at 20x20 and the
			// rest are shrunk, so starsTf needs at least three children, each with a "Star" child.
			if (mStarLevel > 3) {
				mStarLevel = 3;
			}
			for (int i = 0; i < mStarLevel; i++) {
				starsTf.GetChild (i).FindChild ("Star").transform.localScale = new Vector3 (20, 20, 1);
			}
			for (int i = mStarLevel; i < 3; i++) {
				starsTf.GetChild (i).FindChild ("Star").transform.localScale = UIInfo.closeToZero;
			}
		} 
	}
}
