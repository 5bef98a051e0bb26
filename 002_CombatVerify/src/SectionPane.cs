/*
 * Shows a chapter's sections as a paged book. Face 0 holds chapter info on the left and the first
 * three sections on the right, each later face holds six sections across both pages, and the last
 * face adds an item set up from the chapter id after the final section. Show loads and sorts the
 * chapter's sections and works out the face count and starting face from lastSectionId. Depending
 * on state, it then either draws that face or plays a new-section pop or a flip from the previous
 * face, after which state returns to Normal. Callers set chapterId, lastSectionId, sectionId,
 * state and the two click actions before calling Show.
 */
using UnityEngine;
using System.Collections;
using System;

public class SectionPane : UIPane
{
	private const string path = "GUI2.0/Prefabs/MissionSystem/SectionPane";
	/// <summary>
	/// Click handlers for items in Normal and ThreeStarReward style; both must be assigned before
	/// the player taps such an item.
	/// </summary>
	public UIEventListener.VoidDelegate beginCombatAction;
	public UIEventListener.VoidDelegate getThreeStarRewardAction;
	private Transform mLeftPage0Tf; // P0
	private Transform mRightPageTf;
	private Transform mLeftPageTf;
	
	private Page mLeftPage;
	private UISprite mSceneSprite;
	private NavigateDotControl navigateDotControl;

	private PageCurlPanel mPageCurlPanel;
	
	public int chapterId; // 由外界赋予
	public int lastSectionId; // 由外界赋予
	public int sectionId; // 由外界赋予 跳转时需要
	private DB_SectionInfo[] mSectionInfoArray;
	
	/// <summary>
	/// Index of the furthest section to reveal in this chapter, derived in Show from lastSectionId.
	/// </summary>
	private int mMaxSectionIndex;
	
	private int mFaceNum;	// 暂时用这两个值计算翻页总数
	
	private int mCurFaceIndex; // 当前面数
	
	private int mChapterStarLevel;
	private int mItemNum; // = ChapterInfo + SectionInfoArray.Length
	public State state = State.Normal; // 状态

	/// <summary>
	/// Transform of the slot that held lastSectionId on the face drawn last; the new-section and
	/// flip animations act on it.
	/// </summary>
	private Transform lastSectionTf;
	
	private Item_Section[] mSectionItems = new Item_Section[6]; // 翻页移动范围的Items

	/// <summary>
	/// Starting scale for the pop animation, which bounces the item back to scale one.
	/// </summary>
	private readonly Vector3 ScaleAtFirst = new Vector3(1.5f, 1.5f, 1f);

	public enum State {
		Normal,
		New, // 点击下一场战斗获得的新section---多次重复掷骰子
		Flip, // 新的关卡page---这时最后一个section要变成le
		GoTo // 跳转到其他关卡
	}

	public SectionPane() : base(path) 
	{
		mLeftPage = centerTweenTf.FindChild("Book/PageLeft").GetComponent<Page>();
		mLeftPage0Tf = centerTweenTf.FindChild("Book/Left0");
		mSceneSprite = mLeftPage0Tf.FindChild("SceneSprite").GetComponent<UISprite>();
		mRightPageTf = centerTweenTf.FindChild("Book/Right");
		mLeftPageTf = centerTweenTf.FindChild("Book/Left");

		// Slots 0-2 come from the left page and slots 3-5 from the right page; InstantiateSections
		// fills them in this order.
		mSectionItems[0] = mLeftPageTf.FindChild("0").GetComponent<Item_Section>();
		mSectionItems[1] = mLeftPageTf.FindChild("1").GetComponent<Item_Section>();
		mSectionItems[2] = mLeftPageTf.FindChild("2").GetComponent<Item_Section>();
		
		mSectionItems[3] = mRightPageTf.FindChild("0").GetComponent<Item_Section>();
		mSectionItems[4] = mRightPageTf.FindChild("1").GetComponent<Item_Section>();
		mSectionItems[5] = mRightPageTf.FindChild("2").GetComponent<Item_Section>();
				
		foreach (Item_Section sectionItem in mSectionItems) {
			// Styles other than Normal and ThreeStarReward, such as Lock, ignore the click.
			sectionItem.callback = (GameObject go) => {
					if (go.GetComponent<Item_Section>().style == Item_Section.Style.Normal) {
						beginCombatAction(go);
					} else if (go.GetComponent<Item_Section>().style == Item_Section.Style.ThreeStarReward) {
						getThreeStarRewardAction(go);
					} else { // lock

					}			
			};
		}
				
		mPageCurlPanel = centerTweenTf.FindChild("Book").GetComponent<PageCurlPanel>();
		// Runs when the page curl switches faces: it lights the matching dot, redraws that face
		// and hides the guide arrow.
		mPageCurlPanel.updatePageContentCallback = (pageIndex) => {
			navigateDotControl.lightIndex = pageIndex;
			ShowBook(pageIndex);

            SectionIndicateArrowControl.Instance().Hide();
		};
		
		
		navigateDotControl = centerTweenTf.FindChild("NavigateDot").GetComponent<NavigateDotControl>();
	}
	
