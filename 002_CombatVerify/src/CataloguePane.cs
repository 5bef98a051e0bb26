/*
 * Shows unlocked chapters as a page-curl book with six slots per face, three on each side, plus a
 * dot row that marks the current face. The owner sets lastChapterId, which decides the face count
 * in Prepare and which slots InstantiateCatalogue fills. Show lays out the face chosen by state,
 * then resets state to Normal, so a New reveal or a Flip animation plays only on the first show
 * after it is set. Turning the page refills the slots through the curl callback, and tapping a
 * slot calls showSectionPaneAction.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.GoKitLite;

public class CataloguePane : UIPane
{
	const string path = "GUI2.0/Prefabs/MissionSystem/CataloguePane";
	
	public UIEventListener.VoidDelegate showSectionPaneAction;
	Item_Catalogue[] mCatalogueItems = new Item_Catalogue[ItemsNum];
	NavigateDotControl navigateDotControl;
	PageCurlPanel mPageCurlPanel;
	/// <summary>
	/// -1 means no face has been chosen yet; Prepare then picks the last face.
	/// </summary>
	public int currentFaceIndex = -1;
	public int lastChapterId;
	
	int mFaceNum;
	 
	public enum State
	{
		Normal,
		New,	// 新章节仅显示
		Flip
	}
	
	public State state;
	
	const int ItemsNum = 6;
	
	/// <summary>
	/// Transform of the last chapter slot on the laid-out face, which the reveal animations scale
	/// in.
	/// </summary>
	Transform mLastChapterTf;
	
	
	public CataloguePane() : base(path)
	{
		Transform leftTf = centerTweenTf.FindChild("Book/Left");
		Transform rightTf = centerTweenTf.FindChild("Book/Right");
		
		mCatalogueItems[0] = leftTf.FindChild("0").GetComponent<Item_Catalogue>();
		mCatalogueItems[1] = leftTf.FindChild("1").GetComponent<Item_Catalogue>();
		mCatalogueItems[2] = leftTf.FindChild("2").GetComponent<Item_Catalogue>();
		mCatalogueItems[3] = rightTf.FindChild("0").GetComponent<Item_Catalogue>();
		mCatalogueItems[4] = rightTf.FindChild("1").GetComponent<Item_Catalogue>();
		mCatalogueItems[5] = rightTf.FindChild("2").GetComponent<Item_Catalogue>();
		
		foreach (Item_Catalogue item in mCatalogueItems)
		{
			// Each slot forwards its tap to showSectionPaneAction, which must be set before any
			// tap.
			item.callback = (go) =>
			{
				showSectionPaneAction(go);
			};
		}
		
		mPageCurlPanel = centerTweenTf.FindChild("Book").GetComponent<PageCurlPanel>();
		// Page turns keep currentFaceIndex, the lit dot and the slot contents in step.
		mPageCurlPanel.updatePageContentCallback = (pageIndex) =>
		{
			currentFaceIndex = pageIndex;
			navigateDotControl.lightIndex = currentFaceIndex;
			InstantiateCatalogue(pageIndex);
		};
	
		navigateDotControl = centerTweenTf.FindChild("NavigateDot").GetComponent<NavigateDotControl>();
	}

	/// <summary> 准备数据。 </summary>
	void Prepare()
	{
		// A lastChapterId of 8 gives ceil(8 / 6) = 2 faces; 6 gives 1.
		mFaceNum = (int)Math.Ceiling(lastChapterId / (double)ItemsNum);
		mPageCurlPanel.faceNum = mFaceNum;
		
		if (currentFaceIndex == -1)
		{
			currentFaceIndex = mFaceNum - 1;
		}
	}
	
	public override void Show ()
	{
		Prepare();
		
		switch (state)
		{
		case State.Normal:
			mPageCurlPanel.currentFaceIndex = currentFaceIndex;
			InstantiateCatalogue(currentFaceIndex);
			break;
		case State.New:
			mPageCurlPanel.currentFaceIndex = mFaceNum - 1;
			InstantiateCatalogue(mFaceNum - 1);
			UICoroutineManager.Instance().StartCoroutine(ShowNewChapter());
			break;
		case State.Flip:
			// Starts one face before the last, and FlipToLastPage turns to it.
			mPageCurlPanel.currentFaceIndex = mFaceNum - 2;
			InstantiateCatalogue(mFaceNum - 2);
			UICoroutineManager.Instance().StartCoroutine(FlipToLastPage());
			break;
		}
		
		base.Show();
		// Reset after showing, so New or Flip plays only once.
		state = State.Normal;
		
		navigateDotControl.Init(mFaceNum);
		navigateDotControl.lightIndex = currentFaceIndex;
	}
	
	public IEnumerator ShowNewChapter()
	{
		UIMaskManager.Instance().active = true;
		mLastChapterTf.localScale = UIInfo.closeToZero;
		
		// Scales the newest chapter slot up from near zero with a bounce; the mask stays on for
		// one second.
		GoKitLite.instance.scaleTo(mLastChapterTf, 0.5f, Vector3.one, 0.5f, GoKitLiteEasing.Bounce.EaseOut, false);
		
		yield return new WaitForSeconds(1.0f);
		
		UIMaskManager.Instance().active = false;
	}
	
	public IEnumerator FlipToLastPage()
	{
		UIMaskManager.Instance().active = true;
		
		yield return new WaitForSeconds(0.2f);
		
		// After the curl plays, the last face is filled and its newest slot is scaled in.
		yield return UICoroutineManager.Instance().StartCoroutine(mPageCurlPanel.CoPlay(false));

		InstantiateCatalogue(mFaceNum - 1);
		
		mLastChapterTf.localScale = UIInfo.closeToZero;
		
		GoKitLite.instance.scaleTo(mLastChapterTf, 0.5f, Vector3.one, 0.1f, GoKitLiteEasing.Bounce.EaseOut, false);
		
		yield return new WaitForSeconds(0.6f);
		
		UIMaskManager.Instance().active = false;
	}
	
	public override void Hide ()
	{
		// Deactivates only the root object instead of calling base.Hide.
		NGUITools.SetActive(go_pane, false);
	}

	public IEnumerator PlayThenShow()
	{
		yield return UICoroutineManager.Instance().StartCoroutine(mPageCurlPanel.CoPlay(true));
		
		Show();
	}
	
	public IEnumerator PlayThenHide()
	{
		yield return UICoroutineManager.Instance().StartCoroutine(mPageCurlPanel.CoPlay(false));
		
		Hide();
	}
	
	void InstantiateCatalogue(int faceIndex)
	{
		// On the last face only chapters up to lastChapterId are shown. With lastChapterId 8 on
		// face 1, slots 0 and 1 get chapters 7 and 8, chapter 8 is marked new, mLastChapterTf is
		// slot 1, and slots 2 to 5 are shrunk with chapterId 0.
		if (faceIndex == mFaceNum - 1)
		{
			for (int i = faceIndex * ItemsNum; i < lastChapterId; i++)
			{
				mCatalogueItems[i - faceIndex * ItemsNum].transform.localScale = Vector3.one;
				mCatalogueItems[i - faceIndex * ItemsNum].Init(i + 1 == lastChapterId, i + 1);
			}
			
			// 最后一个
			mLastChapterTf = mCatalogueItems[lastChapterId - faceIndex * ItemsNum - 1].transform;
			
			for (int i = lastChapterId; i < (faceIndex + 1) * ItemsNum ; i++)
			{
				mCatalogueItems[i - faceIndex * ItemsNum].transform.localScale = UIInfo.closeToZero;
				mCatalogueItems[i - faceIndex * ItemsNum].chapterId = 0;
			}
		}
		else
		{
			// Other faces are full: face 0 holds chapters 1 to 6, and slot 5 is the last.
			for (int i = faceIndex * ItemsNum; i < (faceIndex + 1) * ItemsNum; i++)
			{
				mCatalogueItems[i - faceIndex * ItemsNum].transform.localScale = Vector3.one;
				mCatalogueItems[i - faceIndex * ItemsNum].Init(i + 1 == lastChapterId, i + 1);
			}
			
			mLastChapterTf = mCatalogueItems[5].transform;
		}
	}
}
