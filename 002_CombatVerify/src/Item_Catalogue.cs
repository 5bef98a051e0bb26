/*
 * Fills one catalogue slot from the chapter table: a background that depends on whether it is the
 * newest chapter, id and name labels, star icons, and a prompt while a three-star reward is
 * waiting.
 */
using UnityEngine;

public class Item_Catalogue : MonoBehaviour
{
	public PageCurlContents pageCurlContents;
	public UISprite bgSprite;
	public int chapterId;
	public Transform starsTf;
	public UILabel idLabel;
	public UILabel nameLabel;
	public UILabel promptLabel;
	
	int mStarLevel;
	
	public UIEventListener.VoidDelegate callback
	{
		set
		{
			pageCurlContents.callback = value;
		}
	}

	public void Init(bool isNew, int chapterId)
	{
		if (isNew)
		{
			bgSprite.spriteName ="bg_catalogue";
		}
		else
		{
			bgSprite.spriteName = "bg_catalogue2";
		}
		
		this.chapterId = chapterId;
		
		DB_ChapterInfo data;
		if (DBManager.Instance().FindChapterData(chapterId, out data))
		{
			idLabel.text = string.Format(Localization.instance.Get("_ChapterID"), data.id);
			nameLabel.text = data.chapter_name;
		}
		
		// Set after chapterId, because the starLevel setter reads chapterId for the reward check.
		starLevel = DBManager.Instance().GetChapterStarLevel(chapterId);
	}
	
	public int starLevel
	{
		set
		{
			mStarLevel = value;
			
			// Values above 3 are clamped to 3; a value of 0 or below shows no stars.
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
			
			// The prompt shows only at three stars while the chapter reward has not been taken.
			if (mStarLevel == 3)
			{
				if (! PlayerController.Instance.HasTakenChpReward(chapterId))
				{
					promptLabel.enabled = true;
				}
				else
				{
					promptLabel.enabled = false;
				}
			}
			else
			{
				promptLabel.enabled = false;
			}
		}
	}
	
}