	// 可以传入chapterId，lastSectionId之外的参数：当前显示section的状态
	public void Show()
	{
		// An unset chapterId falls back to chapter 1.
		if (chapterId == 0) {
			chapterId = 1;
		}
		
		// mSectionInfoArray
		mSectionInfoArray = DBManager.Instance().GetSectionListByChapterId(chapterId);
		// Sorting by section_id makes the array order match the slot order the faces use.
		Array.Sort(mSectionInfoArray, (DB_SectionInfo p1, DB_SectionInfo p2) => {
			return p1.section_id.CompareTo(p2.section_id);	
		});
		
		// mItemNum
		mItemNum = mSectionInfoArray.Length + 1;
		
		// mFaceNum
		if (mItemNum <= 3) {
			mFaceNum = 1;
		} else {
			mFaceNum = (int)System.Math.Ceiling((mSectionInfoArray.Length + 1 - 3) / 6f) + 1;
		}
		
		mPageCurlPanel.faceNum = mFaceNum;
		
		// chapter index and section index
		mMaxSectionIndex = (chapterId < lastSectionId / 100) ? mSectionInfoArray.Length : lastSectionId % 100; // chapterfollow = 0, sectionfollow = 0-n
		
		// lastSectionId packs chapter*100 + section, so mMaxSectionIndex, set just above, covers
		// every section of an earlier chapter and otherwise equals lastSectionId % 100; for
		// example, 305 in chapter 3 gives 5.
		mChapterStarLevel = DBManager.Instance().GetChapterStarLevel(chapterId);
		// mCurFaceIndex
		if (mChapterStarLevel == 3) {
			if(mMaxSectionIndex + 1 <= 3) {
				mCurFaceIndex = 0;
			} else {
				mCurFaceIndex = (int)System.Math.Ceiling((mMaxSectionIndex + 1 - 3) / 6f);
			}
		} else {
			if (mMaxSectionIndex <= 3) {
				mCurFaceIndex = 0;
			} else {
				mCurFaceIndex = (int)System.Math.Ceiling((mMaxSectionIndex - 3) / 6f);
			}
		}	

		// GoTo replaces that result with the face holding section sectionId % 100, so 212 gives
		// ceil(9/6) = 2 and section 2 gives ceil(-1/6) = 0; it then marks the item with the guide
		// arrow.
		if (state == State.GoTo) {
			// Reset mCurFaceIndex according to sectionId 
			mCurFaceIndex = Mathf.CeilToInt((sectionId % 100 - 3) / 6f);
			
			mPageCurlPanel.currentFaceIndex = mCurFaceIndex;
			ShowBook(mCurFaceIndex);
			
			Debug.Log("sectionid:" + sectionId);
            SectionIndicateArrowControl.Instance().Init(sectionId, go_pane.transform);
            SectionIndicateArrowControl.Instance().Show();
		} else {
			// The New and Flip animations run only when this chapter contains lastSectionId; other
			// chapters just show the computed face.
			if (chapterId == lastSectionId / 100) { // In this chapter
				switch (state) {
				case State.Normal:
					mPageCurlPanel.currentFaceIndex = mCurFaceIndex;
					ShowBook(mCurFaceIndex);
					
					break;
				case State.New:
					mPageCurlPanel.currentFaceIndex = mCurFaceIndex;
					ShowBook(mCurFaceIndex);
					
					UICoroutineManager.Instance().StartCoroutine(ShowNewSection());
					break;
				case State.Flip:
					// The coroutine itself draws the previous face and then turns to
					// mCurFaceIndex.
					UICoroutineManager.Instance().StartCoroutine(FlipToLastPage());
					break;
				default:
					break;
				}
			} else { // Not in this chapter, just show it
				
				mPageCurlPanel.currentFaceIndex = mCurFaceIndex;
				ShowBook(mCurFaceIndex);
			}
		}
		

		
		navigateDotControl.Init(mFaceNum);
		navigateDotControl.lightIndex = mCurFaceIndex;

		// Resetting the state makes New, Flip and GoTo apply to a single Show only.
		state = State.Normal;
	}

