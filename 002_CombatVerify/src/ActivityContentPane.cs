/*
 * Shows one activity chapter's sections as a paged book that is turned with a page curl, up to six
 * sections per face. Face 0 is special: its left page holds the chapter's scene picture and name,
 * and only its right page lists sections. Show must run after the owner has set activitySections,
 * chapterId and chapterName. Show works out the face count from those values and fills the current
 * face. After that, each page turn runs the curl callback, which refills the pages and moves the
 * navigation dot. Taps on an item go through clickAction to the owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivityContentPane : UIPane
{
	/// <summary>
	/// Six item slots per face: slots 0-2 are on the left page and slots 3-5 on the right.
	/// </summary>
	const int ItemsNum = 6;
	/// <summary>
	/// -1 means no face has been chosen yet, so the first Show opens the last face. Show does not
	/// reset it, so a later Show reopens the face last turned to.
	/// </summary>
	public int currentFaceIndex = -1;
	private const string path = "GUI2.0/Prefabs/MissionSystem/Activity/ActivityContentPane";
	private Transform mLeftPage0Tf;
	private Transform mRightPageTf;
	private Transform mLeftPageTf;
	private Page mLeftPage;
	private NavigateDotControl navigateDotControl;
	private Item_Activity[] mActivityItems = new Item_Activity[ItemsNum];
	private UISprite mSceneSprite;
	private int mFaceNum;
	private PageCurlPanel mPageCurlPanel;
	/// <summary>
	/// Holds activitySections.Count, as set in Show.
	/// </summary>
	private int mMaxSectionIndex;
	public UIEventListener.VoidDelegate clickAction;
	public string chapterName;
	public int chapterId;
	/// <summary>
	/// Must be assigned before Show, because Show reads its Count at once.
	/// </summary>
	public List<DBManager.ActivitySectionData> activitySections;
	
	
	public enum ActivityType{
		Daily,
		TimeLimited
	}

	public ActivityContentPane():base(path)
	{
		mLeftPage = centerTweenTf.FindChild("Book/PageLeft").GetComponent<Page>();
		mLeftPage0Tf = centerTweenTf.FindChild("Book/Left0");
		mSceneSprite = mLeftPage0Tf.FindChild("SceneSprite").GetComponent<UISprite>();
		
		mRightPageTf = centerTweenTf.FindChild("Book/Right");
		mLeftPageTf = centerTweenTf.FindChild("Book/Left");
		
		mActivityItems[0] = mLeftPageTf.FindChild("0").GetComponent<Item_Activity>();
		mActivityItems[1] = mLeftPageTf.FindChild("1").GetComponent<Item_Activity>();
		mActivityItems[2] = mLeftPageTf.FindChild("2").GetComponent<Item_Activity>();
		mActivityItems[3] = mRightPageTf.FindChild("0").GetComponent<Item_Activity>();
		mActivityItems[4] = mRightPageTf.FindChild("1").GetComponent<Item_Activity>();
		mActivityItems[5] = mRightPageTf.FindChild("2").GetComponent<Item_Activity>();
		
		// Each lambda reads clickAction at tap time. The owner may assign it after construction,
		// as long as that happens before any item is tapped.
		foreach (var item in mActivityItems)
			item.callback = (GameObject go) => {
				clickAction(go);
			};

		mPageCurlPanel = centerTweenTf.FindChild("Book").GetComponent<PageCurlPanel>();
		// The lambda reads navigateDotControl only when it runs, so assigning that field further
		// down is enough.
		mPageCurlPanel.updatePageContentCallback = (int pageIndex) => {
			currentFaceIndex = pageIndex;
			navigateDotControl.lightIndex = currentFaceIndex;
			ShowBook(pageIndex);
		};
		
		navigateDotControl = centerTweenTf.FindChild("NavigateDot").GetComponent<NavigateDotControl>();
	}

	public override void Show()
	{
		mMaxSectionIndex = activitySections.Count;

		// Face 0 holds three sections and each later face holds six. For example, 10 sections give
		// ceil(7 / 6) + 1 = 3 faces; 3 or fewer sections give a single face.
		if (mMaxSectionIndex <= 3){
			mFaceNum = 1;
		}
		else{
			mFaceNum = (int)Math.Ceiling((float)(mMaxSectionIndex - 3) / (float)ItemsNum) + 1;
		}
		
		mPageCurlPanel.faceNum = mFaceNum;
		
		if (currentFaceIndex == -1)
			currentFaceIndex = mFaceNum - 1;
		
		mPageCurlPanel.currentFaceIndex = currentFaceIndex;
		
		
		// The base pane is shown first, and then the current face is filled and the dots are
		// built.
		base.Show();
		ShowBook(currentFaceIndex);
		navigateDotControl.Init(mFaceNum);
		navigateDotControl.lightIndex = currentFaceIndex;
	}
	
	public override void Hide()
	{
		// Only deactivates the root, so the pane can be shown again without rebuilding;
		// HideAndClean destroys it instead.
		NGUITools.SetActive(go_pane, false);
	}
	
	public override void HideAndClean()
	{
		GameObject.Destroy(go_pane);
	}
	
	public IEnumerator PlayThenHide()
	{
		// Plays the curl (CoPlay(true)) to the end, then calls base.Hide rather than this class's
		// override.
		yield return UICoroutineManager.Instance().StartCoroutine(mPageCurlPanel.CoPlay(true));
		base.Hide();
	}
	
	public IEnumerator PlayThenShow()
	{
		yield return UICoroutineManager.Instance().StartCoroutine(mPageCurlPanel.CoPlay(false));
		// Show recomputes the face count from whatever activitySections holds at this point.
		Show();
	}
	
	void ShowBook(int faceIndex)
	{
		// Face 0 hands the title page to the Page component, and the section-slot left page is
		// deactivated. Other faces do the reverse.
		if (faceIndex == 0){
			NGUITools.SetActive(mLeftPageTf.gameObject, false);
			mLeftPage.controlledTransform = mLeftPage0Tf;
			InstantiateLeft0Pane(0);
			InstantiateSections(0);
		}
		else{
			NGUITools.SetActive(mLeftPage0Tf.gameObject, false);
			mLeftPage.controlledTransform = mLeftPageTf;
			InstantiateSections(faceIndex);
		}
	}
	
	void InstantiateLeft0Pane(int faceIndex)
	{
		if (faceIndex == 0) {
			
			DBManager.ActivityChapterData chapterdata;
			if(DBManager.Instance().FindActivityChapterData(chapterId,out chapterdata)){
				UIAtlasManager.Instance().SetSceneSprite(mSceneSprite, chapterdata.sceneId);
				// The scale is set after SetSceneSprite, and only when chapter data is found.
				mSceneSprite.transform.localScale = new Vector3(400, 300, 1);
			}
			mLeftPage0Tf.FindChild("NameLabel").GetComponent<UILabel>().text = chapterName;
		}
	}
	
	void InitItem(int itemIndex, int infoIndex)
	{	//itemIndex: 0-5, infoIndex:activitySections的index；
		mActivityItems[itemIndex].Init(activitySections[infoIndex]);
	}
	
	void InstantiateSections(int faceIndex)
	{
		// On face 0, sections 0-2 fill right-page slots 3-5. Slots 0-2 are left alone because the
		// title page covers that side.
		if (faceIndex == 0){	//左1右3或3右1
			if (mMaxSectionIndex <= 3){
				int index = 3;
				for (int i = 0; i < mMaxSectionIndex; i++){
					mActivityItems[index].transform.localScale = Vector3.one;
					InitItem (index, i); //将活动数据与显示的index绑定
					index++;
				}
				for (int i = index; i < ItemsNum; i++){
					// Unused slots are shrunk to UIInfo.closeToZero rather than deactivated.
					mActivityItems[i].transform.localScale = UIInfo.closeToZero;
				}
			}
			else{
				int index = 3;
				for (int i = 0; i < 3; i++){
					mActivityItems[index].transform.localScale = Vector3.one;
					 InitItem (index, i);
					index++;
				}
			}
		}
		else if (faceIndex == mFaceNum - 1){
			int index = 0;
			for (int i = (faceIndex - 1) * ItemsNum + 3; i < mMaxSectionIndex; i++){
				mActivityItems[index].transform.localScale = Vector3.one;
				InitItem (index, i);
				index++;
			}
			for (int i = index; i < ItemsNum; i++){
				mActivityItems[i].transform.localScale = UIInfo.closeToZero;
			}
		}
		else{
			int index = 0;
			// A middle face is always full. For example, face 1 shows sections 3 to 8.
			for (int i = (faceIndex - 1) * ItemsNum + 3; i < faceIndex * ItemsNum + 3; i++){
				mActivityItems[index].transform.localScale = Vector3.one;
				InitItem (index,i);
				index++;
			}
		}
	}
}
