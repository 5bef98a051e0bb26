/*
 * Draws one entry of the section list: a playable section, a locked section, or the chapter's
 * three-star reward entry. Init(lastSectionId, data) fills in stars, the entry limit, energy cost,
 * name and reward, then picks a Style by comparing the section with the last unlocked one;
 * Init(chapterId) builds the reward entry. The style setter chooses which of the two child
 * transforms is visible, and sets the collider, the target alpha and the colours.
 */
using UnityEngine;

public class Item_Section : MonoBehaviour
{
	/// <summary>
	/// Target alpha for entries that cannot be tapped.
	/// </summary>
	public const float DeactiveAlpha = 0.8f;
	
	public Transform controledTf;
	public Transform controledTf2;
	public UILabel starNumLabel;
	
	public enum Style
	{
		Normal,
		ThreeStarReward,
		Lock
	}
	
	Style mStyle;
	public PageCurlContents pageCurlContents;
	public UILabel consumeEnergyLabel;
	public UILabel nameLabel;
	public UISprite stateSprite;
	public UISprite bgSprite;
	public RewardControl rewardCom;
	public UISprite stampSprite;
	public Transform starsTf;
	public UILabel timeLabel;
	
	public Item_Section.Style style
	{
		get
		{
			return mStyle;
		}
		set
		{
			mStyle = value;
			MultiAlphaControl mac = gameObject.GetComponent<MultiAlphaControl>();
			// Alpha is reset to 0 before a new target is set in mac.to.
			mac.alpha = 0;
			
			switch (value)
			{
			case Style.Normal:
				collider.enabled = true;
				mac.to = 1;
				controledTf.localScale = Vector3.one;
				controledTf2.localScale = UIInfo.closeToZero;
				nameLabel.color = new Color32(51, 0, 0, 0);
				bgSprite.color = new Color32(255, 255, 255, 0);
				break;
			case Style.ThreeStarReward:
				// Reads chapterId, so chapterId must be set before this style is chosen; the entry
				// is tappable only at three stars.
				int starNum = DBManager.Instance().GetChapterStarLevel(chapterId);
				if (starNum == 3)
				{
					mac.to = 1;
					collider.enabled = true;
					nameLabel.color = new Color32(37, 72, 124, 0);
					bgSprite.color = new Color32(255, 255, 255, 0);
				}
				else
				{
					mac.to = DeactiveAlpha;	
					collider.enabled = false;	
					nameLabel.color = new Color32(37, 72, 124, 0);
					bgSprite.color = new Color32(160, 160, 160, 0);
				}
				
				controledTf.localScale = UIInfo.closeToZero;
				controledTf2.localScale = Vector3.one;
				nameLabel.text = "全关卡三星奖励";
				break;
				
			case Style.Lock:
				collider.enabled = false;
				mac.to = DeactiveAlpha;
				controledTf.localScale = Vector3.one;
				controledTf2.localScale = UIInfo.closeToZero;
				nameLabel.color = new Color32(51, 0, 0, 0);
				bgSprite.color = new Color32(160, 160, 160, 0);
				break;
			}
			
		}
	}
	
	public UIEventListener.VoidDelegate callback
	{
		set
		{
			pageCurlContents.callback = value;
		}
	}
	
	int mStarLevel;
	public int starLevel
	{
		get
		{
			return mStarLevel;
		}
		set
		{
			mStarLevel = value;
			
			// Same clamp as the catalogue slot: anything above 3 becomes 3, and the remaining
			// icons are shrunk.
			if (mStarLevel > 3)
			{
				mStarLevel = 3;
			}
			
			for (int i = 0; i < mStarLevel; i++)
			{
				starsTf.GetChild(i).FindChild("Star").transform.localScale = new Vector3(20f, 20f, 1f);
			}
			
			for (int i = mStarLevel; i < 3; i++)
			{
				starsTf.GetChild(i).FindChild("Star").transform.localScale = UIInfo.closeToZero;
			}
		}
	}
	
	int mNeedEnergy;
	public int energyNeeded
	{
		get
		{
			return mNeedEnergy;
		}
		private set
		{
			mNeedEnergy = value;
			// Shown with a minus sign, so 6 becomes -6.
			consumeEnergyLabel.text = "-" + value;
		}
	}
	
	public int chapterId
	{
		get;
		private set;
	}
	
	public int sectionId;
	
	public void Init(int chapterId)
	{
		this.chapterId = chapterId;
		
		style = Style.ThreeStarReward;
		bgSprite.spriteName = "bg_starReward";
		
		// The taken mark stays hidden until the reward is taken, then shows deco_got.
		if (! PlayerController.Instance.HasTakenChpReward(chapterId))
		{
			stateSprite.transform.localScale = UIInfo.closeToZero;
		}
		else
		{
			stateSprite.spriteName = "deco_got";
			stateSprite.MakePixelPerfect();
		}
		
		DropItem reward;
		if (DBManager.Instance().GetChapterReward(chapterId, out reward))
		{ 
			rewardCom.Init(reward);
		}
		else
		{
			Debug.LogError("error");
		}
		
		int starNum = 0;
		int totleNum = 0;
		DBManager.Instance().GetChapterStarNum(chapterId, out starNum, out totleNum);
		// Shown as earned over total stars, for example 7/9.
		starNumLabel.text = string.Format("{0}/{1}", starNum, totleNum);
	}
	
	public void Init(int lastSectionId, DB_SectionInfo data)
	{
		SectionLimitInfo info = DBManager.Instance().GetSectionLimitInfo(data.section_id);
		if (info != null)
		{
			starLevel = info.StarLv;
		}
		else
		{
			starLevel = 0;
		}
		
		// The entry counter appears only for limited sections, where MaxEnterCnt is not 0.
		if (info != null && info.MaxEnterCnt != 0)
		{
			timeLabel.transform.localScale = new Vector3(30f, 30f, 1f);
			timeLabel.text = string.Format(Localization.instance.Get("_TimeLimit"), info.HasEnterCnt, info.MaxEnterCnt);
		}
		else
		{
			timeLabel.transform.localScale = UIInfo.closeToZero;
		}
		
		energyNeeded = data.energy_needed;
		
		sectionId = data.section_id;
		
		// The chapter is the section id / 100, so 205 belongs to chapter 2.
		chapterId = sectionId / 100;
		nameLabel.text = data.section_name;
		
		// With lastSectionId 205: 205 is current, tappable and unstamped; 203 is cleared and
		// stamped; 206 is locked. The comparison uses raw ids, so any section of an earlier
		// chapter counts as cleared.
		if (sectionId == lastSectionId)
		{
			style = Style.Normal;
			stampSprite.transform.localScale = UIInfo.closeToZero;
			bgSprite.spriteName = "bg_section";
		}
		else if (sectionId < lastSectionId)
		{
			style = Style.Normal;
			stampSprite.MakePixelPerfect();
			bgSprite.spriteName = "bg_section2";
		}
		else
		{
			style = Style.Lock;
			stampSprite.transform.localScale = UIInfo.closeToZero;
			bgSprite.spriteName = "bg_section2";
		}
		
		DropItem reward;
		// Without a core reward row, the reward widget falls back to InitAsGold(0).
		if (DBManager.Instance().FindSectionCoreReward(data.section_id, out reward))
		{
			rewardCom.Init(reward);
		}
		else
		{
			// default
			rewardCom.InitAsGold(0);
		}
	}

}