	public override void Hide ()
	{
        // Also hides the shared guide arrow, which lives under the temp node rather than under
        // this pane.
        SectionIndicateArrowControl.Instance().Hide();
		NGUITools.SetActive(go_pane, false);
	}

	public  System.Collections.IEnumerator PlayThenHide()
	{
		// Waits for the curl animation to finish before hiding; callers must run this as a
		// coroutine.
		yield return UICoroutineManager.Instance().StartCoroutine(mPageCurlPanel.CoPlay(true));
		Hide();
	}

	public System.Collections.IEnumerator PlayThenShow ()
	{
		yield return UICoroutineManager.Instance().StartCoroutine(mPageCurlPanel.CoPlay(false));
		Show();
	}
	
	public System.Collections.IEnumerator ShowNewSection() {
		// The mask stays on for the whole animation, 0.5 + 0.3 + 0.2 = 1 second.
		UIMaskManager.Instance().active = true;

		Item_Section itemCom = lastSectionTf.GetComponent<Item_Section>();
		// lastSectionTf must have been set by the preceding ShowBook, meaning lastSectionId lies
		// on the drawn face. The slot is forced to Lock first; after 0.5 s it pops from scale 1.5,
		// and 0.3 s into the 0.5 s bounce it returns to Normal at full alpha.
		itemCom.style = Item_Section.Style.Lock; //同步方法
		MultiAlphaControl alphaCom =  lastSectionTf.GetComponent<MultiAlphaControl>();
		// 不等待的话，在Start()里面调用，Init无法执行
		yield return new WaitForSeconds(0.5f);
		
		lastSectionTf.localScale = ScaleAtFirst;
		Prime31.GoKitLite.GoKitLite.instance.scaleTo(lastSectionTf, 0.5f, Vector3.one, 0, GoKitLiteEasing.Bounce.EaseOut);
		yield return new WaitForSeconds(0.3f);
		
		itemCom.style = Item_Section.Style.Normal;
		alphaCom.alpha = 1;
		
		yield return new WaitForSeconds(0.2f);

		UIMaskManager.Instance().active = false;
	}
	
	public System.Collections.IEnumerator FlipToLastPage() {
		UIMaskManager.Instance().active = true;
				

		// Draws the previous face first so the curl animation turns from it onto mCurFaceIndex.
		mPageCurlPanel.currentFaceIndex = mCurFaceIndex - 1; // Make bookflip
		ShowBook(mCurFaceIndex - 1);
		
		yield return new WaitForSeconds(0.5f);
		
		yield return UICoroutineManager.Instance().StartCoroutine(mPageCurlPanel.CoPlay(false));
		
		// The mask is switched on again after the curl, before the reveal steps.
		UIMaskManager.Instance().active = true;
		
		mPageCurlPanel.currentFaceIndex = mCurFaceIndex; 
		ShowBook(mCurFaceIndex);
		MultiAlphaControl com = lastSectionTf.GetComponent<MultiAlphaControl>();   // hide manuly
		
		
		// Sets the fade target below full so the section can fade from 0.8 to 1 after the page
		// widgets have tweened in.
		com.to = 0.8f;

		yield return new WaitForSeconds(0.1f);
		
		mPageCurlPanel.rightPage.TweenShowControlledWidgets(); 
		mPageCurlPanel.leftPage.TweenShowControlledWidgets(); 
	
		// 不等待的话，在Start()里面调用，Init无法执行
		yield return new WaitForSeconds(0.5f);
		
		com.from = 0.8f;
		com.to = 1;
		com.Play();
		
		lastSectionTf.localScale = ScaleAtFirst;
		Prime31.GoKitLite.GoKitLite.instance.scaleTo(lastSectionTf, 0.5f, Vector3.one, 0, GoKitLiteEasing.Bounce.EaseOut);
		
		yield return new WaitForSeconds(0.5f);
		
		UIMaskManager.Instance().active = false;
	}
	
	private void InstantiateBook(int faceIndex) {
		// Face 0 uses the chapter-info left page and other faces use the section left page; the
		// chosen one becomes what the page curl controls.
		if (faceIndex == 0) {
			mLeftPage.controlledTransform = mLeftPage0Tf;
			InstantiateLeft0Pane(0);
			InstantiateSections(0);
		} else {
			mLeftPage.controlledTransform = mLeftPageTf;
			InstantiateSections(faceIndex); 
		}
	}
	
