/*
 * Shows activityChapterList as a book of faces, each holding six chapter slots: three on the left
 * page and three on the right. A page curl reports the new face through its callback, which stores
 * it, moves the navigation dots and refills the slots. Show recomputes the face count every time,
 * so the list should be filled before it is called. A click on an open chapter goes to
 * showActivityContentPaneAction, which must be set before any open chapter is clicked.
 */
using System.Collections.Generic;
using UnityEngine;

// Book of activity chapters, six per face, twin of CataloguePane.
public class ActivityCataloguePane : UIPane
{
	const string path = "GUI2.0/Prefabs/MissionSystem/Activity/ActivityCataloguePane";
	const int ItemsNum = 6;

	public UIEventListener.VoidDelegate showActivityContentPaneAction;
	public List<DBManager.ActivityChapterData> activityChapterList = new List<DBManager.ActivityChapterData>();
	Item_ActivityCatalogue[] mItems = new Item_ActivityCatalogue[ItemsNum];
	NavigateDotControl navigateDotControl;
	PageCurlPanel mPageCurlPanel;
	int mFaceIndex;

	public ActivityCataloguePane() : base(path)
	{
		Transform leftTf = centerTweenTf.FindChild("Book/Left");
		Transform rightTf = centerTweenTf.FindChild("Book/Right");
		for (int i = 0; i < ItemsNum; i++)
		{
			// Slots 0 to 2 are the children named 0, 1 and 2 of the left page, and slots 3 to 5
			// are the same names on the right page.
			mItems[i] = (i < 3 ? leftTf : rightTf).FindChild((i % 3).ToString()).GetComponent<Item_ActivityCatalogue>();
			mItems[i].callback = (go) =>
			{
				Item_ActivityCatalogue item = go.GetComponent<Item_ActivityCatalogue>();
				// A chapter that has not started only re-arms its click.
				if (item.open)
				{
					showActivityContentPaneAction(go);
				}
				else
				{
					item.enableClickAction = true;
				}
			};
		}

		mPageCurlPanel = centerTweenTf.FindChild("Book").GetComponent<PageCurlPanel>();
		mPageCurlPanel.updatePageContentCallback = (pageIndex) =>
		{
			mFaceIndex = pageIndex;
			navigateDotControl.lightIndex = pageIndex;
			ShowFace(pageIndex);
		};
		navigateDotControl = centerTweenTf.FindChild("NavigateDot").GetComponent<NavigateDotControl>();
	}

	public override void Show()
	{
		// Faces are the chapter count divided by six and rounded up, with at least one: 13
		// chapters give (13 + 5) / 6 = 3 faces, and an empty list gives one empty face.
		int faceNum = Mathf.Max(1, (activityChapterList.Count + ItemsNum - 1) / ItemsNum);
		// Keeps the remembered face when the pane reopens, but pulls it back to the last face if
		// the list got shorter.
		mFaceIndex = Mathf.Min(mFaceIndex, faceNum - 1);
		mPageCurlPanel.faceNum = faceNum;
		mPageCurlPanel.currentFaceIndex = mFaceIndex;
		ShowFace(mFaceIndex);
		base.Show();
		navigateDotControl.Init(faceNum);
		navigateDotControl.lightIndex = mFaceIndex;
	}

	public override void Hide()
	{
		// Deactivates at once, with no hide tween and without the delay the base Hide uses.
		NGUITools.SetActive(go_pane, false);
	}

	void ShowFace(int faceIndex)
	{
		for (int i = 0; i < ItemsNum; i++)
		{
			int index = faceIndex * ItemsNum + i;
			if (index < activityChapterList.Count)
			{
				mItems[i].transform.localScale = Vector3.one;
				mItems[i].Init(activityChapterList[index]);
			}
			else
			{
				// Unused slots are shrunk rather than deactivated, and chapterId 0 marks them as
				// empty.
				mItems[i].transform.localScale = UIInfo.closeToZero;
				mItems[i].chapterId = 0;
			}
		}
	}
}
