/*
 * Setting chapterId writes that chapter's number and name into the labels; an unknown id leaves
 * them unchanged.
 */
using UnityEngine;

public class Item_ChapterInfo : MonoBehaviour
{
	public UILabel idLabel;
	public UILabel nameLabel;
	
	public int chapterId
	{
		set
		{
			DB_ChapterInfo data;
			if (DBManager.Instance().FindChapterData(value, out data))
			{
				idLabel.text = string.Format("第{0}章", data.id);
				nameLabel.text = data.chapter_name;
			}
		}
	}

}