	private void ShowBook(int faceIndex) {
		InstantiateBook(faceIndex);
		
		base.Show();
		
		// Deactivates whichever left page this face does not use.
		if (faceIndex == 0) {
			NGUITools.SetActive(mLeftPageTf.gameObject, false);
		} else {
			NGUITools.SetActive(mLeftPage0Tf.gameObject, false);
		}
	}
	
	private void InstantiateLeft0Pane(int faceIndex) { // faceIndex == 0
		if (faceIndex == 0) {
			Item_ChapterInfo chapterInfoItem = mLeftPage0Tf.GetComponent<Item_ChapterInfo>();
			chapterInfoItem.chapterId = chapterId;
				
			DB_SectionInfo[] sectionInfoArray = DBManager.Instance().GetSectionListByChapterId(chapterId);
			// Uses the environment of the first entry the lookup returns; a chapter without
			// sections keeps the previous scene sprite.
			if (sectionInfoArray.Length > 0) {
				UIAtlasManager.Instance().SetSceneSprite(mSceneSprite, sectionInfoArray[0].environment); // Section1中的场景图片
				
				mSceneSprite.transform.localScale = new Vector3(400, 300, 1);
			}
		}
	}
	
	private void InstantiateSections(int faceIndex) {
		InstantiateSections_3StarLevel(faceIndex);
	}
	
	private void InstantiateSections_3StarLevel(int faceIndex) {
		if (faceIndex == 0) {
			// Face 0 fills only right-page slots 3-5. With at most two sections, the sections are
			// followed by the chapter-id item and the remaining slots shrink to near zero;
			// otherwise sections 0-2 fill all three slots.
			if (mItemNum <= 3) {					
				int j = 3;
				for (int i = 0; i < mItemNum - 1; i++) {
					mSectionItems[j].transform.localScale = Vector3.one;
					mSectionItems[j].Init(lastSectionId, mSectionInfoArray[i]);
					
					if (mSectionInfoArray[i].section_id == lastSectionId) {
						lastSectionTf = mSectionItems[j].transform;
					}
					
					j++;
				}

				mSectionItems[j].transform.localScale = Vector3.one;
				mSectionItems[j].Init(chapterId);
				j++;
				
				for (int k = j; k < 6; k++) {
					mSectionItems[k].transform.localScale = UIInfo.closeToZero;
				}
			} else { // >= 2 --- mItemNum = chapterItem + sectionItems
				int j = 3; 
				for (int i = 0; i < 3; i++) {
					mSectionItems[j].transform.localScale = Vector3.one;
					mSectionItems[j].Init(lastSectionId, mSectionInfoArray[i]);
					
					if (mSectionInfoArray[i].section_id == lastSectionId) { // 将最后一个标记
						lastSectionTf = mSectionItems[j].transform;
					}
					
					j++;
				}
			}
		} else if (faceIndex == mFaceNum - 1){ // last page
			int j = 0; // From 0
			for (int i = 3 + (faceIndex - 1) * 6; i < mItemNum - 1; i++) {
				mSectionItems[j].transform.localScale = Vector3.one;
				mSectionItems[j].Init(lastSectionId, mSectionInfoArray[i]);
					
				if (mSectionInfoArray[i].section_id == lastSectionId) {
					lastSectionTf = mSectionItems[j].transform;
				}
				
				j++;
			}

			mSectionItems[j].transform.localScale = Vector3.one;
			mSectionItems[j].Init(chapterId);
			j++;
		
			for (int k = j; k < 6; k++) {
				mSectionItems[k].transform.localScale = UIInfo.closeToZero;
			}
		} else {
			// Middle faces fill all six slots with sections 3+(faceIndex-1)*6 through
			// 8+(faceIndex-1)*6; for example, face 1 shows indices 3-8.
			int j = 0; // From 0
			for (int i = 3 + (faceIndex - 1) * 6; i < 3 + (faceIndex) * 6; i++) {
				mSectionItems[j].transform.localScale = Vector3.one;
				mSectionItems[j].Init(lastSectionId, mSectionInfoArray[i]);
					
				if (mSectionInfoArray[i].section_id == lastSectionId) {
					lastSectionTf = mSectionItems[j].transform;
				}
				
				j++;
			}
		}
	}
	
}
